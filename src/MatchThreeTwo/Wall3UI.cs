/*
 * Draws a three-tile wall object with a dynamite sprite and a count label. Init must pick the
 * dynamite sprite before base.Init, then parents and scales the object to the board. When a play
 * object is destroyed, the count is updated and a copy of its sprite flies along a curve toward
 * the label. When a hit leaves no lives, a fall-down break effect, an explosion particle and a
 * sound play before the base hit handling.
 */
using UnityEngine;
using System.Collections;

namespace MatchThreeTwo{
	public class Wall3UI : PlayObjectBaseUI {

		public SpriteRenderer MainSprite;
		public SpriteRenderer DynamiteSprite;
		public TextMesh Text;

		public Sprite[] DynamiteSprites;

		public override void Init(){
			// SubType starts at 1, so sub type 1 uses DynamiteSprites[0].
			var itemSprite = this.DynamiteSprites[(int)this.objectLogic.SubType-1];
			this.DynamiteSprite.sprite = itemSprite;
			// Keeps the count text drawn one order above the dynamite sprite.
			this.Text.GetComponent<Renderer>().sortingOrder = DynamiteSprite.sortingOrder + 1;

			base.Init();
			
			this.transform.SetParent(Board.instance.BoardParent,false);
			// Scales the main sprite to cover three tiles.
			this.transform.localScale = GraphicHelper.GetScaleToTileSize(this.MainSprite.sprite, 3);
			
			// Caches the sprite so the break effect can use it when the wall is destroyed.
			BreakEffect.instance.Cache(this.MainSprite.sprite);
			this.gameObject.SetActive(true);
		}
		public override void Position(Vector3 position){
			var halfTileSize = Board.instance.GetTileSize() * 0.5f;
			// Offsets one full tile in x and half a tile in y, so tile size 1 gives (1, 0.5) plus
			// offsetZ.
			this.transform.localPosition = position + new Vector3(halfTileSize * 2,halfTileSize,this.offsetZ);
			
		}

		public void OnPlayobjectDestroyed(PlayObjectBaseLogic incomingObjectLogic, int countLeft){
			this.StartCoroutine(this.OnPlayobjectDestroyedC(incomingObjectLogic,countLeft));
		}
		
		IEnumerator OnPlayobjectDestroyedC(PlayObjectBaseLogic incomingObjectLogic, int countLeft){
			this.UpdateCount(countLeft);
			
			// The label position is taken first as the curve's end point.
			var curveSpinTo = this.Text.transform.position;
			var effect = GameObject.Instantiate(ReferanceHandler.instance.CurveSprite);
			effect.transform.position = incomingObjectLogic.CurrentTile.GetPosition();
			effect.transform.localScale = Vector3.one;

			//create dummy copy
			var copy = new GameObject();
			// Items is indexed the same way, as SubType minus one.
			var sprite = ReferanceHandler.instance.Items[(int)incomingObjectLogic.SubType-1];
			copy.transform.SetParent(effect.transform);
			copy.transform.localScale = GraphicHelper.GetScaleToTileSize(sprite, 1)
				* this.GetComponentInParent<Canvas>().transform.lossyScale.x;
			copy.transform.localPosition = Vector3.zero;
			copy.SetActive(true);
			copy.AddComponent<SpriteRenderer>().sprite = sprite;
			copy.GetComponent<SpriteRenderer>().sortingOrder = 8;

			//set properties
			var curveLerp = effect.GetComponent<CurveLerp>();
			curveLerp.endScale = 0.5f;
			curveLerp.duration = 0.5f;
			curveLerp.bendMultiplyP = 0.5f;
			curveLerp.bendMultiplyN = 0.5f;
			// The empty callback means nothing runs when the curve finishes.
			curveLerp.Show(curveSpinTo,true,()=>{});

			yield return null;
		}

		public void UpdateCount(int count){
			this.Text.text = count.ToString();
		}

		public override void OnHitEvent(HitTreeData data, CounterByReferance counter)
		{
			// The break and explosion effects only run when this hit leaves zero lives.
			if(this.objectLogic.objectLives == 0){
				BreakEffect.instance.transform.position = this.transform.position;
				BreakEffect.instance.CreateSpinFallDown(
					this.GetComponentInChildren<SpriteRenderer>().sprite
				);
				var explodeEffect = ReferanceHandler.Get(ReferanceHandler.instance.BombExplodeParticle);
				explodeEffect.transform.position = this.transform.position;
				explodeEffect.SetActive(true);
				Audio.instance.playSound("ObviNor-Bomb",0.05f);
			}
			base.OnHitEvent(data,counter);
		}
	}
}
