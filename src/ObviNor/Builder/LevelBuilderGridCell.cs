using UnityEngine;

namespace ObviNor.Builder
{
    // One cell of the builder grid: the type ids of its three layers (level json "M", "S", "B")
    // and the renderers that show them.
    public class LevelBuilderGridCell : MonoBehaviour
    {
        public int MainType;
        public int SubType;
        public int BackType;

        public SpriteRenderer main;
        public SpriteRenderer front;
        public SpriteRenderer back;
        // Shown while the cell is selected.
        public GameObject selection;

        public void SetMainType(int type)
        {
            MainType = type;
        }

        // The front layer.
        public void SetSubType(int type)
        {
            SubType = type;
        }

        public void SetBackType(int type)
        {
            BackType = type;
        }
    }
}
