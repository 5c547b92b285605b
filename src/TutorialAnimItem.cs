/*
 * Acts as one step of a looping tutorial animation on a grid of tiles named "x,y".
 * TutorialAnimManager calls Act on each item whose PhaseID matches the current phase, and calls
 * Reset on all items before each loop. The first call to either method captures the starting
 * state: active flag, sprite, text, position, name and the X and V children. Reset restores that
 * state. A move swaps this tile with the tile at the target cell, renames both, and reports
 * progress through a shared CounterByReferance so the manager can wait for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObviNorTwo;

public class TutorialAnimItem:MonoBehaviour
{
    public int PhaseID;

    public bool FingerMove;
    public bool FingerExit;
    public bool FingerSwipe;

    public bool MoveLeft;
    public bool MoveRight;
    public bool MoveUp;
    public bool MoveDown;
    public bool FallDown;

    public bool V;
    public bool X;

    public bool SetOn;
    public bool SetOff;

    public bool ChangeSprite;
    public bool ChangeString;

    public Sprite spr;
    public string str;

    bool activeR;
    Sprite spriteR;
    string strR;
    bool cache;


    /// <summary>
    /// Applies every flag that is set, in this order, so SetOff after SetOn leaves the object
    /// inactive. Moves run as a coroutine, so Act returns before they finish. fingerExit is only
    /// ever set to true here, never cleared.
    /// </summary>
    public void Act(Transform finger, CounterByReferance counter, ref bool fingerExit)
    {
        if (!cache)
        {
            Cache();
        }

        if (SetOn)
        {
            gameObject.SetActive(true);
        }
        if (SetOff)
        {
            gameObject.SetActive(false);
        }
        if (ChangeSprite)
        {
            GetComponent<Image>().sprite = spr;
        }
        if (ChangeString)
        {
            GetComponent<Text>().text = str;
        }
        // The marker is reparented to the grid with its world position kept, so it stays put while
        // this tile moves. Reset moves it back under the tile.
        if (X)
        {
            xt.gameObject.SetActive(true);
            xt.SetParent(transform.parent);
        }
        if (V)
        {
            vt.gameObject.SetActive(true);
            vt.SetParent(transform.parent);
        }
        if (MoveDown || MoveLeft || MoveRight || MoveUp || FallDown)
        {
            StartCoroutine(MoveObjectToTile(finger, counter));
        }

        if (FingerExit)
        {
            fingerExit = true;
        }

    }


    Transform xt;
    Transform vt;

    Vector3 positionStart;
    string nameStart;
    /// <summary>
    /// The markers are hidden and returned under this tile before the tile's own active state,
    /// sprite, text, position and name are restored.
    /// </summary>
    public void Reset()
    {
        if (!cache)
        {
            Cache();
        }


        if (vt != null)
        {
            vt.gameObject.SetActive(false);
            vt.SetParent(transform);
        }
        if (xt != null)
        {
            xt.gameObject.SetActive(false);
            xt.SetParent(transform);
        }

        gameObject.SetActive(activeR);

        if (ChangeSprite)
        {
            GetComponent<Image>().sprite = spriteR;
        }
        if (ChangeString)
        {
            GetComponent<Text>().text = strR;
        }

        transform.position = positionStart;
        transform.name = nameStart;
    }

    /// <summary>
    /// Runs once per item, and the flag is set first. Sprite and text are captured only when the
    /// matching change flag is set, since only then does Act alter them. X and V may be missing,
    /// which is why Reset checks them for null.
    /// </summary>
    void Cache()
    {
        cache = true;


        activeR = gameObject.activeSelf;

        if (ChangeSprite)
        {
            spriteR = GetComponent<Image>().sprite;
        }
        if (ChangeString)
        {
            strR = GetComponent<Text>().text;
        }

        xt = transform.Find("X");
        vt = transform.Find("V");

        positionStart = this.transform.position;
        nameStart = transform.name;
    }

    /// <summary>
    /// Raises the counter at the start and lowers it at the end so the manager waits for this move.
    /// The object's name must start with single-digit "x,y": "2,3" gives x 2 and y 3, because each
    /// Substring reads one character.
    /// </summary>
    public IEnumerator MoveObjectToTile(Transform finger, CounterByReferance counter)
    {
        counter.counter++;

        float startTime = Time.time;
        float normalize = 0;

        int indexXS = int.Parse(gameObject.name.Substring(0, 1));
        int indexYS = int.Parse(gameObject.name.Substring(2, 1));

        int indexX = int.Parse(gameObject.name.Substring(0, 1));
        int indexY = int.Parse(gameObject.name.Substring(2, 1));

        if (MoveUp)
        {
            indexY++;
        }
        if (MoveDown)
        {
            indexY--;
        }
        if (MoveLeft)
        {
            indexX--;
        }
        if (MoveRight)
        {
            indexX++;
        }
        // Lowers y while the cell below is inactive, stopping at row 0 or above the first active
        // cell. Example: from "1,3" with "1,2" and "1,1" inactive and "1,0" active, y ends at 1.
        if (FallDown)
        {
            while (indexY > 0)
            {
                if (transform.parent.Find(indexX + "," + (indexY - 1)).gameObject.activeSelf)
                {
                    break;
                }
                else
                {
                    indexY--;
                }
            }
        }

        //this is the new place i want to be in
        Transform otherObj = transform.parent.Find(indexX + "," + indexY);
        // The names are swapped so later phases find each tile by its new cell.
        otherObj.name = indexXS + "," + indexYS;

        transform.name = indexX + "," + indexY;

        Vector3 fromPos = transform.position;
        Vector3 toPos = otherObj.position;

        // Distance measured in tiles, so each tile of travel takes 0.2 seconds; two tiles take
        // 0.4.
        float multiply = Vector3.Distance(fromPos, toPos) / TutorialAnimManager.OneDistance;

        // A tile that stays in place (distance 0) does not animate.
        while (normalize < 1 && multiply > 0)
        {

            normalize = (Time.time - startTime) / (0.2f * multiply); //length 
            normalize = (normalize > 1) ? 1 : normalize;
            transform.position = Vector3.Lerp(fromPos, toPos, normalize);
            // The other tile moves the opposite way, so the two tiles swap places.
            otherObj.position = Vector3.Lerp(toPos, fromPos, normalize);

            if (FingerSwipe)
            {
                finger.position = transform.position;
            }

            yield return null;
        }

        counter.counter--;

    }



}
