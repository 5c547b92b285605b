/*
 * Builds the map scene entirely in code. BuildMap puts the services on one Managers object and
 * builds a canvas scaled to world units. It creates the canvas panels switched off and hands each
 * the components it opens or shares. Last, it gives the corner buttons to MapUIPositioner through
 * four anchors and calls SceneKit.Activate. The steps run in dependency order: the game from
 * AddGame exists before StartPanels binds the play button, and each panel exists before the corner
 * button that opens it. ShopPanels is also used by the match scene.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // StartGamePanel with its three start-boost slots and play button, and the boost shop it opens.
        static void StartPanels(Transform canvas, OverRideEvents game)
        {
            // Passing false creates the panel inactive, 600 by 600 canvas units at the centre. The
            // boost slots below are its children and hide with it.
            var start = Rect("StartGamePanel", canvas, 0, 0, 600, 600, false).AddComponent<StartGamePanel>();
            start.LevelText = SceneKit.Text("LevelText", start.transform);
            start.Boosts = new StartGameBoostParent[3];
            // The three slots sit at x -200, 0 and 200. Each slot's Button is bound, when the
            // listener is added, to that slot's own StartGameBoostParent, so each slot answers for
            // itself.
            for (int i = 0; i < 3; i++)
            {
                var slot = SceneKit.Obj("StartBoost" + (i + 1), start.transform, rect: true);
                var b = start.Boosts[i] = slot.AddComponent<StartGameBoostParent>();
                slot.AddComponent<Button>().onClick.AddListener(b.OnClick);
                slot.transform.localPosition = new Vector3(-200 + 200 * i, 0, 0);
                b.Boost = SceneKit.Image("Boost", slot.transform);
                b.CountText = SceneKit.Text("CountText", slot.transform);
                b.GreenV = SceneKit.Image("GreenV", slot.transform).gameObject;
                b.Plus = SceneKit.Image("Plus", slot.transform).gameObject;
            }
            SceneKit.Button("CloseStartButton", start.transform, start.OnClickClosePanel);
            // Play goes through the OverRideEvents that BuildMap got from AddGame, so StartPanels
            // has to run after that call.
            SceneKit.Button("PlayButton", start.transform, game.PlayOnClick);

            var buyBoost = Rect("BuyBoostPanel", canvas, 0, 0, 500, 400, false).AddComponent<ObviNor.BuyBoostPanel>();
            buyBoost.Icon = SceneKit.Image("BoostIcon", buyBoost.transform);
            buyBoost.NameText = SceneKit.Text("BoostName", buyBoost.transform);
            buyBoost.PriceText = SceneKit.Text("BoostPrice", buyBoost.transform);
            SceneKit.Button("BuyBoostButton", buyBoost.transform, buyBoost.OnClickBuy);
            SceneKit.Button("CloseBuyBoostButton", buyBoost.transform, buyBoost.OnClickClosePanel);
        }

        // The lives refill panel and the coin shop (IAPPanel) that it and the boost panels open, with the store they buy through.
        static void ShopPanels(GameObject managers, Transform canvas)
        {
            // The store components go on the shared Managers object passed in, not on a panel.
            managers.AddComponent<IAPController>();
            managers.AddComponent<IAPMobile>();
            var fill = Rect("FillHeartsPanel", canvas, 0, 0, 500, 400, false).AddComponent<FillHeartsPanel>();
            fill.PriceText = SceneKit.Text("PriceText", fill.transform);
            SceneKit.Button("BuyLivesButton", fill.transform, fill.OnClickBuy).transform.localPosition = new Vector3(0, -100, 0);
            SceneKit.Button("CloseLivesButton", fill.transform, fill.OnClickClosePanel).transform.localPosition = new Vector3(200, 150, 0);

            var shop = Rect("IAPPanel", canvas, 0, 0, 600, 800, false).AddComponent<IAPPanel>();
            for (int i = 0; i < IAPPanel.iapAmounts.Length; i++)
            {
                // pack is copied on each pass because a lambda that captured i would see its final
                // value. There is one button per iapAmounts entry: for example, BuyCoins3 gets
                // pack 2 at y 250 - 300 = -50.
                int pack = i;
                SceneKit.Button("BuyCoins" + (i + 1), shop.transform, () => shop.OnClickBuy(pack)).transform.localPosition = new Vector3(0, 250 - 150 * i, 0);
            }
            SceneKit.Button("CloseShopButton", shop.transform, shop.OnClickClosePanel).transform.localPosition = new Vector3(250, 350, 0);
        }

        // The map of the app shell: the corner buttons that MapUIPositioner stacks (lives, daily
        // prize, contact us, exit, event chests), the panels they open and the shell's services.
        // The canvas is 720 x 1280 units at scale 0.01, so the screen spans -3.6..3.6 x -6.4..6.4.
        static void BuildMap()
        {
            // Sets half the view height in world units. 1280 canvas units at scale 0.01 make 12.8,
            // so 6.4 fits the canvas exactly from top to bottom.
            SceneKit.Camera().orthographicSize = 6.4f;

            var managers = SceneKit.Obj("Managers");
            var panels = managers.AddComponent<PanelController>();
            var audio = managers.AddComponent<Audio>();
            audio.Sounds = new[] { Clip("Click"), Clip("GameWin"), Clip("Firework") };
            managers.AddComponent<AnalyticsHandler>();
            var game = AddGame(managers, Game);
            var refs = managers.AddComponent<ReferanceHandler>();
            refs.BottonBarBoostSprits = new[] { SceneKit.Sprite("Brush"), SceneKit.Sprite("Hammer"), SceneKit.Sprite("Wand") };
            refs.InGameBoostSprits = new[] { SceneKit.Sprite("Missile"), SceneKit.Sprite("Bomb"), SceneKit.Sprite("Disco") };
            refs.Coin = SceneKit.Sprite("Coin");
            refs.EditorEmpty = SceneKit.Sprite("Empty");
            managers.AddComponent<ContactUsHandler>();
            Ads();

            var canvasGo = SceneKit.Obj("Canvas", rect: true);
            canvasGo.AddComponent<Canvas>();
            // At this scale, 100 canvas units make one world unit, so a child at (-300, 620) sits
            // at world (-3, 6.2).
            canvasGo.transform.localScale = Vector3.one * 0.01f;
            var canvas = canvasGo.transform;

            // Panels, each switched off until shown.
            var coins = Rect("GameCurrency", canvas, 0, 520, 200, 80, false).AddComponent<GameCurrency>();
            coins.CurrencyText = SceneKit.Text("CoinsText", coins.transform);
            panels.GameCurrencyPanel = coins;

            var prize = Rect("PrizePanel", canvas, 0, 0, 600, 400, false).AddComponent<PrizePanel>();
            prize.Images = new Image[3];
            prize.Texts = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                prize.Images[i] = SceneKit.Image("PrizeImage" + (i + 1), prize.transform);
                prize.Images[i].transform.localPosition = new Vector3(-200 + 200 * i, 50, 0);
                prize.Texts[i] = SceneKit.Text("PrizeText" + (i + 1), prize.transform);
                prize.Texts[i].transform.localPosition = new Vector3(-200 + 200 * i, -50, 0);
            }
            SceneKit.Button("OkButton", prize.transform, null).transform.localPosition = new Vector3(0, -150, 0);

            var daily = Rect("DailyRewardPanel", canvas, 0, 0, 700, 700, false).AddComponent<DailyRewardPanel>();
            daily.PrizePanel = prize;
            // Nine cards in a 3 by 3 grid, at column (i - 1) % 3 and row (i - 1) / 3. Card1 lands
            // at (-200, 200), Card5 at the centre and Card9 at (200, -200).
            for (int i = 1; i <= 9; i++)
            {
                var card = SceneKit.Button("Card" + i, daily.transform, null).transform;
                card.localPosition = new Vector3(-200 + 200 * ((i - 1) % 3), 200 - 200 * ((i - 1) / 3), 0);
                SceneKit.Image("giftHolder", card, "Gift");
                SceneKit.Image("prizeImage", card, "Prize");
            }

            ShopPanels(managers, canvas);

            var contactPanel = Rect("ContactUsPanel", canvas, 0, 0, 600, 800, false).AddComponent<ContactUsPanel>();
            contactPanel.NormalPanel = SceneKit.Obj("NormalPanel", contactPanel.transform);
            contactPanel.NormalInput = SceneKit.Obj("MessageInput", contactPanel.NormalPanel.transform, rect: true).AddComponent<InputField>();
            // Send and Reply both call the same SendOnClick.
            SceneKit.Button("SendButton", contactPanel.NormalPanel.transform, contactPanel.SendOnClick);
            contactPanel.ResponsePanel = SceneKit.Obj("ResponsePanel", contactPanel.transform);
            contactPanel.ResponseText = SceneKit.Text("ResponseText", contactPanel.ResponsePanel.transform);
            contactPanel.ResponseInput = SceneKit.Obj("ReplyInput", contactPanel.ResponsePanel.transform, rect: true).AddComponent<InputField>();
            SceneKit.Button("ReplyButton", contactPanel.ResponsePanel.transform, contactPanel.SendOnClick);
            // Created inactive, unlike the normal and response panels beside it.
            contactPanel.DidSendParent = SceneKit.Obj("DidSendParent", contactPanel.transform, active: false);
            contactPanel.DidSendText = SceneKit.Text("DidSendText", contactPanel.DidSendParent.transform);
            SceneKit.Button("CloseContactButton", contactPanel.transform, contactPanel.OnClickClosePanel);

            var reward = Rect("MapRewardPanel", canvas, 0, 0, 600, 400, false).AddComponent<MapRewardPanel>();
            // The RectTransform casts hold because Rect always creates its object with rect: true.
            // The coins and level-unlocked parents sit inside PrizeParent.
            reward.PrizeParent = (RectTransform)Rect("PrizeParent", reward.transform, 0, 0, 600, 200).transform;
            reward.CoinsParent = (RectTransform)Rect("CoinsParent", reward.PrizeParent, 0, 0, 150, 150).transform;
            SceneKit.Text("Text", reward.CoinsParent);
            reward.NoAdsParent = (RectTransform)SceneKit.Image("NoAdsParent", reward.PrizeParent).transform;
            reward.LevelUnlockedParent = (RectTransform)Rect("LevelUnlockedParent", reward.PrizeParent, 0, 0, 150, 150).transform;
            SceneKit.Text("Text", reward.LevelUnlockedParent);
            SceneKit.Button("CloseRewardButton", reward.transform, reward.OnClickClosePanel);

            var exit = Rect("ExitGamePanel", canvas, 0, 0, 500, 400, false).AddComponent<ExitGamePanel>();
            SceneKit.Button("MoreGamesButton", exit.transform, exit.MoreGames);
            SceneKit.Button("ExitGameButton", exit.transform, exit.ExitGame);
            SceneKit.Button("CloseExitButton", exit.transform, exit.OnClickClosePanel);

            StartPanels(canvas, game);
            // Created active and placed straight on the canvas, so it shows without any panel
            // being opened.
            SceneKit.Button("NextLevelButton", canvas, game.NextLevelOnClick);

            // CountEventPanel's fields are private and serialized, as the inspector sets them.
            var count = Rect("CountEventPanel", canvas, 0, 0, 600, 600, false).AddComponent<CountEventPanel>();
            var ct = count.transform;
            Wire(count, "title", SceneKit.Text("Title", ct));
            Wire(count, "description", SceneKit.Text("Description", ct));
            Wire(count, "collectPrizeButton", SceneKit.Button("CollectPrizeButton", ct, null));
            Wire(count, "finger", SceneKit.Image("Finger", ct).gameObject);
            // Three icons and three icon texts, matching the three-entry arrays that Chest passes
            // to SetUp.
            Wire(count, "icons", new[] { SceneKit.Image("Icon1", ct), SceneKit.Image("Icon2", ct), SceneKit.Image("Icon3", ct) });
            Wire(count, "iconsTexts", new[] { SceneKit.Text("IconText1", ct), SceneKit.Text("IconText2", ct), SceneKit.Text("IconText3", ct) });
            Wire(count, "barFront", SceneKit.Image("BarFront", ct));
            Wire(count, "darkChest", SceneKit.Image("DarkChest", ct).gameObject);
            Wire(count, "animChest", SceneKit.Image("AnimChest", ct).gameObject);
            Wire(count, "backBig", SceneKit.Image("BackBig", ct).gameObject);
            Wire(count, "backSmall", SceneKit.Image("BackSmall", ct).gameObject);
            SceneKit.Button("CloseCountButton", ct, count.OnClickClosePanel);

            // The corner buttons and the positioner that stacks them.
            var map = canvasGo.AddComponent<MapUIPositioner>();
            // Zero-sized anchors at canvas (±300, ±620). The 0.01 scale puts them at world (±3,
            // ±6.2), just inside the screen.
            map.TopLeftAnchor = Anchor("TopLeftAnchor", canvas, -300, 620);
            map.TopRightAnchor = Anchor("TopRightAnchor", canvas, 300, 620);
            map.BottomLeftAnchor = Anchor("BottomLeftAnchor", canvas, -300, -620);
            map.BottomRightAnchor = Anchor("BottomRightAnchor", canvas, 300, -620);

            // No handler is passed because LivesUI does not exist yet. Its OnClickFillLives is
            // added to the button once the component is created.
            var hearts = Corner("HeartsBar", canvas, null);
            var lives = hearts.AddComponent<LivesUI>();
            hearts.GetComponent<Button>().onClick.AddListener(lives.OnClickFillLives);
            lives.LivesCountText = SceneKit.Text("LivesCount", hearts.transform);
            lives.LivesTimeText = SceneKit.Text("LivesTime", hearts.transform);
            map.HeartsBar = hearts;
            map.TopLeftSideRects = new[] { (RectTransform)hearts.transform };

            var contactButton = Corner("ContactUsButton", canvas, null);
            var contactMap = contactButton.AddComponent<ContactUsMapButton>();
            contactButton.GetComponent<Button>().onClick.AddListener(contactMap.OnClick);
            contactMap.Indication = SceneKit.Image("Indication", contactButton.transform, active: false).gameObject;
            // The contact button comes before the exit button in the top-right stack. The exit
            // corner button calls exit.Show, which opens ExitGamePanel rather than calling its
            // ExitGame.
            map.TopRightSideRects = new[] { (RectTransform)contactButton.transform, (RectTransform)Corner("ExitButton", canvas, exit.Show).transform };

            map.DailyPrizeButton = Corner("DailyPrizeButton", canvas, daily.DailyRewardButtonOnClick);
            map.SpecialOffer = Corner("SpecialOffer", canvas, null);
            map.MapRateUsButton = Corner("MapRateUsButton", canvas, null);
            map.BonusLevelsEventButton = Corner("BonusLevelsEventButton", canvas, BonusEventHandler.OnClickedEventButton);
            map.BottomLeftSideRects = new[] { (RectTransform)map.DailyPrizeButton.transform, (RectTransform)map.SpecialOffer.transform, (RectTransform)map.MapRateUsButton.transform, (RectTransform)map.BonusLevelsEventButton.transform };

            // Each fill is a ratio, and 1 or more allows collecting. For Levels, the PlayerPrefs
            // count under mlc (0 when unset) is divided by 30 times the collected chests plus one,
            // so 45 with one chest collected gives 45 / 60 = 0.75. For Stars, progress is divided
            // by needToCollect, and the float cast keeps 3 of 5 at 0.6 instead of 0.
            map.BottomRightSideRects = new[]
            {
                Chest("LevelsChestButton", canvas, "Levels Chest", EventChestLevels.GetProgressButtonString,
                    () => PlayerPrefs.GetInt("mlc") / (30f * (EventChestLevels.GetCollectedProgress() + 1)), EventChestLevels.OnClickedEventButton),
                Chest("StarsChestButton", canvas, "Stars Chest", EventChestStars.GetProgressButtonString,
                    () => EventChestStars.GetProgress() / (float)EventChestStars.needToCollect, EventChestStars.OnClickedEventButton),
            };

            // Called last, after every object and reference above is in place.
            SceneKit.Activate();
        }

        static AudioClip Clip(string name) => new AudioClip { name = name };

        /// <summary>
        /// x and y are local to the parent, in canvas units here, and width and height become
        /// sizeDelta. Panels pass active as false.
        /// </summary>
        static GameObject Rect(string name, Transform parent, float x, float y, float width, float height, bool active = true)
        {
            var go = SceneKit.Obj(name, parent, active, rect: true);
            go.transform.localPosition = new Vector3(x, y, 0);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            return go;
        }

        /// <summary>
        /// A zero-sized, active rect that marks a position for the positioner.
        /// </summary>
        static RectTransform Anchor(string name, Transform canvas, float x, float y) => (RectTransform)Rect(name, canvas, x, y, 0, 0).transform;

        // A 100 x 100 corner button; MapUIPositioner places it.
        static GameObject Corner(string name, Transform canvas, Action onClick)
        {
            // Every corner button is 100 by 100 canvas units, which is one world unit square on
            // the map canvas.
            var b = SceneKit.Button(name, canvas, onClick);
            ((RectTransform)b.transform).sizeDelta = new Vector2(100, 100);
            return b.gameObject;
        }

        // A chest button labelled with its progress text; it opens CountEventPanel on the chest's
        // progress, whose collect button opens the chest once its threshold is reached.
        static RectTransform Chest(string name, Transform canvas, string title, Func<string> progress, Func<float> fill, Action open)
        {
            // label is declared before the click handler so the handler can update it, and it is
            // assigned just after. The handler reads it only inside OnCollect, after open runs.
            // Each click re-reads progress and fill, so the panel shows the current state, and
            // canCollect becomes true once fill reaches 1.
            Text label = null;
            var button = Corner(name, canvas, () => CountEventPanel.instance.SetUp(new CountEventPanelData
            {
                title = title, description = progress(), barFillPrecent = fill(), canCollect = fill() >= 1,
                icons = new Sprite[3], iconsTexts = new string[3], OnCollect = () => { open(); label.text = progress(); },
            }));
            // The label starts with the progress text at build time, and OnCollect refreshes it
            // after the chest opens.
            label = SceneKit.Text(name + "Text", button.transform, progress());
            return (RectTransform)button.transform;
        }

        /// <summary>
        /// The field name must match a private instance field exactly. For an unknown name,
        /// GetField returns null and SetValue then throws. A value of the wrong type also makes
        /// SetValue throw.
        /// </summary>
        static void Wire(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
