/*
 * Palette button for the level builder: at Start it copies its own Image sprite and wires its
 * child Button so each click stamps its id and sprite onto every selected cell, on the front, back
 * or main layer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObviNor.Builder
{
    public class LevelBuilderItemButton : MonoBehaviour
    {
        public Sprite sprite;
        public int id;
        /// <summary>
        /// Checked before isBack, so if both are set the front layer wins.
        /// </summary>
        public bool front;
        public bool isBack;

        public bool isObjective;
        public Sprite objectiveSprite;
        [Header("objective rules")]
        public int objectivePointer;
        public int objectivePointerB;
        public bool canBeBiggerThanCount;
        public int forceMinColors;

        public bool isFourTile;
        public bool CantBeZero;


        // Start is called before the first frame update
        void Start()
        {
            // Replaces any sprite assigned in the inspector with the Image's sprite.
            sprite = GetComponent<Image>().sprite;
            var btn = GetComponentInChildren<Button>();
            // Drops every existing click listener, including inspector-assigned ones, so a click
            // runs only the handler below.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(delegate
            {
                // With no selected cells a click changes nothing.
                foreach (var cell in LevelBuilderInput.instance.SelectedCells)
                {
                    if (front)
                    {
                        cell.SetSubType(id);
                        cell.front.sprite = sprite;
                    }
                    else if (isBack)
                    {
                        cell.SetBackType(id);
                        cell.back.sprite = sprite;
                    }
                    else
                    {
                        // Used when neither front nor isBack is set.
                        cell.SetMainType(id);
                        cell.main.sprite = sprite;
                    }
                }
            });
        }
    }
}
