/*
 * Game HUD singleton. Create places the ball switch button on the waiting ball, scales it to the
 * ball size and starts an endless spin of SpinnigSwitch. OnClickMenu opens the pause panel only
 * when the game state allows it, and OnBuyBoost forwards the chosen boost to BuyBoostPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace BubbleShooter
{


    public class GameGui : MonoBehaviour
    {

        public static GameGui instance;

        public Text ScoreText;
        public TextMesh MovesText;
        public RectTransform SwitchBallButton;
        public RectTransform BoostLeft;
        public RectTransform BoostRight;
        public RectTransform BoostDown;
        public RectTransform SpinnigSwitch;
        public Transform BoostLeftPos;
        public Transform BoostRightPos;
        void Awake()
        {
            instance = this;
        }
        public void Create()
        {
            SetSwitchButtonPosition();
            SetBoostsPosition();
        }

        public void OnClickMenu()
        {

            // The pause panel opens only when no panel is open and either the game is over or the
            // balls are ready.
            if ( (!GameHandler.instance.IsGameOver && !GridMovement.instance.BallsReady) || PanelController.instance.CurrentlyIn != null)
                return;
            PanelController.instance.PauseGame.Show();
            Audio.instance.playSound("Click", 0.05f);
        }

        private int animateBarStar;

        public Image StarBar;

        public Transform[] StarsBarParents;
       

        public void OnBuyBoost(BoostGui boost)
        {
            BuyBoostPanel.instance.SetUp(boost);
        }

        void SetBoostsPosition()
        {
        }
        void SetSwitchButtonPosition()
        {
           // The -1 z offset places the button in front of the waiting ball.
           SwitchBallButton.transform.position = PlayerHandler.instance.WaitingBallPos.position + new Vector3(0, 0, -1);
            Vector3[] corners = new Vector3[4];
            SwitchBallButton.GetWorldCorners(corners);
            float curSize = Mathf.Abs(corners[0].x - corners[2].x);
            // Scales so the width becomes 1.6 × BallRadius. For example, a width of 2 with a
            // radius of 0.5 multiplies the scale by 0.4.
            SwitchBallButton.transform.localScale *= (GameGrid.instance.BallRadius * 1.6f) / curSize;
            StartCoroutine(SpinSwitchButton());
        }
        /// <summary>
        /// Rotates 60 degrees per second around z, independent of frame rate, until Unity stops the
        /// coroutine with its object.
        /// </summary>
        IEnumerator SpinSwitchButton()
        {
            float speed = 60;
            while (true)
            {
                SpinnigSwitch.localEulerAngles += new Vector3(0, 0, 1) * speed * Time.deltaTime;
                yield return null;
            }
        }
    }
}
