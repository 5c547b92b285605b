// Stand-in for the Unity engine's rendering, sound and animation (not the engine itself): the
// components keep their values and report that they play; nothing is drawn. See shared/DESIGN.md.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Every pixel reads as white in this stub, whereas Unity returns the colour stored in the
        /// texture.
        /// </summary>
        public Color GetPixel(int x, int y) => Color.white;
    }

    /// A blank placeholder sprite: a name, a readable blank texture and its size in world units.
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        /// <summary>
        /// The pivot is ignored here and bounds stay centred on zero; Unity's Sprite.Create places
        /// the bounds by the pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };

        public static Sprite Placeholder(string name, int size = 100)
        {
            var s = Create(new Texture2D(size, size), new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public override Bounds bounds
        {
            get
            {
                var size = sprite == null ? Vector3.zero : sprite.bounds.size;
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * System.Math.Abs(s.x), size.y * System.Math.Abs(s.y), 0));
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 1;
        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public void Play() => isPlaying = true;
        public void Stop(bool withChildren = true) => isPlaying = false;
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public bool legacy;
        public float length = 1;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public WrapMode wrapMode;
        public string playing { get; private set; }
        public bool isPlaying => playing != null;

        public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;
        public bool Play(string animation)
        {
            if (!clips.ContainsKey(animation)) return false;
            // The animation stays playing until Stop in this stub; in Unity a clip that does not
            // loop ends after its length, and isPlaying turns false.
            playing = animation;
            return true;
        }
        public void Stop() => playing = null;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Canvas : Behaviour { }
}
