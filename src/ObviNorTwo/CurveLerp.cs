/*
 * Moves an object along an arc from where it stands to a target while it spins. It can also scale
 * the object and turn a separate transform to face its path, and at the end it either disables or
 * destroys the object. A static pool keyed by Main/Sub pairs holds such objects: Get returns an
 * inactive one and Add registers one. Get never creates objects, so objects only enter a list
 * through Add.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObviNorTwo
{
public class CurveLerp : MonoBehaviour
{
    public Vector3 startPos, endPos;
    [HideInInspector]
    public float endScale = 1, startScale = 1;
    [HideInInspector]
    public float duration = 1;
    [HideInInspector]
    public float rotationSpeed = 600;
    /// <summary>
    /// Scale the lower and upper limits of the random bend size.
    /// </summary>
    public float bendMultiplyP = 1, bendMultiplyN = 1;
    public bool LookAt;
    public Transform LookAtT;
    public Vector3 LookAtOffSet;

    /// <summary>
    /// Starts from the object's current world position. Pass destroy as true to delete the object
    /// at the end instead of keeping it for reuse.
    /// </summary>
    public void Show(Vector3 target,bool destroy,System.Action onFinish=null)
    {
        transform.localEulerAngles = Vector3.zero;
        gameObject.SetActive(true);
        startPos = transform.position;
        endPos = target;
        StartCoroutine(MoveSpin(destroy,onFinish));
    }
    IEnumerator MoveSpin(bool destroy, System.Action onFinish)
    {
        Vector3 startScaleV = Vector3.one * startScale;
        Vector3 endScaleV = Vector3.one * endScale;
        Vector3 startPosition = startPos;
        Vector3 endPosition = endPos;

        // Bend size is random between 2.5 and 4.5 times the multipliers. Its y sign pushes the arc
        // upward when the start is above the end, and z always uses the positive size.
        float randomBend = UnityEngine.Random.Range(2.5f * bendMultiplyN, 4.5f * bendMultiplyP);

        Vector3 bend = new Vector3(0, startPos.y > endPos.y ? randomBend : -randomBend, randomBend);

        float timeToTravel = duration;
        float startTime = Time.time;
        float normalize = 0;
        while (normalize < 1f)
        {
            normalize = (Time.time - startTime) / timeToTravel;
            normalize = normalize > 1 ? 1 : normalize;
            Vector3 currentPos = Vector3.Lerp(startPosition, endPosition, normalize);
            // Offsets follow sin(pi * t): zero at both ends, full at the midpoint, and about 0.71
            // of full at t = 0.25.
            currentPos.x += bend.x * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
            currentPos.y += bend.y * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
            currentPos.z += bend.z * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
            if(LookAt)
            {
                // Angle from the current position to the next one, so LookAtT faces the direction
                // of travel.
                var angel = ColorDestroyEffect.AngleBetweenVector2(new Vector2(transform.position.x,transform.position.y),new Vector2(currentPos.x, currentPos.y));
                LookAtT.eulerAngles = LookAtOffSet + new Vector3(0,0, angel);
            }
            transform.position = currentPos;
            transform.localEulerAngles += Vector3.forward * Time.deltaTime * rotationSpeed;
            if(endScale != startScale)
            {
                transform.localScale = Vector3.Lerp(startScaleV, endScaleV, normalize);
            }
            yield return null;
        }
        if(onFinish!=null)
            onFinish();
        // Reused objects get their start scale back, so the next Show begins from it.
        if(!destroy)
        {
            gameObject.SetActive(false);
            transform.localScale = Vector3.one * startScale;
        } else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Lists of effect objects, one list per Main/Sub pair.
    /// </summary>
    static Dictionary<MainAndSub, List<GameObject>> Pool = new Dictionary<MainAndSub, List<GameObject>>();
    public static GameObject Get(MainAndSub types)
    {
        MainAndSub key = null;
        
        // Keys are matched by their Main and Sub values, so a new MainAndSub equal to a stored one
        // uses the stored entry.
        foreach (var pair in Pool.Keys)
            if (pair.Main == types.Main && pair.Sub == types.Sub)
            {
                key = pair;
                break;
            }
        if (key == null)
        {
            key = types;
            Pool.Add(key, new List<GameObject>());
        }
        // Searches from the end of the list, returns the first inactive object it finds and drops
        // destroyed entries. Null means every live object is in use or none was added.
        for(int i = Pool[key].Count-1;i>=0;i--)
        {
            if(Pool[key][i]!=null)
            {
                if (!Pool[key][i].activeSelf)
                    return Pool[key][i];
            } else
            {
                Pool[key].Remove(Pool[key][i]);
            }
        }
        return null;
    }
    public static void Add(MainAndSub types, GameObject effect)
    {
        MainAndSub key = null;
        
        foreach (var pair in Pool.Keys)
            if (pair.Main == types.Main && pair.Sub == types.Sub)
            {
                key = pair;
                break;
            }
        if (key == null)
        {
            key = types;
            Pool.Add(key, new List<GameObject>());
        }
        // There is no duplicate check: adding the same object twice lists it twice.
        Pool[key].Add(effect);
    }
}
}
