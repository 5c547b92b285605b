/*
 * Plays the tutorial animation in an endless loop. Start collects every TutorialAnimItem child,
 * inactive ones included. RunLoop then walks through phases 0, 1, 2 and onward: each phase acts on
 * the items with that PhaseID, may fly the finger to one of them with MoveSpin, and waits until a
 * shared counter shows all moves and the finger flight are done. When every item has acted, the
 * finger leaves for a corner and RunLoop starts itself again. OneDistance, the world distance
 * between cells "0,0" and "0,1", sets the pace of item moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObviNorTwo;

public class TutorialAnimManager : MonoBehaviour {

    Transform finger;
    /// <summary>
    /// Static so TutorialAnimItem can read it. It is set on the first loop only.
    /// </summary>
    public static float OneDistance;

    List<TutorialAnimItem> datas = new List<TutorialAnimItem>();

    /// <summary>
    /// These scale the lower and upper bounds of the finger's random arc height.
    /// </summary>
    public float bendMultiplyP = 1;
    public float bendMultiplyN = 1;
    public float duration = 0.3f;

    // Use this for initialization
    void Start () {
        datas.AddRange(GetComponentsInChildren<TutorialAnimItem>(true));

        StartCoroutine(RunLoop(true));
	}

    IEnumerator RunLoop(bool first)
    {
        // The first run waits half a second, then finds the finger in the parent and draws it
        // above its siblings.
        if (first)
        {
            yield return new WaitForSeconds(0.5F);
            finger = transform.parent.Find("Finger");
            finger.gameObject.SetActive(true);
            finger.SetAsLastSibling();
            OneDistance = Vector3.Distance(transform.Find("0,0").position, transform.Find("0,1").position);
        }


        int phase = 0;
        // A working copy is used up phase by phase, which leaves datas whole for the next loop.
        List<TutorialAnimItem> datasCopy = new List<TutorialAnimItem>(datas);

        // Items whose PhaseID is never reached would keep the loop running. After 10000 phases it
        // logs an error and stops.
        int saftey = 10000;
       

        finger.position = new Vector3(-1.4F, -1.4F);
        for (int i = datasCopy.Count - 1; i >= 0; i -= 1)
        {
            datasCopy[i].Reset();
        }
        bool fingerExit = false;
        bool fingerExitOnce = false;

        while (datasCopy.Count > 0)
        {
            CounterByReferance counterE = new CounterByReferance();

            saftey--;
            if (saftey == 0)
            {
                Debug.LogError("Runn 10000");
                yield break;
            }


           
            TutorialAnimItem fingerRef = null;
            // Walks backwards so RemoveAt does not skip items. If several items in one phase have
            // FingerMove, the last one visited, the one with the lowest index, wins.
            for (int i = datasCopy.Count - 1; i >= 0; i -= 1)
            {
                if (datasCopy[i].PhaseID == phase)
                {
                    if (datasCopy[i].FingerMove)
                    {
                        fingerRef = datasCopy[i];
                    }
                    datasCopy[i].Act(finger, counterE, ref fingerExit);
                    datasCopy.RemoveAt(i);

                    // The first item with FingerExit sends the finger to the corner at once
                    // without adding to the counter, so the phase does not wait for that flight.
                    if (fingerExit && !fingerExitOnce)
                    {
                        fingerExitOnce = true;
                        Vector3 fendPos = new Vector3(1.4F, -1.4F, 0);
                        StartCoroutine(MoveSpin(fendPos, () => {  }));

                    }


                }
            }


            if (fingerRef != null)
            {
                // The counter is raised before the coroutine starts so the wait below cannot end
                // early. The callback lowers it again.
                counterE.counter += 1;
                StartCoroutine(MoveSpin(fingerRef.transform.position, () => { counterE.counter -= 1; }));
            }

            while (!counterE.IsFinish())
            {
                yield return null;
            }
            phase += 1;


        }


        // If no item sent the finger away, it now flies to the corner and the loop waits for it.
        // Otherwise it has already left, and a one-second pause follows instead.
        if (!fingerExit)
        {
            Vector3 fendPos = new Vector3(1.4F, -1.4F, 0);

            CounterByReferance counter = new CounterByReferance();
            counter.counter += 1;
            StartCoroutine(MoveSpin(fendPos, () => { counter.counter -= 1; }));
            while (!counter.IsFinish())
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(1F);
        }
        // Starts a new coroutine rather than looping in place, passing false so the setup is
        // skipped.
        StartCoroutine(RunLoop(false));

    }





    /// <summary>
    /// Moves the finger over duration seconds along a straight line plus a sine arc that peaks
    /// halfway. For example, with a bend of 3 the finger sits 3 units off the line in y and z at
    /// normalize 0.5, and back on the line at both ends. Its scale grows to 1.2 at the halfway
    /// point and returns to 1.
    /// </summary>
    IEnumerator MoveSpin(Vector3 targetPosition, System.Action onFinish)
    {


        Vector3 startScaleV = Vector3.one * 1;
        Vector3 midScaleV = Vector3.one * 1.2F;
        Vector3 endScaleV = Vector3.one * 1;

        Vector3 startPosition = finger.position;
        Vector3 endPosition = targetPosition;

        float randomBend = Random.Range(2.5F * bendMultiplyN, 4.5F * bendMultiplyP);
        Vector3 bend = new Vector3(0, randomBend, randomBend);


        float startTime = Time.time;
        float normalize = 0;
        while (normalize < 1)
        {
            normalize = (Time.time - startTime) / duration;
            normalize = (normalize > 1) ? 1 : normalize;

            Vector3 currentPos = Vector3.Lerp(startPosition, endPosition, normalize);

            currentPos.x += bend.x * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
            currentPos.y += bend.y * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
            currentPos.z += bend.z * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);

            finger.position = currentPos;

            if (normalize < 0.5F)
            {
                finger.localScale = Vector3.Lerp(startScaleV, midScaleV, normalize * 2);
            }
            if (normalize > 0.5F)
            {
                finger.localScale = Vector3.Lerp(midScaleV, startScaleV, (normalize - 0.5F) * 2);
            }

            yield return null;
        }

        // onFinish runs once, after the frame where normalize reaches 1.
        onFinish();
    }
}
