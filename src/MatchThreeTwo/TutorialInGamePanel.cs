/*
 * Shows an in-game tutorial the first time a level creates a play object of a type that has a
 * matching child panel, and records it as seen after a won game. Startt runs once from either
 * ManageStart or Start, maps child objects to object types by name and subscribes to game-over and
 * object-created events. Each created object is checked against a PlayerPrefs flag, cached per
 * type, and ShowTutorial opens at most one panel per game. AnimationListener just forwards two
 * calls as events.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace MatchThreeTwo{
public class TutorialInGamePanel : MenuPanel,IManageStart {

	#region Declerations
	//instance
	public static new TutorialInGamePanel instance;
	private bool started;

	public bool showed;
	/// <summary>
	/// Default enum value until ShowTutorial opens a panel.
	/// </summary>
	PlayObjectBaseLogic.PlayObjectType OpenedTutorialType;//only one tutorial can open on one game so keeping last opened is enough
	Dictionary<PlayObjectBaseLogic.PlayObjectType,GameObject> TutorialParentGameObjects = new Dictionary<PlayObjectBaseLogic.PlayObjectType, GameObject>();
	Dictionary<PlayObjectBaseLogic.PlayObjectType, bool> cachedTutorialSeen = new Dictionary<PlayObjectBaseLogic.PlayObjectType, bool>();
	#endregion

	#region SpritesForFix
	public Sprite[] a;
	public Sprite[] b;
	public Sprite[] toAlpha;
	public Sprite alpha;
	#endregion
	public string ToString() {
		return this.gameObject.name;
	}
	public int Priority(){
		return 1;
	}
	public void ManageStart() {
		this.Startt();
	}
	void Start () {
		this.Startt();
	}
	public void Startt() {
		// The guard lets both ManageStart and Start call this, while the event subscriptions are
		// still added only once.
		if(started)return;
		started = true;
		this.SetInstance();
	}
	public void SetInstance(){
		instance = this;
        
		// A child may be matched to several enum values, but the same value matched by two
		// children makes Dictionary.Add throw.
		for(int i=0;i<this.transform.childCount;i++){
			Transform child = this.transform.GetChild(i);

			string[] childTypeNames = new string[]{child.name};
			if(child.name.Contains(",")){
				string baseName = child.name.Split(new char[]{','})[0];
				// The last character of the first comma part is dropped and A to F are appended,
				// so a child named "FooA,FooB" maps to FooA through FooF.
				baseName = baseName.Remove(baseName.Length-1,1);
				childTypeNames = new string[]{baseName + "A",baseName + "B",baseName + "C",baseName + "D",baseName + "E",baseName + "F"};
			}

			for(int j=0;j<Enum.GetValues(typeof(PlayObjectBaseLogic.PlayObjectType)).Length;j++){
				PlayObjectBaseLogic.PlayObjectType item = (PlayObjectBaseLogic.PlayObjectType)Enum.GetValues(typeof(PlayObjectBaseLogic.PlayObjectType)).GetValue(j);
				for(int k=0;k<childTypeNames.Length;k++){
					if(item.ToString().Equals(childTypeNames[k])){
						this.TutorialParentGameObjects.Add(item,child.gameObject);
						break;
					}
				}
			}
        }
		// GameHandler.instance and LevelObjectives.instance must already exist here.
		GameHandler.instance.OnGameOver += this.GameOver;
		LevelObjectives.instance.OnPlayobjectCreatedEvent += this.OnPlayobjectCreated;
	}
	#region BaseClassMethods
	public override void Show(){
		this.showed = true;
		base.Show();
	}

	public void ShowTutorial(PlayObjectBaseLogic.PlayObjectType type){
		// Show also sets showed, so once the panel is open no later tutorial can replace it.
		if(this.showed)return;
		if(!this.TutorialParentGameObjects.ContainsKey(type) || this.Exclude(type))return;

		this.showed = true;
		this.Show();

		// Every other tutorial panel is hidden before the requested one is turned on.
		foreach(var item in this.TutorialParentGameObjects.Keys){
			this.TutorialParentGameObjects[item].SetActive(false);
		}
		this.TutorialParentGameObjects[type].SetActive(true);
		this.OpenedTutorialType = type;
	}

	bool Exclude(PlayObjectBaseLogic.PlayObjectType mainType){
		int num = (int)mainType;
		// Enum values in these numeric ranges never get a tutorial, even when a child panel
		// matches them.
		if(num >= 1002 && num <= 1006){
			return true;
		}
		if(num >= 1009 && num <= 1013){
			return true;
		}
		if(num >= 1016 && num <= 1020){
			return true;
		}
		if(num >= 1022 && num <= 1026){
			return true;
		}
		if(num >= 1036 && num <= 1038){
			return true;
		}
		if(num >= 1045 && num <= 1048){
			return true;
		}
		if(num >= 1068 && num <= 1071){
			return true;
		}
		if(num >= 1075 && num <= 1078){
			return true;
		}
		if(num >= 1083 && num <= 1086){
			return true;
		}
		if(num >= 1092 && num <= 1095){
			return true;
		}
		return false;
	}
	#endregion

	public void OnPlayobjectCreated(PlayObjectBaseLogic playObject){
		if(this.TutorialSeenedForType(playObject.MainType))return;
		this.ShowTutorial(playObject.MainType);
	}
	public void GameOver(bool win, bool afterBoosts){

		// Bot games never mark a tutorial as seen.
		if(GameHandler.instance.BotActive)return;

		if(win){
			PlayerPrefs.SetInt("tutsen"+this.OpenedTutorialType.ToString(),1);
		}
	}
	private bool TutorialSeenedForType(PlayObjectBaseLogic.PlayObjectType type){
		// With the bot active, every type counts as seen, so no tutorial opens.
		if(GameHandler.instance.BotActive)return true;
		// PlayerPrefs is read once per type, and a later write from GameOver does not change the
		// cached value.
		if(!this.cachedTutorialSeen.ContainsKey(type)){
			this.cachedTutorialSeen.Add(
				type
				,PlayerPrefs.GetInt("tutsen" + type.ToString()) == 1
			);
		}
		return this.cachedTutorialSeen[type];
	}
}


public class AnimationListener : MonoBehaviour {

	public event Action OnDestroyAnimFinish;
	public event Action OnChangeAnimFinish;

	public void OnDestroyAnimFinishCall(){
		// The null check skips the call when nothing is subscribed.
		if(this.OnDestroyAnimFinish != null)
			this.OnDestroyAnimFinish();
	}
	public void OnChangeAnimFinishCall(){
		if(this.OnChangeAnimFinish != null)
			this.OnChangeAnimFinish();
	}
}
}
