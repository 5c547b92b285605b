/*
 * Tracks how many pieces of each level objective are still to be broken and shows that count on
 * the top panel. Init turns the level's objective list into ObjectiveCalculater entries, sets the
 * image slots' sprites and registers OnPlayobjectDestroyed with GameHandler. From then on, each
 * destroyed piece can advance one matching objective and refresh its slot. DidWin, IsObjective and
 * GetObjectiveObjectToCreate all read the entries that Init fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObviNorTwo
{
    /// <summary>
    /// The level's objectives: how many pieces of each kind are still to be broken, shown on the top
    /// panel (its images, counts and ticks, wired by TopPanel). An objective type is a piece type
    /// id; above 10000 it is a cube of colour type - 10000.
    /// </summary>
    public class LevelObjectives : MonoBehaviour
    {
        public static LevelObjectives instance;
        public List<ObjectiveCalculater> AnalizedObjectives = new List<ObjectiveCalculater>();
        /// <summary>
        /// The three UI lists run in parallel by objective index: slot i shows objective i, and
        /// slots past the objective count are hidden.
        /// </summary>
        public List<Image> ObjectivesImagesUI;
        public List<GameObject> ObjectivesImagesVUI;
        public List<TextMesh> ObjectivesTextsUI;
        public GameObject Finger;

        void Awake()
        {
            instance = this;
        }

        public void Init(List<ObjectiveData> objectives)
        {
            AnalizedObjectives.Clear();
            for (int i = 0; i < objectives.Count; i++)
            {
                ObjectiveCalculater objective = new ObjectiveCalculater();
                // For example, 10002 becomes a cube of colour B, since 10002 - 10000 = 2. A type
                // that is not above 10000 is cast straight to a piece type and keeps colour NON,
                // so it matches pieces of any colour.
                objective.MainType = objectives[i].type > 10000 ? PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE : (PlayObjectBaseLogic.PlayObjectType)objectives[i].type;
                objective.SubType = objectives[i].type > 10000 ? (PlayObjectBaseLogic.PlayObjectColor)(objectives[i].type - 10000) : PlayObjectBaseLogic.PlayObjectColor.NON;
                objective.Count = objectives[i].count;
                AnalizedObjectives.Add(objective);
            }
            // Priority 0 puts this listener at the low end of the destroyed-piece listeners.
            GameHandler.instance.OnPlayobjectDestroyedEvents.Add(new PlayobjectDestroyedEvent { priority = 0, action = OnPlayobjectDestroyed });
            for (int i = 0; i < ObjectivesImagesUI.Count; i++)
            {
                ObjectivesImagesUI[i].gameObject.SetActive(i < AnalizedObjectives.Count);
                if (i < AnalizedObjectives.Count)
                {
                    ObjectivesImagesUI[i].sprite = GraphicHelper.GetSprite(AnalizedObjectives[i].GetSpriteName());
                    ObjectivesImagesVUI[i].SetActive(false);
                    RefreshUI(i);
                }
            }
        }

        void OnPlayobjectDestroyed(PlayObjectBaseLogic playObject)
        {
            for (int i = 0; i < AnalizedObjectives.Count; i++)
            {
                // Only the first unfinished objective that matches is credited, and then the loop
                // returns, so one piece never counts toward two objectives. A piece that matches
                // only finished objectives is ignored.
                if (!AnalizedObjectives[i].IsCompleted() && AnalizedObjectives[i].IsMatch(playObject))
                {
                    AnalizedObjectives[i].Collected++;
                    RefreshUI(i);
                    return;
                }
            }
        }

        void RefreshUI(int index)
        {
            if (index >= ObjectivesTextsUI.Count)
                return;
            // With Count 10 and Collected 4 the text reads 6. Once Collected reaches Count, the
            // number is hidden and the tick is shown.
            ObjectivesTextsUI[index].text = (AnalizedObjectives[index].Count - AnalizedObjectives[index].Collected).ToString();
            ObjectivesTextsUI[index].gameObject.SetActive(!AnalizedObjectives[index].IsCompleted());
            ObjectivesImagesVUI[index].SetActive(AnalizedObjectives[index].IsCompleted());
        }

        public bool DidWin()
        {
            // With no objectives the loop never runs, so the level counts as won.
            for (int i = 0; i < AnalizedObjectives.Count; i++)
                if (!AnalizedObjectives[i].IsCompleted())
                    return false;
            return true;
        }

        public bool IsObjective(PlayObjectBaseLogic playObject)
        {
            for (int i = 0; i < AnalizedObjectives.Count; i++)
                if (!AnalizedObjectives[i].IsCompleted() && AnalizedObjectives[i].IsMatch(playObject))
                    return true;
            return false;
        }

        /// <summary>
        /// An objective piece that falls from the top is made when fewer of them are on the board
        /// than are still wanted; otherwise null (a random cube is made).
        /// </summary>
        public MainAndSub GetObjectiveObjectToCreate()
        {
            for (int i = 0; i < AnalizedObjectives.Count; i++)
            {
                ObjectiveCalculater objective = AnalizedObjectives[i];
                if (objective.IsCompleted() || objective.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                    continue;
                // A spare instance of the type is made only to ask whether that type falls. Cube
                // objectives were skipped just above.
                PlayObjectBaseLogic sample = Board.CreatePlayObject<PlayObjectBaseLogic>(objective.MainType, 0);
                if (sample == null || !sample.GetIsFallDown())
                    continue;
                // For example, 5 wanted and 2 collected leaves 3. With 2 cells of that type on the
                // board, 2 < 3, so one more is spawned. The returned colour is NON for these
                // types.
                if (Board.instance.GetTilesOfMainType(objective.MainType).Count < objective.Count - objective.Collected)
                    return new MainAndSub { Main = objective.MainType, Sub = objective.SubType };
            }
            return null;
        }
    }

    public class ObjectiveCalculater
    {
        public PlayObjectBaseLogic.PlayObjectType MainType;
        // NON matches a piece of any colour.
        public PlayObjectBaseLogic.PlayObjectColor SubType;
        public int Count;
        public int Collected;

        public bool IsCompleted()
        {
            // A Count of 0 or less is completed from the start.
            return Collected >= Count;
        }

        public bool IsMatch(PlayObjectBaseLogic playObject)
        {
            return playObject.MainType == MainType && (SubType == PlayObjectBaseLogic.PlayObjectColor.NON || playObject.SubType == SubType);
        }

        public string GetSpriteName()
        {
            // For example, NORMAL_CUBE with colour B gives NORMAL_CUBE_B, the same naming that a
            // piece uses for its own sprite.
            return SubType == PlayObjectBaseLogic.PlayObjectColor.NON ? MainType.ToString() : MainType + "_" + SubType;
        }
    }
}
