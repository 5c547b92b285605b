using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// What a scene builder uses to make its objects, as the engine's scene loader would: every root
    /// stays inactive while the scene is built and wired; Activate() then switches on those meant to
    /// be active, so each Awake sees its inspector fields.
    public static class SceneKit
    {
        static readonly List<(GameObject root, bool active)> roots = new List<(GameObject, bool)>();
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// A new object under parent (or a new root), active or not once the scene is activated.
        public static GameObject Obj(string name, Transform parent = null, bool active = true, bool rect = false)
        {
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent == null) { roots.Add((go, active)); go.SetActive(false); }
            else { go.transform.SetParent(parent, false); go.SetActive(active); }
            return go;
        }

        public static GameObject Obj(string name, Transform parent, Vector3 localPosition, bool active = true)
        {
            var go = Obj(name, parent, active);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// Switches on the roots built since the last call; the scene's Awake/OnEnable run here.
        public static void Activate()
        {
            var built = roots.ToArray();
            roots.Clear();
            foreach (var (root, active) in built) root.SetActive(active);
        }

        /// A prefab: an asset object tree, not in the scene, that Instantiate clones.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            Engine.MakeAsset(go);
            return go;
        }

        /// A blank placeholder sprite with a name (missing art).
        public static Sprite Sprite(string name) =>
            sprites.TryGetValue(name, out var s) && s != null ? s : sprites[name] = UnityEngine.Sprite.Placeholder(name);

        public static SpriteRenderer SpriteObj(string name, Transform parent, string sprite = null, bool active = true)
        {
            var r = Obj(name, parent, active).AddComponent<SpriteRenderer>();
            r.sprite = Sprite(sprite ?? name);
            return r;
        }

        public static Text Text(string name, Transform parent, string text = "", bool active = true)
        {
            var t = Obj(name, parent, active, rect: true).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent, string sprite = null, bool active = true)
        {
            var i = Obj(name, parent, active, rect: true).AddComponent<Image>();
            i.sprite = Sprite(sprite ?? name);
            return i;
        }

        /// A button whose onClick calls the given method, as the inspector would wire it.
        public static Button Button(string name, Transform parent, Action onClick, bool active = true)
        {
            var go = Obj(name, parent, active, rect: true);
            go.AddComponent<Image>().sprite = Sprite(name);
            var b = go.AddComponent<Button>();
            if (onClick != null) b.onClick.AddListener(() => onClick());
            return b;
        }

        /// The main camera, orthographic, looking at the origin.
        public static Camera Camera()
        {
            var go = Obj("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            return go.AddComponent<Camera>();
        }
    }
}
