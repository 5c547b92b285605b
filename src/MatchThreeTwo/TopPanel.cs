/*
 * Finds the top panel's star, moves, score bar and objective widgets by child name when Activate
 * is called, then hands those references to the LevelObjectives and GameHandler singletons.
 * Activate shows the panel, fills the fields from the hierarchy and only then publishes them, so
 * SetUpBar must run before SetRefrances. It also shows a hint finger the first time on a device,
 * tracked in PlayerPrefs, and maps score progress onto a sub-range of the bar's fill.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace MatchThreeTwo
{
    public class TopPanel : MonoBehaviour 
    {
        public Transform[] StarsUI;
        public Text MovesText;
        public Image ScoreBar;
        public List<Image> ObjectivesImagesUI;
        public List<TextMesh> ObjectivesTextsUI;
        public List<GameObject> ObjectivesImagesVUI;
        /// <summary>
        /// Fill amount that SetScoreBarFill gives for a progress of 0; FillBarEnd is the fill for a
        /// progress of 1.
        /// </summary>
        public float fillBarStart;
        public float FillBarEnd = 1f;

        void Start()
        {
        }

        // Use this for initialization
        public void Activate()
        {
            gameObject.SetActive(true);
            SetUpBar();
            SetRefrances();
        }

        void SetUpBar()
        {
            // Fresh fixed-size slots are made so each named child can be stored at its own index
            // whatever order the search finds it in.
            StarsUI = new Transform[3];
            ObjectivesImagesUI = new List<Image>() { null, null, null, null };
            ObjectivesTextsUI = new List<TextMesh>() { null, null, null, null };
            ObjectivesImagesVUI = new List<GameObject>() { null, null, null, null };

            // Passing true includes inactive children, so widgets that start hidden are still
            // found.
            foreach (Transform trans in GetComponentsInChildren<Transform>(true))
            {
                if (trans.name.Equals("Star1")) StarsUI[0] = trans;
                if (trans.name.Equals("Star2")) StarsUI[1] = trans;
                if (trans.name.Equals("Star3")) StarsUI[2] = trans;

                if (trans.name.Equals("Text - Moves")) MovesText = trans.GetComponent<Text>();

                if (trans.name.Equals("BarFront")) ScoreBar = trans.GetComponent<Image>();

                if (trans.name.Equals("Objective1")) 
                { 
                    ObjectivesImagesUI[0] = trans.GetComponent<Image>();
                    ObjectivesTextsUI[0] = trans.GetComponentInChildren<TextMesh>();
                }
                if (trans.name.Equals("Objective2")) 
                { 
                    ObjectivesImagesUI[1] = trans.GetComponent<Image>();
                    ObjectivesTextsUI[1] = trans.GetComponentInChildren<TextMesh>();
                }
                if (trans.name.Equals("Objective3"))
                { 
                    ObjectivesImagesUI[2] = trans.GetComponent<Image>();
                    ObjectivesTextsUI[2] = trans.GetComponentInChildren<TextMesh>();
                }
                if (trans.name.Equals("Objective4"))
                { 
                    ObjectivesImagesUI[3] = trans.GetComponent<Image>();
                    ObjectivesTextsUI[3] = trans.GetComponentInChildren<TextMesh>();
                }

                // All check images share one name, so the parent's name picks the slot.
                if (trans.name.Equals("Image - V") && trans.parent.name.Equals("Objective1")) ObjectivesImagesVUI[0] = trans.gameObject;
                if (trans.name.Equals("Image - V") && trans.parent.name.Equals("Objective2")) ObjectivesImagesVUI[1] = trans.gameObject;
                if (trans.name.Equals("Image - V") && trans.parent.name.Equals("Objective3")) ObjectivesImagesVUI[2] = trans.gameObject;
                if (trans.name.Equals("Image - V") && trans.parent.name.Equals("Objective4")) ObjectivesImagesVUI[3] = trans.gameObject;

                if(trans.name.Equals("C"))
                {
                    Color colour = ReferanceHandler.instance.TileColors[1];
                    // Multiplying scales alpha too, so alpha is set back to fully opaque next.
                    colour = colour * 0.55f;
                    colour.a = 1.0f;
                    trans.GetComponent<Image>().color = colour;
                }
            }
            
            // Every one of the four slots is dereferenced here, so the hierarchy needs all four
            // Objective children, each with a TextMesh below it.
            foreach(TextMesh txtMesh in ObjectivesTextsUI)
            {
                txtMesh.GetComponent<Renderer>().sortingOrder = 11;
            }
        }

        void SetRefrances()
        {
            // Without the objectives singleton nothing is published, and the finger hint is not
            // shown.
            if (LevelObjectives.instance == null) { return; }

            LevelObjectives.instance.ObjectivesImagesUI = this.ObjectivesImagesUI;
            LevelObjectives.instance.ObjectivesImagesVUI = this.ObjectivesImagesVUI;
            LevelObjectives.instance.ObjectivesTextsUI = this.ObjectivesTextsUI;

            GameHandler.instance.StarsUI = this.StarsUI;
            GameHandler.instance.MovesText = this.MovesText;
            GameHandler.instance.TopBar = this;

            LevelObjectives.instance.Finger = GetComponentInChildren<FingerScript>(true).gameObject;

            // An unset key reads as 0, so the finger is shown once and the key is then set to 1 to
            // stop it showing again.
            if (PlayerPrefs.GetInt("objfinger") != 1)
            {
                PlayerPrefs.SetInt("objfinger", 1);
                LevelObjectives.instance.Finger.SetActive(true);
            }
        }

        /// <summary>
        /// Maps rawFill onto the span between the two ends; with fillBarStart 0.1 and FillBarEnd 1,
        /// a rawFill of 0.5 gives 0.1 + 0.9 × 0.5 = 0.55. ScoreBar comes from the BarFront child
        /// found in SetUpBar.
        /// </summary>
        public void SetScoreBarFill(float rawFill)
        {
            ScoreBar.fillAmount = fillBarStart + (FillBarEnd - fillBarStart) * rawFill;
        }
    }
}
