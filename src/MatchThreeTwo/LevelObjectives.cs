/*
 * Tracks the level's goals. Init turns each ObjectiveData into an ObjectiveCalculater and
 * registers OnPlayobjectDestroyed with GameHandler. From then on, each destroyed piece counts
 * toward the first unfinished objective it matches, and the top panel is redrawn. Separately,
 * OnPlayobjectCreated tallies created pieces per main type in made, and GetObjectiveObjectToCreate
 * compares that tally with each objective's count to decide whether a falling objective piece is
 * still owed. Before Init, AnalizedObjectives is empty, so IsObjective and DidWin both return
 * false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThreeTwo
{
    /// <summary>
    /// The level's objectives: counts the pieces of each objective type destroyed and shows what
    /// is left in the top panel's four slots (TopPanel hands the slots over).
    /// </summary>
    public class LevelObjectives : MonoBehaviour
    {
        public static LevelObjectives instance;
        public List<Image> ObjectivesImagesUI = new List<Image>();
        public List<GameObject> ObjectivesImagesVUI = new List<GameObject>();
        public List<TextMesh> ObjectivesTextsUI = new List<TextMesh>();
        public GameObject Finger;
        public List<ObjectiveCalculater> AnalizedObjectives = new List<ObjectiveCalculater>();
        public event Action<PlayObjectBaseLogic> OnPlayobjectCreatedEvent;
        /// <summary>
        /// Counts created pieces by main type only, ignoring colour; Init does not clear it.
        /// </summary>
        Dictionary<PlayObjectBaseLogic.PlayObjectType, int> made = new Dictionary<PlayObjectBaseLogic.PlayObjectType, int>();

        void Awake()
        {
            instance = this;
        }

        /// <summary>Type codes as in the level's board: above 10000 a normal cube of colour type - 10000; 0 is an empty slot.</summary>
        public void Init(List<ObjectiveData> objectives)
        {
            AnalizedObjectives.Clear();
            foreach (ObjectiveData data in objectives)
            {
                // Skipped entries take no UI slot, so later objectives shift down to the next slot
                // index.
                if (data.type == 0)
                    continue;
                ObjectiveCalculater objective = new ObjectiveCalculater();
                objective.MainType = GameHandler.ConvertMainType(data.type);
                // For example, 10003 gives colour value 3; codes of 10000 or less give NON, which
                // Matches treats as any colour.
                objective.SubType = data.type > 10000 ? (PlayObjectBaseLogic.PlayObjectColor)(data.type - 10000) : PlayObjectBaseLogic.PlayObjectColor.NON;
                objective.count = data.count;
                AnalizedObjectives.Add(objective);
            }
            // Priority 0 runs last, after the listeners that may take the piece for themselves.
            GameHandler.instance.OnPlayobjectDestroyedEvents.Add(new PlayobjectDestroyedEvent(0, OnPlayobjectDestroyed));
            UpdateUI();
        }

        public void OnPlayobjectCreated(PlayObjectBaseLogic playObject)
        {
            made[playObject.MainType] = (made.ContainsKey(playObject.MainType) ? made[playObject.MainType] : 0) + 1;
            if (OnPlayobjectCreatedEvent != null)
                OnPlayobjectCreatedEvent(playObject);
        }

        void OnPlayobjectDestroyed(PlayObjectBaseLogic playObject)
        {
            // When two objectives match the same piece, the earlier one in the list fills first
            // and the next takes over once it is complete.
            ObjectiveCalculater objective = AnalizedObjectives.Find(o => !o.IsCompleted() && o.Matches(playObject));
            if (objective == null)
                return;
            objective.collected++;
            UpdateUI();
        }

        public bool IsObjective(PlayObjectBaseLogic playObject)
        {
            return AnalizedObjectives.Exists(o => !o.IsCompleted() && o.Matches(playObject));
        }

        public bool DidWin()
        {
            // TrueForAll is true on an empty list, so without the Count check a level with no
            // objectives would count as won.
            return AnalizedObjectives.Count > 0 && AnalizedObjectives.TrueForAll(o => o.IsCompleted());
        }

        /// <summary>
        /// A falling objective piece (a toy, say) still short on the board drops in before a plain
        /// cube; null when none is owed.
        /// </summary>
        public MainAndSub GetObjectiveObjectToCreate()
        {
            foreach (ObjectiveCalculater objective in AnalizedObjectives)
            {
                int madeCount = made.ContainsKey(objective.MainType) ? made[objective.MainType] : 0;
                // Example: an objective of 5 with 3 made so far is still owed; at 5 made it is
                // skipped.
                if (objective.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || madeCount >= objective.count)
                    continue;
                // The sample is built only to ask whether this type falls and is a main piece.
                PlayObjectBaseLogic sample = Board.CreatePlayObject<PlayObjectBaseLogic>(objective.MainType, 0);
                if (sample != null && sample.GetIsFallDown() && sample.GetIsMain())
                    return new MainAndSub() { Main = objective.MainType, Sub = objective.SubType };
            }
            return null;
        }

        void UpdateUI()
        {
            for (int i = 0; i < ObjectivesTextsUI.Count; i++)
            {
                // Slots beyond the number of objectives are hidden; the image lists may be shorter
                // than the text list, hence the Count checks.
                bool used = i < AnalizedObjectives.Count;
                if (ObjectivesImagesUI.Count > i && ObjectivesImagesUI[i] != null)
                    ObjectivesImagesUI[i].gameObject.SetActive(used);
                if (!used)
                    continue;
                ObjectivesTextsUI[i].text = AnalizedObjectives[i].GetLeft().ToString();
                // Once an objective is complete its number is hidden and its ObjectivesImagesVUI
                // object is shown in its place.
                ObjectivesTextsUI[i].gameObject.SetActive(!AnalizedObjectives[i].IsCompleted());
                if (ObjectivesImagesVUI.Count > i && ObjectivesImagesVUI[i] != null)
                    ObjectivesImagesVUI[i].SetActive(AnalizedObjectives[i].IsCompleted());
            }
        }
    }

    public class ObjectiveCalculater
    {
        public PlayObjectBaseLogic.PlayObjectType MainType;
        /// <summary>NON takes every colour of MainType.</summary>
        public PlayObjectBaseLogic.PlayObjectColor SubType;
        public int count;
        public int collected;

        /// <summary>
        /// A count of 0 is complete from the start.
        /// </summary>
        public bool IsCompleted() { return collected >= count; }
        /// <summary>
        /// Clamped so that collecting past the count shows 0 instead of a negative number.
        /// </summary>
        public int GetLeft() { return Mathf.Max(0, count - collected); }

        public bool Matches(PlayObjectBaseLogic playObject)
        {
            return playObject.MainType == MainType && (SubType == PlayObjectBaseLogic.PlayObjectColor.NON || playObject.SubType == SubType);
        }
    }
}
