using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// Selects the bubble builder's cells: a tap on a cell selects it, a second tap unselects it.
    /// </summary>
    public class LevelBuilderMouseInput : MonoBehaviour
    {
        public static LevelBuilderMouseInput instance;

        public List<LevelBuilderGridCell> SelectedCells = new List<LevelBuilderGridCell>();

        void Awake()
        {
            instance = this;
        }

        void Update()
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(point, Vector2.zero);
            if (!hit)
            {
                return;
            }
            LevelBuilderGridCell cell = hit.collider.GetComponent<LevelBuilderGridCell>();
            if (cell == null)
            {
                return;
            }
            if (!SelectedCells.Remove(cell))
            {
                SelectedCells.Add(cell);
            }
            cell.selection.SetActive(SelectedCells.Contains(cell));
        }
    }
}
