using System.Collections.Generic;
using UnityEngine;

namespace ObviNor.Builder
{
    // Selects a builder's cells: a tap on a cell selects it, a second tap unselects it. The bubble
    // builder's LevelBuilderMouseInput selects its own cells the same way.
    public abstract class CellSelection<TCell> : MonoBehaviour where TCell : Component
    {
        public List<TCell> SelectedCells = new List<TCell>();

        // The marker shown while the cell is selected.
        protected abstract GameObject Marker(TCell cell);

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
            TCell cell = hit.collider.GetComponent<TCell>();
            if (cell == null)
            {
                return;
            }
            if (!SelectedCells.Remove(cell))
            {
                SelectedCells.Add(cell);
            }
            Marker(cell).SetActive(SelectedCells.Contains(cell));
        }
    }

    public class LevelBuilderInput : CellSelection<LevelBuilderGridCell>
    {
        public static LevelBuilderInput instance;

        void Awake()
        {
            instance = this;
        }

        protected override GameObject Marker(LevelBuilderGridCell cell)
        {
            return cell.selection;
        }
    }
}
