/*
 * Wires the level's top HUD on activation. It finds the star markers, move counter, score bar and
 * four objective slots by child name, then hands those references to LevelObjectives and
 * GameHandler. SetUpBar must run before SetRefrances, which publishes the lists SetUpBar fills.
 * SetScoreBarFill maps raw progress linearly into the range between fillBarStart and FillBarEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObviNorTwo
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
        /// Fill amounts the bar shows at raw progress 0 and 1.
        /// </summary>
        public float fillBarStart;
        public float FillBarEnd = 1;

        void Start()
        {
        }

        public void Activate()
        {
            gameObject.SetActive(true);

            SetUpBar();
            SetRefrances();
        }

        private void SetUpBar()
        {
            // Rebuilds the slots at fixed sizes, 3 stars and 4 objectives. A name that is not
            // found leaves its slot null.
            StarsUI = new Transform[3];
            ObjectivesImagesUI = new List<Image>() { null, null, null, null };
            ObjectivesTextsUI = new List<TextMesh>() { null, null, null, null };
            ObjectivesImagesVUI = new List<GameObject>() { null, null, null, null };

            // Passing true includes inactive children, so hidden slots are still found. If several
            // objects share a name, the last one visited wins.
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
            {
                if (t.name.Equals("Star1"))
                    StarsUI[0] = t;

                if (t.name.Equals("Star2"))
                    StarsUI[1] = t;

                if (t.name.Equals("Star3"))
                    StarsUI[2] = t;

                if (t.name.Equals("Text - Moves"))
                    MovesText = t.GetComponent<Text>();

                if (t.name.Equals("BarFront"))
                    ScoreBar = t.GetComponent<Image>();

                if (t.name.Equals("Objective1"))
                {
                    ObjectivesImagesUI[0] = t.GetComponent<Image>();
                    ObjectivesTextsUI[0] = t.GetComponentInChildren<TextMesh>();
                }

                if (t.name.Equals("Objective2"))
                {
                    ObjectivesImagesUI[1] = t.GetComponent<Image>();
                    ObjectivesTextsUI[1] = t.GetComponentInChildren<TextMesh>();
                }

                if (t.name.Equals("Objective3"))
                {
                    ObjectivesImagesUI[2] = t.GetComponent<Image>();
                    ObjectivesTextsUI[2] = t.GetComponentInChildren<TextMesh>();
                }

                if (t.name.Equals("Objective4"))
                {
                    ObjectivesImagesUI[3] = t.GetComponent<Image>();
                    ObjectivesTextsUI[3] = t.GetComponentInChildren<TextMesh>();
                }

                // All four check marks share the name "Image - V", so the parent's name picks the
                // slot.
                if (t.name.Equals("Image - V") && t.parent.name.Equals("Objective1"))
                    ObjectivesImagesVUI[0] = t.gameObject;

                if (t.name.Equals("Image - V") && t.parent.name.Equals("Objective2"))
                    ObjectivesImagesVUI[1] = t.gameObject;

                if (t.name.Equals("Image - V") && t.parent.name.Equals("Objective3"))
                    ObjectivesImagesVUI[2] = t.gameObject;

                if (t.name.Equals("Image - V") && t.parent.name.Equals("Objective4"))
                    ObjectivesImagesVUI[3] = t.gameObject;

                // The child named "C" gets the second tile colour scaled to 55% brightness, with
                // alpha forced back to 1.
                if (t.name.Equals("C"))
                {
                    var ccolor = ReferanceHandler.instance.TileColors[1];
                    ccolor *= 0.55f;
                    ccolor.a = 1;
                    t.GetComponent<Image>().color = ccolor;
                }
            }

            // Every objective text must have been found, since each entry is dereferenced here.
            foreach(var tm in ObjectivesTextsUI)
            {
                tm.GetComponent<Renderer>().sortingOrder = 11;
            }
        }

        private void SetRefrances()
        {
            // Without LevelObjectives nothing is published, including the GameHandler references.
            if(LevelObjectives.instance == null)
                return;

            LevelObjectives.instance.ObjectivesImagesUI = ObjectivesImagesUI;
            LevelObjectives.instance.ObjectivesImagesVUI = ObjectivesImagesVUI;
            LevelObjectives.instance.ObjectivesTextsUI = ObjectivesTextsUI;

            GameHandler.instance.StarsUI = StarsUI;
            GameHandler.instance.MovesText = MovesText;
            GameHandler.instance.TopBar = this;

            // Searches inactive children too. The finger is shown only while the stored
            // "objfinger" value is not 1, and it becomes 1 on the first showing.
            LevelObjectives.instance.Finger = GetComponentInChildren<FingerScript>(true).gameObject;

            if (PlayerPrefs.GetInt("objfinger") != 1)
            {
                PlayerPrefs.SetInt("objfinger", 1);
                LevelObjectives.instance.Finger.SetActive(true);
            }
        }

        /// <summary>
        /// No clamping is applied. Example: start 0.1, end 0.9 and raw 0.5 give 0.1 + 0.8 × 0.5 =
        /// 0.5.
        /// </summary>
        public void SetScoreBarFill(float rawFill)
        {
            ScoreBar.fillAmount = fillBarStart + (((FillBarEnd - fillBarStart) * rawFill));
        }
    }
}
