/*
 * Draws a jagged lightning beam from one tile to another out of a chain of sprite segments.
 * CacheLightningEffect pre-builds segments on twenty effect objects. RunEffect places the object
 * at the source tile, makes sure enough segments exist and starts RunEffectC. RunEffectC grows the
 * beam, wobbles it with moving noise points, plays a hit particle and sound, then hides the beam
 * from the target end back. Timing is measured against the longest beam in a set plus the largest
 * delay, so beams of different lengths and delays finish together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObviNorTwo
{
/// <summary>
/// A bump that travels along the beam: position is its height on the beam's local y, forceX is its
/// signed sideways push, and speed is how far it climbs per second.
/// </summary>
public class Noise
{
    public Vector3 position;
    public float forceX;
    public float speed;
}
public class ColorDestroyEffect : MonoBehaviour
{
    public Vector3 source, target;
    public GameObject partPrefab;
    public Vector3 offSet;
    /// <summary>
    /// Segments per unit of tile distance; a beam of length 2.35 gets (int)(10 * 2.35) + 1 = 24
    /// segments.
    /// </summary>
    public int partsAmount = 10;
    /// <summary>
    /// Seconds of growth per unit of distance, shared by every instance.
    /// </summary>
    public static float speed = 0.2f;
    private List<SpriteRenderer> parts = new List<SpriteRenderer>();
    public float offsetParentAngel = 270;
    /// <summary>
    /// Scales how fast segments switch on while the beam grows; see the activation test in
    /// RunEffectC.
    /// </summary>
    public float fillRate = 0.8f;
    /// <summary>
    /// Upper bound of each noise point's sideways push.
    /// </summary>
    private float noiseStreangth = 0.15f;
    public float noiseSpeeds = 3;
    private int noiseParts = 50;
    /// <summary>
    /// Fraction of the longest beam's grow time kept at the end for hiding; it also sets when the
    /// wobble fades out.
    /// </summary>
    public static float hidePrecent = 0.2f;
    /// <summary>
    /// Runs RunEffect in cache-only mode on twenty effect objects from tile (0,0) to tile (8,8), so
    /// each one instantiates its segments for that span ahead of use, then switches all twenty off.
    /// </summary>
    public static void CacheLightningEffect() {
        //actual caching
        List<GameObject> tempLightning = new List<GameObject>();
        for (int i = 0; i < 20;i++) {
            var newLightning = ReferanceHandler.Get(ReferanceHandler.instance.Lightning);
            newLightning.SetActive(true);
            var lightningComponent = newLightning.GetComponent<ColorDestroyEffect>();
            lightningComponent.RunEffect(Board.GetTile(0, 0), Board.GetTile(8, 8), 1, 1, 0, 1, true);
            tempLightning.Add(newLightning);
        }
        for (int i = 0; i < tempLightning.Count;i++) {
            tempLightning[i].SetActive(false);
        }
        //we cache effect and reuse them instead of deletion
    }
    /// <summary>
    /// Positions the effect at the source tile and sizes the segment list for this distance. The
    /// list only grows, and segments beyond the needed count stay inactive. With onlyCache true no
    /// coroutine starts, so nothing is drawn.
    /// </summary>
    public void RunEffect(Tile sourceTile, Tile targetTile, float duration,float largestDistance,float delay,float maxDelay,bool onlyCache)
    {
        transform.localPosition = sourceTile.transform.position;
        transform.localEulerAngles = Vector3.zero;
        float distance = Vector3.Distance(sourceTile.transform.position, targetTile.transform.position);
        int currentMaxParts = (int)(partsAmount * distance) + 1;
        while (parts.Count < currentMaxParts)
        {
            var newPart = Instantiate(partPrefab);
            newPart.transform.SetParent(this.transform);
            parts.Add(newPart.GetComponent<SpriteRenderer>());
        }
        // Every segment starts hidden; the coroutine switches on only the ones it needs.
        for (int i = 0; i < parts.Count; i++)
            parts[i].gameObject.SetActive(false);

        if(!onlyCache)
        StartCoroutine(RunEffectC(sourceTile, targetTile, duration, largestDistance,delay,maxDelay,currentMaxParts));

    }
    System.Collections.IEnumerator RunEffectC(Tile sourceTile, Tile targetTile,float effectDuration, float largestDistance,float delay,float maxDelay,int currentMaxParts)
    {
        bool hitParticleShow = false;
        GameObject IdleParticle = null;
        Vector3 startPosition = sourceTile.transform.position;
        Vector3 endPosition = targetTile.transform.position;
        float localDistance = Vector3.Distance(startPosition, endPosition);
        
        //grow speed regular
        float duration = localDistance * speed;
        //grow speed duartion based on overall time
        float largestDuration = largestDistance * speed - delay +maxDelay;
        //hide speed duration based on overall time
        float hideTime = (largestDistance * speed) * (1-hidePrecent) - delay+maxDelay;
        //hide precent finalize
        float myHidePrecent = hideTime / largestDuration;
        //grow precent
        float growPrecent = duration * fillRate;
        // Worked example with speed 0.2, largestDistance 5, delay 0.2 and maxDelay 0.5:
        // largestDuration is 1 - 0.2 + 0.5 = 1.3, so the beam ends at 0.2 + 1.3 = 1.5 s whatever
        // its delay. hideTime is 0.8 - 0.2 + 0.5 = 1.1, which gives myHidePrecent of about 0.846,
        // so hiding also starts at 1.3 s for every beam.
        if(delay>0)
            yield return new WaitForSeconds(delay);
        // The target may have been cleared while this beam waited out its delay. In that case the
        // beam is dropped before drawing, before the beam sound starts.
        if (targetTile.GetMainObject() == null)
        {
            this.gameObject.SetActive(false);
            yield break;
        }
        // The beam is also dropped unless the target's pending hit leads back, through its parent,
        // to this source tile.
        if (targetTile.pendingHitData == null || targetTile.pendingHitData.parent.hitData == null || targetTile.pendingHitData.parent.hitData.tile != sourceTile)
        {
            this.gameObject.SetActive(false);
            yield break;
        }
        // The returned handle is kept so the loop can stop the sound once the beam starts
        // retracting.
        var soundEffect = Audio.instance.playSound("ObviNor2-Beam", 0.25f);
        float startTime = Time.time;
        float normalize = 0;
        float noiseSpeed = duration * noiseSpeeds;
        float noiseStrength = noiseStreangth;
        List<Noise> noises = new List<Noise>();
        // Noise points are spread evenly along the beam with alternating push sign; with length 2,
        // point 25 starts at height 1.0.
        for (int i = 0; i < noiseParts; i++)
        {
            var newNoise = new Noise();
            newNoise.position = new Vector3(0, (((float)i) / (float)noiseParts) * localDistance, 0);
            newNoise.forceX = Random.Range(0, noiseStrength) * (i%2==1?-1:1);
            newNoise.speed = noiseSpeed;
            noises.Add(newNoise);
        }
        // Each part is stretched by its own size, so a scale left from an earlier run still ends
        // at an equal share of the distance.
        for (int i = 0; i < currentMaxParts; i++)
            parts[i].transform.localScale *= (localDistance / currentMaxParts) / parts[i].bounds.size.y;
        // Width is captured after the equal-share scaling. The uniform stretch in the segment loop
        // below also widens segments, so their x scale is capped back to this value.
        float refScaleX = parts[0].transform.localScale.x;
        
        while (normalize < 1f)
        {
            normalize = (Time.time - startTime) / largestDuration;
            normalize = normalize > 1 ? 1 : normalize;
            int noiseCount = noises.Count;
            for(int i = 0;i< noiseCount; i++)
            {
                // Noise points climb the beam and wrap back to the source once they pass the
                // target.
                noises[i].position += Vector3.up * noises[i].speed * Time.deltaTime;
                if (noises[i].position.y > localDistance)
                    noises[i].position = Vector3.zero;
            }
            for (int i = 0; i < currentMaxParts; i++)
            {
                bool active = false;
                Vector3 targetPos = Vector3.zero;
                Transform part = parts[i].transform;
                // Growth test: with localDistance 2, duration 0.4 and largestDuration 1.3, the
                // divisor is (0.4 / 1.3) * (0.4 * 0.8) ≈ 0.098, so segment i of n turns on once
                // normalize reaches about 0.098 * i / n.
                active = (normalize / (((duration / largestDuration) * growPrecent))) >= (((float)i) / ((float)currentMaxParts));
                // The last segment is never shown; its position only serves as the end point of
                // the segment before it.
                if (i == currentMaxParts - 1)
                    active = false;
                targetPos.y = localDistance * (((float)i) / ((float)currentMaxParts));
                // The idle particle at the target appears once growth passes 0.9, and it is
                // created only once per run.
                if((normalize / (((duration / largestDuration) * growPrecent))) >0.9f)
                    if(IdleParticle==null)
                    {
                        IdleParticle = ReferanceHandler.Get(ReferanceHandler.instance.LightningItemHitIdleParticle);
                        IdleParticle.SetActive(true);
                        IdleParticle.transform.position = endPosition;
                    }
                for(int j = 0;j< noiseCount;j++)
                {
                    Noise noise = noises[j];
                    float absX = (targetPos.x < 0f ? -targetPos.x : targetPos.x);
                    float forceAbsY = ((targetPos.y < noise.position.y ? noise.position.y - targetPos.y : targetPos.y - noise.position.y));
                    // A noise point affects this segment when their gap along the beam, minus the
                    // segment's current sideways offset, is smaller than the point's push size.
                    bool correctDistance = noise.forceX > 0 ? forceAbsY-absX < noise.forceX : (forceAbsY - absX) < noise.forceX * -1;
                    if(correctDistance)
                    {
                        float finalForce = 0;
                        // The push shrinks linearly with the gap and keeps the noise point's sign:
                        // forceX 0.1 with a gap of 0.04 moves the segment 0.06 to the positive
                        // side, and -0.1 moves it 0.06 the other way.
                        if(noise.forceX > 0)
                            finalForce = noise.forceX - (forceAbsY- absX);
                        else
                            finalForce = (noise.forceX) + (forceAbsY - absX);
                        
                        // The wobble fades to zero as normalize reaches 1 - 1.5 * hidePrecent,
                        // which is 0.7 with the default of 0.2.
                        float normalizeEffect = normalize / (1 - (hidePrecent *1.5f));
                        normalizeEffect = normalize < 0 ? 0 : normalizeEffect;
                        normalizeEffect = normalizeEffect > 1 ? 1 : normalizeEffect;
                        finalForce *= ( 1 - normalizeEffect);
                        targetPos.x += finalForce;
                    }
                }
                // Past myHidePrecent the beam retracts. On the first such frame the hit particle
                // and sound play and the idle particle is switched off.
                if (normalize > myHidePrecent)
                {
                    if(!hitParticleShow)
                    {
                        hitParticleShow = true;
                        var particle = ReferanceHandler.Get(ReferanceHandler.instance.LightningItemHitParticle);
                        particle.SetActive(true);
                        particle.transform.position = endPosition;
                        if(IdleParticle!=null)
                        IdleParticle.SetActive(false);
                        Audio.instance.playSound("ObviNor2-2ColorDestroy", 0.15f);
                    }
                    // normalizeHide runs from 0 to 1 over the rest of the run. Segment i hides
                    // when 1 - i/n is at most that value, so segments nearest the target disappear
                    // first: with n = 10, segment 9 hides at 0.1 and segment 0 at 1.
                    float normalizeHide = (normalize - myHidePrecent) / (1 - myHidePrecent);
                    normalizeHide = normalizeHide > 1 ? 1 : normalizeHide;
                    float totalHide = 1 - (((float)i) / ((float)currentMaxParts));
                    if( totalHide<= normalizeHide)
                    {
                        active = false;
                        // The beam sound stops when the first segment hides.
                        if(soundEffect!=null)
                        {
                            soundEffect.Stop();
                            soundEffect = null;
                        }
                    }
                }
                part.gameObject.SetActive(active);
                part.localPosition = targetPos;
            }

            // Parent rotation is zeroed while segments are measured and laid out, since renderer
            // bounds are world-space. It is restored after the loop.
            transform.localEulerAngles = Vector3.zero;
            // Ascending order matters: each step reads the next segment's unmoved position before
            // that segment is itself moved to a midpoint.
            for (int i = 0; i < currentMaxParts - 1; i++)
            {
                Transform partA = parts[i].transform;
                Transform partB = parts[i+1].transform;
                Vector3 a = partA.localPosition;
                Vector3 b = partB.localPosition;
                Vector3 middlePoint = a + (b - a) * 0.5f;
                partA.localPosition = middlePoint;
                // Stretches the segment so its height covers the gap to the next point, then turns
                // it to face that point.
                partA.localScale *= Vector3.Distance(a, b) / parts[i].bounds.size.y;
                partA.localEulerAngles = offSet + new Vector3(0, 0,AngleBetweenVector2(new Vector2(a.x, a.y), new Vector2(b.x, b.y)));
                if (partA.localScale.x > refScaleX) {
                    Vector3 newScale = partA.localScale;
                    newScale.x = refScaleX;
                    partA.localScale = newScale;
                }
            }
            float angel = AngleBetweenVector2(new Vector2(startPosition.x, startPosition.y), new Vector2(endPosition.x, endPosition.y));
            // Turns the whole chain, which is laid out along local y, toward the target, offset by
            // offsetParentAngel.
            transform.localEulerAngles = new Vector3(0, 0, 0 + offsetParentAngel + angel);
            yield return null;
        }
        // After the run the object is disabled rather than destroyed, so it can be reused.
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Signed angle in degrees from +x to the vector vec1 → vec2, negative when vec2 is lower:
    /// (0,0) to (0,-1) gives -90, and (0,0) to (-1,0) gives 180.
    /// </summary>
    public static float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
    {
        var diference = vec2 - vec1;
        float sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
        return Vector2.Angle(Vector2.right, diference) * sign;
    }
}
}
