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

        public static IEnumerable<string> Names => builders.Keys;

        public static void RegisterAll()
        {
            foreach (var pair in builders) Engine.RegisterScene(pair.Key, pair.Value);
        }
    }
}
