/*
 * Animates a bat's flight to a new tile. SwitchTiles moves the logic at once, waits 0.2 seconds
 * per bat index, then lets a curved-path effect object carry the bat while LateUpdate copies its
 * position. The bat is drawn above other sprites during the flight, and it holds the shared
 * counter until it lands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CurveLerp = ObviNorTwo.CurveLerp;

namespace BubbleShooter
{
    public class BatUI : BallBaseUI
    {
        public SpriteRenderer SizeRefSprite;
        public AnimationClip[] clips;

        private Animation anim;
        /// <summary>
        /// Effect transform that the bat follows every frame once a flight has begun.
        /// </summary>
        private Transform trackHack;

        public override void OnCreate()
        {
            transform.localScale = GraphicHelper.GetScaleToBallSize(SizeRefSprite.sprite);

            anim = GetComponentInChildren<Animation>();
            foreach (AnimationClip clip in clips)
            {
                clip.legacy = true;
                anim.AddClip(clip, clip.name);
            }

            base.OnCreate();
        }

        public IEnumerator SwitchTiles(Tile otherTile, Action action, CounterByReferance counter, int indexInArray, bool isLast, AudioSource audio)
        {
            anim.Play("fly");
            counter.counter++;

            Vector3 myTilePos = logicBase.CurrentTile.GetWorldPosition();
            Vector3 otherTilePos = otherTile.GetWorldPosition();

            // The logical tile changes before the flight starts, so the grid already sees the bat
            // in its new place while it flies.
            action.Invoke();

            yield return new WaitForSeconds(indexInArray * 0.2f);
            CounterByReferance phaseCounter = new CounterByReferance();

            SpriteRenderer[] myChilds = GetComponentsInChildren<SpriteRenderer>(true);
            foreach (SpriteRenderer sp in myChilds)
            {
                // Raises every child sprite, inactive ones included, by 8 so the flying bat draws
                // above the balls; the same amount is removed on landing.
                sp.sortingOrder += 8;
            }
            GameObject effect = GameObject.Instantiate(ReferanceHandler.instance.CurveSprite);
            trackHack = effect.transform;
            effect.transform.position = transform.position;
            effect.transform.localScale = Vector3.one;
            CurveLerp curveLerp = effect.GetComponent<CurveLerp>();
            curveLerp.duration = 0.7f;
            curveLerp.bendMultiplyP = 0.3f;
            curveLerp.bendMultiplyN = 0.3f;
            curveLerp.rotationSpeed = 0;
            // The completion callback bumps a private counter, which ends the wait loop below.
            curveLerp.Show(otherTilePos, true, new Action( () =>
            {
                phaseCounter.counter++;
            }));
            while (phaseCounter.counter == 0)
            {
                yield return null;
            }

            transform.position = otherTilePos;
            counter.counter--;

            foreach (SpriteRenderer sp in myChilds)
            {
                sp.sortingOrder -= 8;
            }

            anim.Play("idle");
            // Only the last animated bat stops the shared flight sound.
            if(isLast && audio != null)
            {
                audio.Stop();
            }
        }

        private void LateUpdate()
        {
            if(trackHack != null)
            {
                transform.position = trackHack.position;
            }
        }
    }
}
