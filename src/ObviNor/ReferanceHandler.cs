using UnityEngine;

namespace ObviNor
{
    /// <summary>
    /// The match-3 board's own references: its tile colours and the UI prefabs of its pieces,
    /// found by name (PlayObjectBaseLogic.CreatePlayObjectUI).
    /// </summary>
    public class ReferanceHandler : MonoBehaviour
    {
        public static ReferanceHandler instance;
        public Color[] TileColors;
        public Color BoarderColor;
        public GameObject[] PlayObjects;

        void Awake()
        {
            instance = this;
        }

        /// <summary>The prefab with that name, else the one named "PlayObjectUI".</summary>
        public GameObject GetPlayObjectPrefab(string name)
        {
            GameObject fallback = null;
            foreach (GameObject prefab in PlayObjects)
            {
                if (prefab.name == name)
                    return prefab;
                if (prefab.name == "PlayObjectUI")
                    fallback = prefab;
            }
            return fallback;
        }
    }
}
