/// <summary>
/// Plays a staggered pop on each active scale object, then a continuous pulse on each repeat
/// object. Each enable restarts the effect. Every active entry in ScaleObjects gets a coroutine
/// that grows it to 1.1 times its base scale and back, starting 0.1 seconds after the previous
/// active entry. The list copy is shared state: a finished pop removes its object, and a repeat
/// coroutine waits until its object is gone from copy before it pulses to 1.05 times, forever. Base
/// scales are recorded once per object.
/// </summary>
public class UIAnimation : UnityEngine.MonoBehaviour
{
    public System.Collections.Generic.List<UnityEngine.Transform> ScaleObjects;
    public System.Collections.Generic.List<UnityEngine.Transform> RepeatObjects;
    private System.Collections.Generic.List<UnityEngine.Transform> copy;
    // Each object's scale when first animated, so a run cut off by a disable does not become the base.
    private System.Collections.Generic.Dictionary<UnityEngine.Transform, UnityEngine.Vector3> baseScales = new System.Collections.Generic.Dictionary<UnityEngine.Transform, UnityEngine.Vector3> ();
    public float delay = 0.2f;
    public bool forceOneScale;
    private void OnEnable () => this.StartEffect ();
    
    public void StartEffect ()
    {
        // A separate list lets finished pops remove themselves without changing the inspector
        // list, and the repeat coroutines poll it.
        this.copy = new System.Collections.Generic.List<UnityEngine.Transform> (this.ScaleObjects);
        // Only active objects advance slot, so inactive entries leave no gap: active entries at
        // indices 0, 2 and 3 start after 0, 0.1 and 0.2 seconds.
        int slot = 0;
        for (int index = 0; index < this.copy.Count; ++index)
        {
            if (this.copy[index].gameObject.activeSelf)
            {
                this.StartCoroutine (this.ScaleC (this.copy[index], slot * 0.1f));
                ++slot;
            }
        }
        for (int index = 0; index < this.RepeatObjects.Count; ++index)
        {
            this.StartCoroutine (this.Repeat (this.RepeatObjects[index]));
        }
    }

    private System.Collections.IEnumerator ScaleC (
      UnityEngine.Transform tran,
      float startDelay)
    {
        yield return null;
        yield return new UnityEngine.WaitForSeconds (startDelay);
        // Otherwise the scale the object had when first animated is the base.
        UnityEngine.Vector3 scaleStart = this.forceOneScale ? UnityEngine.Vector3.one : this.BaseScale (tran);
        UnityEngine.Vector3 scaleEnd = scaleStart * 1.1f;
        float startTime = UnityEngine.Time.time;
        float normalize = 0.0f;
        while (normalize < 1.0f)
        {
            // A pop lasts twice delay. At 0.2 that is 0.4 seconds, with the 1.1 peak reached at
            // 0.2 seconds before it shrinks back.
            normalize = (UnityEngine.Time.time - startTime) / (this.delay * 2.0f);
            // Clamping makes the last frame land exactly on the start scale.
            normalize = normalize <= 1.0f ? normalize : 1f;
            if (normalize < 0.5f)
                tran.localScale = UnityEngine.Vector3.Lerp (scaleStart, scaleEnd, normalize * 2f);
            else
                tran.localScale = UnityEngine.Vector3.Lerp (scaleEnd, scaleStart, normalize * 2f - 1f);
            yield return null;
        }
        // Removing the object releases any Repeat waiting on it.
        this.copy.Remove (tran);
    }

    private System.Collections.IEnumerator Repeat (UnityEngine.Transform tran)
    {
        // Objects that are not in ScaleObjects skip this wait and pulse at once.
        while (this.copy.Contains (tran))
            yield return null;
        UnityEngine.Vector3 scaleStart = this.forceOneScale ? UnityEngine.Vector3.one : this.BaseScale (tran);
        UnityEngine.Vector3 scaleEnd = scaleStart * 1.05f;
        ++this.repeatCount;
        while (true)
        {
            float startTime = UnityEngine.Time.time;
            float normalize = 0.0f;
            while (normalize < 1.0f)
            {
                // Each pulse lasts six times delay, which is 1.2 seconds at the default.
                normalize = (UnityEngine.Time.time - startTime) / (this.delay * 6.0f);
                normalize = normalize <= 1.0f ? normalize : 1f;
                if (normalize < 0.5f)
                    tran.localScale = UnityEngine.Vector3.Lerp (scaleStart, scaleEnd, normalize * 2f);
                else
                    tran.localScale = UnityEngine.Vector3.Lerp (scaleEnd, scaleStart, normalize * 2f - 1f);
                yield return null;
            }
        }
    }

    private UnityEngine.Vector3 BaseScale (UnityEngine.Transform tran)
    {
        // Only the first call per transform records a scale, so an animation cut short mid-way
        // never becomes the base.
        if (!this.baseScales.ContainsKey (tran))
            this.baseScales[tran] = tran.localScale;
        return this.baseScales[tran];
    }

    private int repeatCount;
}
