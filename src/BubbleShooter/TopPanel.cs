using UnityEngine;
using UnityEngine.UI;

namespace BubbleShooter
{
    /// <summary>
    /// The bubble game's top bar (CanvasWorld/TopPanel_1): hidden until the level is built; its
    /// stars and moves text are wired to GameHandler in the scene.
    /// </summary>
    public class TopPanel : MonoBehaviour
    {
        public Image ScoreBar;

        public void Activate()
        {
            gameObject.SetActive(true);
        }

        public void SetScoreBarFill(float rawFill)
        {
            ScoreBar.fillAmount = rawFill;
        }
    }
}
