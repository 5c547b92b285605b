/*
 * Scene-wide holder of prefabs, sprites and colours assigned on the component, plus a simple
 * object pool keyed by prefab. Awake publishes the instance, so the static Get works only after it
 * has run. Get returns an inactive pooled copy or instantiates a new one. Callers must activate
 * what they get, because an inactive copy can be handed out again; deactivating it later releases
 * it back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReferanceHandler : MonoBehaviour
{
	public static ReferanceHandler instance;	
	/// <summary>
	/// Maps each prefab to every copy made from it, active or not.
	/// </summary>
	private Dictionary<GameObject, List<GameObject>> Pool = new Dictionary<GameObject, List<GameObject>>();
		
	public GameObject debugSprite;	
	public GameObject BallPrefab;	
	public GameObject FireballTrail;
	public GameObject BombTrail;
	public GameObject BallTrail;
	public GameObject BubbleExplode;
	public GameObject BombExplode;
	public GameObject FireballExplode;
	public Sprite EditorEmpty;	
	public GameObject ScoreText;	
	public Color[] TextColor;		
	public Sprite[] Star;	
	
	public Sprite BoostA;
	public Sprite BoostB;
	public Sprite BoostC;
	public Sprite Coin;	

	public Sprite BoostPA;
	public Sprite BoostPB;
	public Sprite BoostPC;
	
	public Sprite EventLevelButtonActive;
	
	public Sprite[] BottonBarBoostSprits;
	public Sprite[] InGameBoostSprits;

	public GameObject CurveSprite;	
	public GameObject CreationEffect;	
	public Sprite[] Balls;
	public Sprite BallBlock;
	public Sprite BallIce;
	public Sprite BallCream;
	public Sprite BallQuestion;
	public Sprite BallSpike;
	public Sprite BallFireball;
	public Sprite BallBomb;

	// The block game's tile colours and effects.
	public Color[] TileColors;
	public Color BoarderColor;
	public GameObject Lightning;
	public GameObject LightningItemHitIdleParticle;
	public GameObject LightningItemHitParticle;
	public GameObject ItemExplodePartical;
	public GameObject TwoBombsEffect;
	public GameObject HorizontalRocketEffect;
	public GameObject VerticalRocketEffect;
	public GameObject BoostsNearEffect;
	public GameObject EndGameBoostCreationEffect;
	public GameObject EndGameBoostTrailEffect;

	// The match-3's wall: its blast and the items that fly into its counter, by colour.
	public GameObject BombExplodeParticle;
	public Sprite[] Items;
	
	void Awake()
	{
		instance = this;
	}

	public static GameObject Get(GameObject prefab)
	{		
		return instance.internalGet(prefab);
	}
	
	private GameObject internalGet(GameObject prefab)
	{
		if(!Pool.ContainsKey(prefab))
		{
			Pool.Add(prefab, new List<GameObject>());
		}
				
		// Walks backwards so that removing a destroyed entry does not skip the next one; destroyed
		// copies compare equal to null in Unity and are dropped here.
		for(int i = Pool[prefab].Count -1 ; i >= 0 ; i--)
		{			
			if(Pool[prefab][i] != null)
			{							
				if(!Pool[prefab][i].activeSelf)
				{
					return Pool[prefab][i];
				}
			}
			else
			{				
				Pool[prefab].Remove(Pool[prefab][i]);							
			}									
		}
				
		// No inactive copy was found, so a new one is made and recorded; the pool grows to the
		// largest number of copies in use at once.
		GameObject go = GameObject.Instantiate(prefab);		
		Pool[prefab].Add(go);
		return go;
	}
}
