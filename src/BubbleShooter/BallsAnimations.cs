/*
 * Drives the coroutine-based motion of balls, the camera and score pop-ups through the shared
 * `PlayerHandler`, `GameGrid` and `ReferanceHandler` instances. A ball switch moves the new
 * shooting ball from the waiting slot to the shooting slot in 0.2 s. A shot walks the ball through
 * the recorded hit points at a fixed speed, firing `OnHit` on pass-through balls and bouncers it
 * comes near. A second coroutine makes the camera follow the ball while the shot runs. The two
 * share `CounterByReferance` objects: the shot raises `counter` while it runs and the camera
 * follower raises `trackBallCounter`, so other code can read them while either is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    public class BallsAnimations : MonoBehaviour
    {
        /// <summary>
        /// Set in `Awake`; the last enabled instance becomes the one other classes call.
        /// </summary>
        public static BallsAnimations instance;
        void Awake()
        {
            instance = this;
        }

        public void AnimateShootinBallCreation()
        {
            StartCoroutine(AnimateShootingBallCreationC());
        }
        IEnumerator AnimateShootingBallCreationC()
        {
            // This flag stays true for the whole 0.2 s animation and is cleared only after the
            // final snap.
            PlayerHandler.instance.IsSwitchingBall = true;

            // Both scales are read before the loop because the loop overwrites them; they are the
            // targets restored at the end.
            Vector3 waitingScale = PlayerHandler.instance.WaitingBall.GetUI().transform.localScale;
            Vector3 shootingScale = PlayerHandler.instance.ShootingBall.GetUI().transform.localScale;
            float startTime = Time.time;
            float normalizeTime = 0;

            while (normalizeTime < 1)
            {
                // The value is not clamped here and can pass 1 on the last frame, but
                // `Vector3.Lerp` clamps t to [0,1].
                normalizeTime = (Time.time - startTime) / (0.2f);

                var toShooting = Vector3.Lerp(PlayerHandler.instance.WaitingBallPos.position, PlayerHandler.instance.ShootingBallPos.position, normalizeTime);

                PlayerHandler.instance.ShootingBall.GetUI().transform.position = toShooting;
                PlayerHandler.instance.ShootingBall.GetUI().transform.localScale = Vector3.Lerp(waitingScale, shootingScale, normalizeTime);
                // The waiting ball grows from zero scale back to its own scale at the same time.
                PlayerHandler.instance.WaitingBall.GetUI().transform.localScale = Vector3.Lerp(Vector3.zero, waitingScale, normalizeTime);
                yield return null;
            }
            // This snap removes any leftover error from the frame-based interpolation.
            PlayerHandler.instance.ShootingBall.GetUI().transform.position = PlayerHandler.instance.ShootingBallPos.position;
            PlayerHandler.instance.WaitingBall.GetUI().transform.position = PlayerHandler.instance.WaitingBallPos.position;
            PlayerHandler.instance.ShootingBall.GetUI().transform.localScale = shootingScale;
            PlayerHandler.instance.WaitingBall.GetUI().transform.localScale = waitingScale;

            PlayerHandler.instance.IsSwitchingBall = false;
        }

        public void AnimateBallShoot(BallBaseLogic ball, ShootBallData data, Tile closestCell, CounterByReferance counter, CounterByReferance trackBallCounter)
        {
            // The shot coroutine is started first and runs up to its first yield at once, so
            // `counter` has already been raised when `FollowBall` first checks it.
            StartCoroutine(AnimateBallShootC(ball, data, closestCell, counter, trackBallCounter));
            StartCoroutine(FollowBall(ball, counter, trackBallCounter));
        }

        /// <summary>
        /// Loops while `ballMoveCounter.IsFinish()` returns false, then returns the camera to where
        /// it started.
        /// </summary>
        IEnumerator FollowBall(BallBaseLogic ball, CounterByReferance ballMoveCounter, CounterByReferance trackBallCounter)
        {
            trackBallCounter.counter += 1;
            Vector3 cameraStartPos = Camera.main.transform.position;
            bool track = false;
            while (!ballMoveCounter.IsFinish())
            {
                Vector3 cameraPos = Camera.main.transform.position;
                Vector3 ballpos = ball.GetUI().transform.position;
                // Tracking starts the first time the ball is above world y 5 and stays on for the
                // rest of the shot.
                if (ballpos.y > 5f)
                {
                    track = true;
                }
                if (track)
                {
                    var newPos = new Vector3(cameraPos.x, ballpos.y, cameraPos.z);
                    // The camera never goes lower than its starting height.
                    if (newPos.y < cameraStartPos.y)
                    {
                        newPos.y = cameraStartPos.y;
                    }
                    // Each frame moves the camera 10% of the way to the target, so it trails the
                    // ball smoothly.
                    Camera.main.transform.position = Vector3.Lerp(cameraPos, newPos, 0.1f);
                }
                yield return null;
            }

            yield return new WaitForSeconds(0.2f);
            // This return runs only if tracking started; each frame closes 90% of the gap until
            // the camera is within 0.01.
            while (Vector3.Distance(Camera.main.transform.position, cameraStartPos) > 0.01f && track)
            {
                Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, cameraStartPos, 0.9f);
                yield return null;
            }
            Camera.main.transform.position = cameraStartPos;

            trackBallCounter.counter -= 1;
        }

        /// <summary>
        /// Moves the ball along `data.HitPoints` in the ball parent's local space, one segment at a
        /// time. A fireball runs only the first segment and then flies on past it before it is
        /// destroyed.
        /// </summary>
        IEnumerator AnimateBallShootC(BallBaseLogic ball, ShootBallData data, Tile closestCell, CounterByReferance counter, CounterByReferance trackBallCounter)
        {
            counter.counter += 1;
            var isFireball = ball.MainType == BallBaseLogic.BallObjectType.FIREBALL;
            if (closestCell != null && !isFireball)
            {
                // The closest cell's centre becomes the last point, where the ball stops; a
                // fireball gets no such end point.
                data.HitPoints.Add(GameGrid.instance.BallsParent.InverseTransformPoint(closestCell.GetWorldPosition()));
            }

            // Each pass-through ball is listed once, even if it appears several times in
            // `BallsHitted`.
            List<BallBaseLogic> passThroughBallsToHit = new List<BallBaseLogic>();
            for (int i = 0; i < data.BallsHitted.Count; i++)
            {
                if (data.BallsHitted[i].GetIsPassThrough()
                    && !passThroughBallsToHit.Contains(data.BallsHitted[i]))
                {
                    passThroughBallsToHit.Add(data.BallsHitted[i]);
                }
            }

            List<BallBaseLogic> bouncersList = new List<BallBaseLogic>();
            for (int i = 0; i < data.BallsHitted.Count; i++)
            {
                if (data.BallsHitted[i].MainType == BallBaseLogic.BallObjectType.BOUNCER
                    && !bouncersList.Contains(data.BallsHitted[i]))
                {
                    bouncersList.Add(data.BallsHitted[i]);
                }
            }

            for (int i = 0; i < data.HitPoints.Count - 1; i++)
            {
                float startTime = Time.time;
                float normalizeTime = 0;
                var startPosition = data.HitPoints[i];
                var targetPosition = data.HitPoints[i + 1];
                var distance = Vector3.Distance(startPosition, targetPosition);
                // Zero-length segments are skipped, which also keeps the duration below from being
                // zero.
                if (distance < 0.001f)
                {
                    continue;
                }
                BallBaseLogic lastBouncerHit = null;


                while (normalizeTime < 1)
                {
                    // Duration is distance/20, so the ball moves 20 local units per second; for
                    // example, a segment of 4 units takes 0.2 s.
                    normalizeTime = (Time.time - startTime) / (distance / 20);
                    normalizeTime = normalizeTime > 1 ? 1 : normalizeTime;

                    ball.GetUI().transform.localPosition = Vector3.Lerp(startPosition, targetPosition, normalizeTime);


                    // The list is walked backwards so `RemoveAt` does not skip entries; each
                    // pass-through ball is hit at most once per shot.
                    for (int j = passThroughBallsToHit.Count - 1; j >= 0; j--)
                    {
                        var gap = Vector3.Distance(ball.GetUI().transform.position, passThroughBallsToHit[j].CurrentTile.GetWorldPosition());
                        if (gap < GameGrid.instance.BallRadius)
                        {
                            passThroughBallsToHit[j].OnHit(ball, counter);
                            passThroughBallsToHit.RemoveAt(j);
                        }
                    }

                    for (int j = bouncersList.Count - 1; j >= 0; j--)
                    {
                        var gap = Vector3.Distance(ball.GetUI().transform.position, bouncersList[j].CurrentTile.GetWorldPosition());
                        // `lastBouncerHit` is reset on each segment, so a bouncer fires once per
                        // segment instead of on every frame the ball is near it.
                        if (lastBouncerHit != bouncersList[j] &&
                            gap <= GameGrid.instance.BallRadius * 1f)
                        {
                            bouncersList[j].OnHit(ball, counter);
                            lastBouncerHit = bouncersList[j];
                        }
                    }

                    // There is no yield once t reaches 1, so the next segment starts in the same
                    // frame without a pause.
                    if (normalizeTime < 1)
                    {
                        yield return null;
                    }
                }

                if (i == 0 && isFireball)
                {
                    break;
                }
            }

            // The counter is lowered before the fireball's extra flight, so the camera follower
            // ends while the fireball is still moving.
            counter.counter -= 1;
            if (isFireball)
            {
                float startTime = Time.time;
                float normalizeTime = 0;

                var currentPos = ball.GetUI().transform.localPosition;
                var targetPosition = data.HitPoints[1];
                var shootingPos = data.HitPoints[0];
                var direction = targetPosition - shootingPos;
                // The flight continues along the first segment's direction for three times its
                // length beyond the current point.
                var endPosition = currentPos + direction * 3;
                float distance = Vector3.Distance(currentPos, endPosition);
                while (normalizeTime < 1)
                {
                    normalizeTime = (Time.time - startTime) / (distance / 20);
                    normalizeTime = normalizeTime > 1 ? 1 : normalizeTime;

                    ball.GetUI().transform.localPosition = Vector3.Lerp(currentPos, endPosition, normalizeTime);
                    yield return null;
                }
                ball.ForceDestroy(true, false);
            }
        }

        /// <summary>
        /// Shows a "+amount" text under `BallsParent`; `world` chooses whether `position` is
        /// treated as world or local.
        /// </summary>
        public void CreateAddScoreText(Vector3 position, int amount, bool world)
        {
            float scale = 0.1f;
            var obj = ReferanceHandler.Get(ReferanceHandler.instance.ScoreText);
            obj.SetActive(true);
            obj.transform.SetParent(GameGrid.instance.BallsParent, false);

            if (!world)
            {
                // The text is placed one unit further along -z than the given point.
                obj.transform.localPosition = position = position - Vector3.forward;
            }
            else
            {
                obj.transform.position = position = position - Vector3.forward;
            }
            obj.transform.localScale = Vector3.one * scale;
            var text = obj.GetComponent<TextMesh>();
            // The index advances before it is used and wraps at the end of the array; with 3
            // colours, calls use 1, 2, 0, 1 and so on.
            mLastColorIndex++;
            mLastColorIndex = mLastColorIndex == ReferanceHandler.instance.TextColor.Length ? 0 : mLastColorIndex;
            text.color = ReferanceHandler.instance.TextColor[mLastColorIndex];
            text.text = "+" + amount.ToString();

            StartCoroutine(CreateAddScoreTextC(text));
        }
        private int mLastColorIndex;
        /// <summary>
        /// Over 0.5 s the text doubles in scale, then it is deactivated.
        /// </summary>
        IEnumerator CreateAddScoreTextC(TextMesh text)
        {
            Vector3 startScale = text.transform.localScale;
            Vector3 targetScale = startScale * 2;
            float startTime = Time.time;
            float normalizeTime = 0;
            Color startColor = text.color;
            Color endColor = startColor;
            endColor.a = 0;

            while (normalizeTime < 1)
            {
                normalizeTime = (Time.time - startTime) / (0.5f);
                text.transform.localScale = Vector3.Lerp(startScale, targetScale, normalizeTime);
                if (normalizeTime > 0.5f)
                {
                    // The fade covers only the second half; at t = 0.75 the alpha is halfway to
                    // zero.
                    text.color = Color.Lerp(startColor, endColor, (normalizeTime - 0.5f) * 2f);
                }
                yield return null;
            }
            text.gameObject.SetActive(false);
        }
    }

}
