/*
 * Shrinks this object's UI rectangle once at start so its world-space width fits the width of the
 * canvas under the main camera, scaling uniformly and never enlarging it.
 */
using UnityEngine;

public class CanvasWorldWidth : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Canvas setup
        RectTransform childBoard = gameObject.GetComponent<RectTransform>();

        RectTransform parentBoard = UnityEngine.Camera.main.GetComponentInChildren<Canvas>().GetComponent<RectTransform>();

        Vector3[] childCorners = new Vector3[4];
        childBoard.GetWorldCorners(childCorners);

        Vector3[] parentCorners = new Vector3[4];
        parentBoard.GetWorldCorners(parentCorners);

        // World corners come back bottom-left, top-left, top-right, bottom-right, so corner 2
        // minus corner 0 gives the width.
        float childWorldSpaceWidth = childCorners[2].x - childCorners[0].x;
        float parentWorldSpaceWidth = parentCorners[2].x - parentCorners[0].x;
        // Scaling
        if (childWorldSpaceWidth > parentWorldSpaceWidth)
        {

            // platform width might be less
            transform.localScale *= (parentWorldSpaceWidth / childWorldSpaceWidth);


        }
    }
}
