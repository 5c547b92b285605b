using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// Counts the pieces of each objective type made and cleared. The pieces are made before
    /// Init, so an objective with count 0 asks for every piece of its type on the board. Type 0
    /// is an empty slot.
    /// </summary>
    public class LevelObjectives : MonoBehaviour
    {
        public static LevelObjectives instance;
        public List<TextMesh> ObjectivesTextsUI;

        List<ObjectiveData> objectives = new List<ObjectiveData>();
        Dictionary<int, int> made = new Dictionary<int, int>();
        Dictionary<int, int> cleared = new Dictionary<int, int>();

        void Awake()
        {
            instance = this;
        }

        public void Init(List<ObjectiveData> levelObjectives)
        {
            objectives.Clear();
            foreach (ObjectiveData o in levelObjectives)
                if (o.type != 0)
                    objectives.Add(new ObjectiveData() { type = o.type, count = o.count == 0 ? Count(made, o.type) : o.count });
            RefreshUI();
        }

        public void OnPlayobjectCreated(BallBaseLogic ball)
        {
            made[(int)ball.MainType] = Count(made, (int)ball.MainType) + 1;
        }

        public void OnPlayobjectDestroyed(BallBaseLogic ball, bool unused)
        {
            cleared[(int)ball.MainType] = Count(cleared, (int)ball.MainType) + 1;
            RefreshUI();
        }

        public bool DidWin()
        {
            return objectives.TrueForAll(o => GetLeft(o) == 0);
        }

        int GetLeft(ObjectiveData objective)
        {
            return Mathf.Max(0, objective.count - Count(cleared, objective.type));
        }

        static int Count(Dictionary<int, int> counts, int type)
        {
            return counts.TryGetValue(type, out int n) ? n : 0;
        }

        void RefreshUI()
        {
            for (int i = 0; i < ObjectivesTextsUI.Count; i++)
                ObjectivesTextsUI[i].text = i < objectives.Count ? GetLeft(objectives[i]).ToString() : "";
        }
    }
}
