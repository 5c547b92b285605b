using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// One dot of the aim path; dots further along are drawn smaller.
    /// </summary>
    public class BallPathScript : MonoBehaviour
    {
        public SpriteRenderer sprite;

        public void SetIndex(int index)
        {
            transform.localScale = Vector3.one * Mathf.Max(0.4f, 1f - index * 0.03f);
        }
    }
}
