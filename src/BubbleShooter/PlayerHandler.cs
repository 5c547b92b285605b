/*
 * Manages the launcher's two balls: the one ready to fire and the next one waiting beside it.
 * Create fills both slots, CreateShootingBall promotes the waiting ball after each shot,
 * SwitchBallC animates the two trading places, and a boost replaces the ready ball with a special
 * type. IsSwitchingBall and IsBoostActive block switching while a swap or a boost is pending.
 * ShootingBallChanged tells ShowBallPath to resample the aim-dot colour from the ready ball's
 * sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
	public class PlayerHandler : MonoBehaviour
	{		
		/// <summary>
		/// Dots currently shown for the aim path; every ShowBallPath call rebuilds them from pooled
		/// objects.
		/// </summary>
		public List<BallPathScript> BallPathObjects = new List<BallPathScript>();
		
		/// <summary>
		/// Set in Awake; ShootBallData reads IsSuperAim through it, so only one handler should be
		/// live.
		/// </summary>
		public static PlayerHandler instance;
		public Transform ShootingBallPos;
		public Transform WaitingBallPos;
		public BallBaseLogic WaitingBall;
		public BallBaseLogic ShootingBall;
		public const float WaitingBallSize = 0.8f;
		public GameObject BallTrail;
		public Transform BallPathParent;
		public GameObject BallPathPrefab;
		/// <summary>
		/// True while SwitchBallC runs, so a second swap cannot start mid-animation.
		/// </summary>
		public bool IsSwitchingBall;
		/// <summary>
		/// Set when a boost replaces the ready ball and cleared only by OnBoostFired; while it is
		/// set, switching is refused, so the boost cannot be moved to the waiting slot.
		/// </summary>
		public bool IsBoostActive;
		public bool IsSuperAim = false;
		/// <summary>
		/// Colour that SetColorPath samples from the ready ball's sprite and ShowBallPath applies
		/// to every path dot.
		/// </summary>
		Color CurrentPathColor;
		/// <summary>
		/// Raised whenever the ready ball is replaced or swapped; ShowBallPath consumes it, so the
		/// colour is sampled once per change rather than on each call.
		/// </summary>
		private bool ShootingBallChanged;
		public GameObject SwitchBallFinger;
		
		void Awake()
		{
			instance = this;
			// The hint finger shows until the first switch; a missing key reads as 0, so new
			// players see it.
			SwitchBallFinger.SetActive(PlayerPrefs.GetInt("SwitchBallFirstTime") == 0);
		}
		
		public void Create()
		{
			// Order matters: CreateShootingBall promotes the existing waiting ball, so one must
			// exist first, and afterwards both slots hold separate balls.
			CreateWaitingBall();
			CreateShootingBall();
		}
		
		public void OnBoostUseClicked(BallBaseLogic.BallObjectType type)
		{
			OnBoostSet();
			StartCoroutine(ChangeBallToBoost(type));
			ShootingBallChanged = true;
		}
		
		private IEnumerator ChangeBallToBoost(BallBaseLogic.BallObjectType type)
		{
			float startTime = Time.time;
			float normalizeTime = 0;
			// The old ball's position is read before ForceDestroy, so the replacement appears in
			// the same spot.
			Vector3 position = ShootingBall.GetUI().transform.position;
			ShootingBall.ForceDestroy(true, true);
			ShootingBall = GameGrid.CommonCreateBall(type, BallBaseLogic.BallObjectColor.NON, null);
			ShootingBall.GetUI().transform.position = position;
			// Collider off, as for the waiting ball, so the ball sitting in the launcher takes no
			// part in 2D collisions.
			ShootingBall.GetUI().GetComponent<CircleCollider2D>().enabled = false;	
			Vector3 scaleSource = ShootingBall.GetUI().transform.localScale;
			
			//animate create ball
			Vector3 scaleTarget = scaleSource * 1.2f;			
			// Pops the new ball: its scale grows to 120% over 0.2 s, then the second loop shrinks
			// it back over another 0.2 s. Capping normalizeTime at 1 makes the last frame land
			// exactly on the target.
			while(normalizeTime < 1)
			{
				normalizeTime = (Time.time - startTime) / 0.2f; //0.2 is animation time
				normalizeTime = normalizeTime > 1 ? 1 : normalizeTime;
				ShootingBall.GetUI().transform.localScale = Vector3.Lerp(scaleSource, scaleTarget, normalizeTime);									
				yield return null;				
			}

			// The second phase also stops once the ball's UI is gone, so a ball removed
			// mid-animation is no longer touched.
			startTime = Time.time;
			normalizeTime = 0;

			//animate delete ball
			while(normalizeTime < 1 && ShootingBall.GetUI() != null)
			{
				normalizeTime = (Time.time - startTime) / 0.2f; //0.2 is animation time
				normalizeTime = normalizeTime > 1 ? 1 : normalizeTime;
				ShootingBall.GetUI().transform.localScale = Vector3.Lerp(scaleTarget, scaleSource, normalizeTime);									
				yield return null;				
			}
			if(ShootingBall.GetUI() != null)
				ShootingBall.GetUI().transform.localScale = scaleSource;			
		}
		
		private void OnBoostSet()
		{
			IsBoostActive = true;
		}
		
		public void OnBoostFired()
		{
			IsBoostActive = false;
		}
		
		public void SwitchBallOnClick()
		{
			// Switching is refused during a swap, after game over, or while a boost ball sits in
			// the launcher.
			if(!IsSwitchingBall && !GameHandler.instance.IsGameOver && !IsBoostActive)
			{
				Audio.instance.playSound("SwapBall", 0.05f);
				StartCoroutine(SwitchBallC());
				// The first successful switch stores the flag and hides the hint for good.
				if(PlayerPrefs.GetInt("SwitchBallFirstTime") == 0)
				{
					PlayerPrefs.SetInt("SwitchBallFirstTime", 1);
					SwitchBallFinger.SetActive(false);
				}
			}									
		}
		
		public IEnumerator SwitchBallC()
		{			
			IsSwitchingBall = true;
			Vector3 waitingScale = WaitingBall.GetUI().transform.localScale;
			Vector3 shootingScale = ShootingBall.GetUI().transform.localScale;			
			// Arc height is 30% of the distance between the slots: slots 2 units apart bow 0.6
			// units at the midpoint.
			float bendingAmount = Vector3.Distance(WaitingBallPos.position, ShootingBallPos.position) * 0.3f;
			float startTime = Time.time;
			float normalizeTime = 0;
			 			
			//animate balls
			while(normalizeTime < 1)
			{				
				normalizeTime = (Time.time - startTime) / 0.2f;
				Vector3 bendingUp = Vector3.up * bendingAmount;
				Vector3 bendingDown = Vector3.down * bendingAmount;
				Vector3 toWaiting = Vector3.Lerp(ShootingBallPos.position, WaitingBallPos.position, normalizeTime);
				Vector3 toShooting = Vector3.Lerp(WaitingBallPos.position, ShootingBallPos.position, normalizeTime);									
				// Sin(πt) is 0 at both ends and 1 at t = 0.5, so each ball leaves and lands on its
				// slot. The outgoing ready ball bows down and the incoming one bows up, so they
				// pass without overlapping.
				toWaiting.x += (bendingDown.x * Mathf.Sin(Mathf.Clamp01(normalizeTime) * Mathf.PI));							
				toWaiting.y += (bendingDown.y * Mathf.Sin(Mathf.Clamp01(normalizeTime) * Mathf.PI));
				toWaiting.z += (bendingDown.z * Mathf.Sin(Mathf.Clamp01(normalizeTime) * Mathf.PI));
				toShooting.x += (bendingUp.x * Mathf.Sin(Mathf.Clamp01(normalizeTime) * Mathf.PI));							
				toShooting.y += (bendingUp.y * Mathf.Sin(Mathf.Clamp01(normalizeTime) * Mathf.PI));
				toShooting.z += (bendingUp.z * Mathf.Sin(Mathf.Clamp01(normalizeTime) * Mathf.PI));
				WaitingBall.GetUI().transform.position = toShooting;
				ShootingBall.GetUI().transform.position = toWaiting;
				// Scales cross over too, so each ball ends with the other's starting scale.
				WaitingBall.GetUI().transform.localScale = Vector3.Lerp(waitingScale, shootingScale, normalizeTime);
				ShootingBall.GetUI().transform.localScale = Vector3.Lerp(shootingScale, waitingScale, normalizeTime);
				yield return null;				
			}

			WaitingBall.GetUI().transform.position = ShootingBallPos.position;
			ShootingBall.GetUI().transform.position = WaitingBallPos.position;
			WaitingBall.GetUI().transform.localScale = shootingScale;
			ShootingBall.GetUI().transform.localScale = waitingScale;						
			// References are swapped only after the animation, so during it WaitingBall and
			// ShootingBall still name their original balls.
			BallBaseLogic referanceHolder = ShootingBall;
			ShootingBall = WaitingBall;
			WaitingBall = referanceHolder;					
			IsSwitchingBall = false;						

			ShootingBallChanged = true;
		}
		
		///<summary>
		/// waiting ball is the ball after shooting ball
		///</summary>
		private void CreateWaitingBall()
		{						
			// Fallback colour drawn from the full range, used only when no usable colour is
			// visible on the board.
			BallBaseLogic.BallObjectColor random = (BallBaseLogic.BallObjectColor)(RandomManager.GetRandom(0, GameHandler.instance.MaxColor) + 1);
			List<BallBaseLogic.BallObjectColor> colorList = GetRandomColorForBall();
			
			if(colorList.Count > 0)
			{				
				random = colorList[UnityEngine.Random.Range(0, colorList.Count)];
				if(colorList.Count >= 2)
				{					
					// With two or more visible colours the pick is rerolled until it differs from
					// the previous waiting ball's colour; with a single colour it may repeat.
					// Example: with visible colours A and B and a last colour of A, B is always
					// chosen.
					while((int)random == lastColor)
					{						
						random = colorList[UnityEngine.Random.Range(0, colorList.Count)];
					}
				}
			}			
			// Remembered for the next call's no-repeat check.
			lastColor = (int)random;
			WaitingBall = GameGrid.CommonCreateBall(BallBaseLogic.BallObjectType.NORMAL_BUBBLE, random, null);
			WaitingBall.GetUI().transform.position = WaitingBallPos.position;			
			WaitingBall.GetUI().GetComponent<CircleCollider2D>().enabled = false;		
		}
		
		///<summary>
		///creates shooting ball after ball was shooted, waiting areagain in created
		///</summary>
		public void CreateShootingBall()
		{
			// Precondition: a waiting ball exists. It becomes the ready ball and moves to the
			// launch slot before a fresh waiting ball is made.
			ShootingBall = WaitingBall;
			ShootingBall.GetUI().transform.position = ShootingBallPos.position;			
			CreateWaitingBall();
			BallsAnimations.instance.AnimateShootinBallCreation();
			ShootingBallChanged = true;
		}
		
		///<summary>
		///creates the path objects for the shooting ball
		/// </summary>
		public void ShowBallPath(ShootBallData data)
		{						
			// The colour is resampled only after the ready ball changed; SetColorPath clears the
			// flag.
			if(ShootingBallChanged)
				SetColorPath();
				
			for(int i = 0; i < BallPathObjects.Count; i++)
			{
				// Hiding the old dots releases them to the ReferanceHandler pool, which hands out
				// only inactive objects.
				BallPathObjects[i].gameObject.SetActive(false);
			}
			BallPathObjects.Clear();
			
			// Null data only clears the path.
			if(data == null)
				return;							
			
			//create objects based on pointslist, each 0.4 (ballpath) units
			for(int i = 0; i < data.PathPoints.Count; i++)
			{
				// The list was just cleared, so this holds for every index: each point takes a dot
				// from the pool and activates it, which also stops the pool from returning that
				// dot again.
				if(BallPathObjects.Count <= i)
				{								
					GameObject ball = ReferanceHandler.Get(BallPathPrefab);
					ball.SetActive(true);	
					ball.transform.SetParent(BallPathParent);				
					BallPathObjects.Add(ball.GetComponent<BallPathScript>());	
				}								
								
				BallPathObjects[i].transform.position = data.PathPoints[i];				
				BallPathObjects[i].sprite.color = CurrentPathColor;
				BallPathObjects[i].SetIndex(i);
			}																										
		}
		
		//RANDOM COLOR
		int lastColor = 0;
		/// <summary>
		/// Collects the distinct colours of balls on visible tiles that allow colour matching, in
		/// first-seen order. It returns an empty list when none qualify, which makes
		/// CreateWaitingBall fall back to a random colour.
		/// </summary>
		public List<BallBaseLogic.BallObjectColor> GetRandomColorForBall()
		{
			List<BallBaseLogic.BallObjectColor> retList = new List<BallBaseLogic.BallObjectColor>();
			List<Tile> tileList = GameGrid.instance.GetVisableTiles();
			for(int i = 0; i < tileList.Count; i++)
			{
				for(int j = 0; j < tileList[i].BallsInTile.Count; j++)
				{
					if(tileList[i].BallsInTile[j].GetCanBeUsedForColorMatch() && !retList.Contains(tileList[i].BallsInTile[j].ColorType))
						retList.Add(tileList[i].BallsInTile[j].ColorType);
				}
			}
			
			return retList;
		}
		
		private void SetColorPath()
		{
			// Cleared before the null check, so a missing ball does not leave the flag set for
			// every later call.
			ShootingBallChanged = false;
			if(ShootingBall == null)
				return;		
			
			// Samples the pixel at the centre of the sprite's rect. That rect is in texture pixel
			// coordinates, so this also works inside an atlas. GetPixel needs the texture to be
			// readable.
			Sprite sprite = ShootingBall.GetUI().GetComponentInChildren<SpriteRenderer>(true).sprite;
			int x = (int)sprite.rect.center.x;
			int y = (int)sprite.rect.center.y;
			CurrentPathColor = sprite.texture.GetPixel(x, y);			
		}
	}
}
