using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// One cell of the bubble builder's board: its place in the level (X 0-9, Y 1-50, as in the
    /// level file), the ids of its three layers (level json "M", "S", "B") and their renderers.
    /// </summary>
    public class LevelBuilderGridCell : MonoBehaviour
    {
        public int IndexX;
        public int IndexY;

        public int MainType;
        public int FrontType;
        public int BackType;

        // Visit mark of LevelBuilderHandler's group checks.
        public int validationInt;

        public List<LevelBuilderGridCell> Neighbors = new List<LevelBuilderGridCell>();

        public SpriteRenderer main;
        public SpriteRenderer front;
        public SpriteRenderer back;
        // Shown while the cell is selected.
        public GameObject selection;

        public void SetMainType(int type)
        {
            MainType = type;
            SetGraphics();
        }

        public void SetFrontType(int type)
        {
            FrontType = type;
            SetGraphics();
        }

        public void SetBackType(int type)
        {
            BackType = type;
            SetGraphics();
        }

        // Each layer shows the sprite of the palette item with its id; 0 shows nothing.
        public void SetGraphics()
        {
            main.sprite = GetSprite(MainType);
            front.sprite = GetSprite(FrontType);
            back.sprite = GetSprite(BackType);
        }

        static Sprite GetSprite(int id)
        {
            LevelBuilderItemButton item = Array.Find(LevelBuilderHandler.instance.ButtonsArray, b => b.id == id);
            return item == null ? null : item.sprite;
        }
    }
}
