/*
 * Turns left-mouse input into an aim preview and a shot for the current shooting ball. Update
 * converts the cursor to a world point on the z = 0 plane. A press or a drag goes to OnMouseMoved,
 * which rebuilds a ShootBallData path each time, and a release goes to OnMouseUp, which fires
 * through ShootBall. Both build the path through RayStart, which casts 2D rays recursively from
 * the shooting position and bounces, passes through or stops according to the collider layer it
 * hits. It also hides hit objects for a while so the next ray cannot hit them again. BallShooted
 * latches after a shot and blocks further input, and nothing in this class clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Object = UnityEngine.Object;

namespace BubbleShooter
{
    public class InputHandler : MonoBehaviour
    {
        public static InputHandler instance;
        /// <summary>
        /// Recursion budget for CalcRay. RayStart sets it to 100 and each CalcRay call decrements
        /// it first, so one path performs at most 99 raycasts even if it keeps bouncing.
        /// </summary>
        int mRayStepsLeft;
        public bool BallShooted;

        /// <summary>
        /// Last aim point accepted by OnMouseMoved. While the button is held, the path is rebuilt
        /// only when the cursor's world point differs from it.
        /// </summary>
        Vector3 lastMousePosition;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Update ignores all mouse input while a shot is in flight, the grid balls aren't ready, a
        /// panel is open or the ball is being switched.
        /// </summary>
        public bool CantClick()
        {
            return BallShooted || !GridMovement.instance.BallsReady 
                || PanelController.instance.CurrentlyIn != null 
                || PlayerHandler.instance.IsSwitchingBall;
        }

        void Update()
        {
            if (CantClick())
                return;

            Vector3 mousePosition = UnityEngine.Input.mousePosition;
            // z = 10 sets the depth from the camera at which ScreenToWorldPoint projects. It is
            // then zeroed so the point lies on the 2D plane where the raycasts run.
            mousePosition.z = 10;
            mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
            mousePosition.z = 0;

            // A press shows the path at once, a drag updates it only when the cursor moves, and a
            // release shoots.
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown(mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                if(lastMousePosition != mousePosition)
                    OnMouseMoved(mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp(mousePosition);
            }
        }

        void OnMouseDown(Vector3 mousePosition)
        {
            OnMouseMoved(mousePosition);
        }

        void OnMouseMoved(Vector3 mousePosition)
        {
            if (!CanShowAimAndShoot(mousePosition))
            {
                PlayerHandler.instance.ShowBallPath(null);
                return;
            }
            // This is set only after the checks pass, so a rejected position is tried again on
            // every held frame.
            lastMousePosition = mousePosition;

            ShootBallData data = new ShootBallData();

            //always add initial point as reference for points count
            data.HitPoints.Add(PlayerHandler.instance.ShootingBallPos.position);
            RayStart(mousePosition, data);
            data.AnalyzeData();
            PlayerHandler.instance.ShowBallPath(data);
        }

        void OnMouseUp(Vector3 mousePosition)
        {
            if (!CanShowAimAndShoot(mousePosition))
            {
                PlayerHandler.instance.ShowBallPath(null);
                return;
            }
            // The path is recomputed from scratch for the release point rather than reusing the
            // preview.
            ShootBall(mousePosition);
            //hide path
            PlayerHandler.instance.ShowBallPath(null);
        }

        /// <summary>
        /// Unlike CantClick, this also checks for game over and the cursor height, and it gates
        /// both the preview and the release.
        /// </summary>
        bool CanShowAimAndShoot(Vector3 mousePosition)
        {
            if (BallShooted)
                return false;
            if (PlayerHandler.instance.IsSwitchingBall)
                return false;
            if (GameHandler.instance.IsGameOver)
                return false;
            if (mousePosition.y < GetLowestShootY())
                return false;
            return true;
        }

        public float GetLowestShootY()
        {
            // Example: a shooting position at y = -4 with BallRadius 0.5 gives -3.5, and any
            // cursor point lower than that is rejected.
            return PlayerHandler.instance.ShootingBallPos.position.y + GameGrid.instance.BallRadius * 1f;
        }

        public void ShootBall(Vector3 target)
        {
            // This is set first so that CantClick blocks input from the next frame on.
            BallShooted = true;
            GameHandler.instance.OnBallShooted(PlayerHandler.instance.ShootingBall);

            ShootBallData data = new ShootBallData();
            //always add initial point as reference for points count
            data.HitPoints.Add(PlayerHandler.instance.ShootingBallPos.position);
            RayStart(target, data);
            data.AnalyzeData();
            PlayerHandler.instance.ShowBallPath(data);
            // The trail is attached to the flying ball's UI, placed one unit further along z and
            // half a radius below the ball's centre.
            PlayerHandler.instance.BallTrail.transform.SetParent((PlayerHandler.instance.ShootingBall.GetUI()).transform, false);
            PlayerHandler.instance.BallTrail.transform.position = (PlayerHandler.instance.ShootingBall.GetUI()).transform.position + 1 * Vector3.forward - 0.5f * GameGrid.instance.BallRadius * Vector3.up;
            PlayerHandler.instance.BallTrail.SetActive(true);
            Audio.instance.playSound("ShootBall", 0.05f);
            // Hands the finished path to GameHandler, which uses it to resolve the shot.
            GameHandler.instance.CalculateBallShootData(data, false);
        }

        

        public void RayStart(Vector3 mousePosition, ShootBallData data)
        {
            // The budget is reset for every path, whether it is a preview or a real shot.
            mRayStepsLeft = 100;
            Vector3 source = PlayerHandler.instance.ShootingBallPos.position;
            Vector3 direction = mousePosition - source;

            // Collects objects that must stay hidden until the whole trace is done, such as
            // pass-through balls and wind cells, so later rays don't hit them again. They are
            // reactivated in the loop below.
            List<GameObject> hittedBallReferences = new List<GameObject>();
            CalcRay(source, direction, null, hittedBallReferences, data);

            //show balls as they were previously
            for (int i = 0; i < hittedBallReferences.Count; i++)
            {
                hittedBallReferences[i].SetActive(true);
            }
        }

        /// <summary>
        /// Returns the point unchanged, widened from Vector2 to Vector3 with z = 0.
        /// </summary>
        Vector3 ManipulateHitPoint(Vector2 hitPoint)
        {
            return hitPoint;
        }

        /// <summary>
        /// setActive is the object the previous step hid so that this ray can start on its surface
        /// without hitting it again. It is shown again once this step has cast. setActiveAtEnd
        /// holds objects that stay hidden until RayStart finishes.
        /// </summary>
        void CalcRay(Vector3 source, Vector3 direction, GameObject setActive, List<GameObject> setActiveAtEnd, ShootBallData data)
        {
            mRayStepsLeft--;
            if (mRayStepsLeft == 0)
            {
                if(setActive != null)
                    setActive.SetActive(true);
                return;
            }

            // The cast has no maximum distance, so a miss adds no point and ends the path.
            RaycastHit2D hit = Physics2D.Raycast(source, direction);
            if (hit.collider != null)
            {
                Vector3 nextDirection = Vector3.Reflect(direction, hit.normal);

                // Shows the previous step's object again now that this cast is done, unless that
                // object is on the deferred list.
                if (setActive != null && !setActiveAtEnd.Contains(setActive))
                    setActive.SetActive(true);

                // Layer 10 records the point and keeps the original, unreflected direction. A
                // fireball's path ends here.
                if (hit.collider.gameObject.layer == 10)
                {
                    data.HitPoints.Add(ManipulateHitPoint(hit.point));
                    setActive = hit.collider.gameObject;
                    setActive.SetActive(false);

                    if (PlayerHandler.instance.ShootingBall.MainType != BallBaseLogic.BallObjectType.FIREBALL)
                        CalcRay(hit.point, direction, setActive, setActiveAtEnd, data);
                }
                //side wall hit
                else if (hit.collider.gameObject.layer == 9 || hit.collider.gameObject.layer == 10)
                {
                    data.HitPoints.Add(ManipulateHitPoint(hit.point));
                    setActive = hit.collider.gameObject;
                    setActive.SetActive(false);

                    // Bounces using the hit normal. Example: direction (1,1) hitting a normal of
                    // (-1,0) continues as (-1,1).
                    if (PlayerHandler.instance.ShootingBall.MainType != BallBaseLogic.BallObjectType.FIREBALL)
                        CalcRay(hit.point, nextDirection, setActive, setActiveAtEnd, data);
                }
                //top wall hit
                else if (hit.collider.gameObject.layer == 11)
                {
                    //if we had hitte a ball and now hitted wall then show back ball
                    if (setActive != null)
                        setActive.SetActive(true);

                    data.HitPoints.Add(ManipulateHitPoint(hit.point));
                }
                //ball grp node cells
                else if (hit.collider.gameObject.layer == 12)
                {
                    data.HitPoints.Add(ManipulateHitPoint(hit.point));
                    // The collider may have no BallBaseUI. The point is still recorded, but
                    // nothing is added to BallsHitted.
                    BallBaseUI hittedBall = hit.collider.gameObject.GetComponent<BallBaseUI>();
                    // Each later ball hit overwrites this, so it ends up as the last one reached.
                    data.BallHitPosition = hit.point;
                    if (hittedBall != null)
                    {
                        data.BallsHitted.Add(hittedBall.logicBase);
                    }

                    //if fireball then penetrate off the balls
                    if (PlayerHandler.instance.ShootingBall.MainType == BallBaseLogic.BallObjectType.FIREBALL || (hittedBall != null && hittedBall.logicBase.GetIsPassThrough()))
                    {
                        // For a fireball or a pass-through ball, the object stays hidden until the
                        // end and the ray goes on straight from the hit point.
                        setActiveAtEnd.Add(hit.collider.gameObject);
                        hit.collider.gameObject.SetActive(false);
                        CalcRay(hit.point, direction, null, setActiveAtEnd, data);
                    }
                    //if not empty and can switch
                    else if (hittedBall != null && hittedBall.logicBase.GetChangeDirection() != BallBaseLogic.ChangeDirectionType.NON)
                    {
                        setActive = hit.collider.gameObject;
                        setActive.SetActive(false);
                        if (PlayerHandler.instance.ShootingBall.MainType != BallBaseLogic.BallObjectType.FIREBALL)
                        {
                            //wind fan wind ding

                            if (hittedBall.logicBase.MainType == BallBaseLogic.BallObjectType.WIND_FAN_WIND)
                            {
                                // Redirects only when the wind tile holds no main ball. Otherwise
                                // the path ends at this cell.
                                if (hittedBall.logicBase.CurrentTile.GetMainBall() == null)
                                {
                                    WindFanWindLogic nextWind = ((WindFanWindLogic)hittedBall.logicBase).NextWind;
                                    Vector3 myPos = hittedBall.logicBase.CurrentTile.GetWorldPosition();
                                    // Aims from this cell toward the next wind cell. With no next
                                    // wind, nextPos is myPos + direction, so the direction is
                                    // unchanged.
                                    Vector3 nextPos = nextWind == null ? myPos + direction : nextWind.CurrentTile.GetWorldPosition();
                                    nextDirection = nextPos - myPos;
                                    data.HitPoints.Add(ManipulateHitPoint(hit.point));
                                    // Recording both the hit point and the cell centre makes the
                                    // drawn path bend through the cell's centre.
                                    data.HitPoints.Add(ManipulateHitPoint(myPos));
                                    setActiveAtEnd.Add(hit.collider.gameObject);
                                    // setActive is cleared so that the final restore in this step
                                    // doesn't show the wind cell before RayStart ends.
                                    setActive = null; CalcRay(myPos, nextDirection, setActive, setActiveAtEnd, data);
                                }
                            }
                            else
                            {
                                // Other direction-changing balls bounce the ray like a wall.
                                nextDirection = Vector3.Reflect(direction, hit.normal);
                                data.HitPoints.Add(ManipulateHitPoint(hit.point));
                                CalcRay(hit.point, nextDirection, setActive, setActiveAtEnd, data);
                            }
                        }
                        else
                        {
                            data.HitPoints.Add(ManipulateHitPoint(hit.point));
                        }
                    }
                    else
                    {
                        // An ordinary ball stops the path here.
                        if (setActive != null)
                            setActive.SetActive(true);
                    }
                }
                //bottom death hit
                else if (hit.collider.gameObject.layer == 13)
                {
                    if (setActive != null)
                        setActive.SetActive(true);

                    data.HitPoints.Add(ManipulateHitPoint(hit.point));

                    // Picks, from the last entry of each inner grid list, the cell nearest the hit
                    // point as TopCell. Null cells are skipped, and if every cell is null TopCell
                    // is left unset.
                    Tile nearestNode = null;
                    float dist = float.MaxValue;

                    // The last index is taken from the length of the first inner list.
                    int lastY = GameGrid.instance.BallCellsGrid[0].Count - 1;
                    for (int i = 0; i < GameGrid.instance.BallCellsGrid.Count; i++)
                    {
                        if (GameGrid.instance.BallCellsGrid[i][lastY] == null)
                            continue;

                        float lDist = Vector3.Distance(ManipulateHitPoint(hit.point), GameGrid.instance.BallCellsGrid[i][lastY].GetWorldPosition());
                        if (lDist < dist)
                        {
                            dist = lDist;
                            nearestNode = GameGrid.instance.BallCellsGrid[i][lastY];
                        }
                    }

                    data.BallHitPosition = hit.point;
                    if (nearestNode != null)
                    {
                        data.TopCell = nearestNode;
                    }
                }
            }
            // Final restore for the branches that hid an object and recursed, run after all deeper
            // steps have finished.
            if(setActive != null)
                setActive.SetActive(true);
        }
    }
}
