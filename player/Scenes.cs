using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// The scene registry: each builder does what the engine's scene file would, creating the
    /// objects inactive, wiring their fields, then activating them.
    public static partial class Scenes
    {
        /// The LEVEL argument of the start, for a game scene loaded directly.
        public static int? Level;

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
        {
            ["Empty"] = () => { SceneKit.Camera(); SceneKit.Activate(); },
            ["GameObviNorTwo"] = BuildBlocks,
            ["Match"] = BuildMatch,
            ["Map"] = BuildMap,
            ["GameBbl"] = BuildBubble,
            ["TreeEvent"] = BuildTreeEvent,
            ["BloackBlastLevelBuilder"] = BuildBlockLevelBuilder,
            ["BubbleLevelBuilder"] = BuildBubbleLevelBuilder,
        };

        /// Which game the app shell serves (ProjectSelector's choice): the game scene loaded last.
        public static ProjectSelector.GameType Game = ProjectSelector.GameType.BubbleShooter;

        public static IEnumerable<string> Names => builders.Keys;

        /// The ads manager with the house ads; it outlives its scene (DontDestroyOnLoad), so it is made once, as by the first scene loaded.
        static void Ads()
        {
            if (UnityEngine.Object.FindObjectOfType<AdsManager>() != null) return;
            var ads = SceneKit.Obj("AdsManager");
            ads.AddComponent<CrossPromotion>();
            ads.AddComponent<CrossPromotionAd>();
            ads.AddComponent<AdsManager>();
        }

        /// ProjectSelector and the game's OverRideEvents, on the given object; the game becomes the selected one.
        static OverRideEvents AddGame(GameObject host, ProjectSelector.GameType game)
        {
            Game = game;
            host.AddComponent<ProjectSelector>().CurrentGameType = game;
            OverRideEvents events = game == ProjectSelector.GameType.ObviNorTwo ? host.AddComponent<ObviNorTwo.ObviNorTwoOverRideEvents>()
                : game == ProjectSelector.GameType.MatchThreeTwo ? host.AddComponent<MatchThreeTwo.MatchThreeTwoOverRideEvents>()
                : (OverRideEvents)host.AddComponent<BubbleShooter.BubbleOverRideEvents>();
            events.GameSceneName = game == ProjectSelector.GameType.ObviNorTwo ? "GameObviNorTwo" : game == ProjectSelector.GameType.MatchThreeTwo ? "Match" : "GameBbl";
            events.BoostNames = new[] { "Brush", "Hammer", "Wand" };
            events.BoostPNames = new[] { "Missile", "Bomb", game == ProjectSelector.GameType.MatchThreeTwo ? "Switch" : "Disco" };
            return events;
        }

        public static void RegisterAll()
        {
            foreach (var pair in builders) Engine.RegisterScene(pair.Key, pair.Value);
        }
    }
}
