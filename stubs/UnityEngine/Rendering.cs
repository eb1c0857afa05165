// Stand-in for the Unity engine (UnityEngine): named assets, renderers, materials, Camera, Animation, Animator, audio, particles, Gizmos.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Texture : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string name, string text)
        {
            this.name = name;
            this.text = text ?? "";
        }

        public string text { get; }

        public override string ToString() => text;
    }

    public class Shader : Object
    {
        public Shader(string name)
        {
            this.name = name;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        internal Material(string name)
        {
            this.name = name;
        }

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source != null)
            {
                name = source.name;
                renderQueue = source.renderQueue;
                floats = new Dictionary<string, float>(source.floats);
                colors = new Dictionary<string, Color>(source.colors);
            }
        }

        public int renderQueue { get; set; } = 2000;

        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;

        internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };
    }

    public class Renderer : Component
    {
        Material materialRef;
        bool ownsMaterial;

        public bool enabled { get; set; } = true;

        // This renderer's own copy of its material, made on first access.
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    materialRef = materialRef != null ? new Material(materialRef) : new Material("Default");
                    materialRef.name += " (Instance)";
                    ownsMaterial = true;
                }
                return materialRef;
            }
            set
            {
                materialRef = value;
                ownsMaterial = true;
            }
        }

        public Material sharedMaterial
        {
            get { return materialRef; }
            set
            {
                materialRef = value;
                ownsMaterial = false;
            }
        }

        internal override void CopyFrom(Component source)
        {
            enabled = ((Renderer)source).enabled;
            materialRef = ((Renderer)source).materialRef;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            sprite = ((SpriteRenderer)source).sprite;
            color = ((SpriteRenderer)source).color;
        }
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
    }

    // An orthographic camera looking along +z.
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        // The first enabled camera on an active scene object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                return cameras.Find(c => c.enabled && !c.gameObject.isAsset && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy);
            }
        }

        internal static void Reset() => cameras.Clear();

        internal override void OnAdded() => cameras.Add(this);

        /// <summary>
        /// Projection is always orthographic here, so setting orthographic to false changes
        /// nothing, unlike Unity's perspective projection. With Screen.height 600 and
        /// orthographicSize 5, one pixel is 10/600 = 1/60 world units, so on an 800-wide screen
        /// pixel (460, 300) maps to 1 unit right of the camera.
        /// </summary>
        float UnitsPerPixel => orthographicSize * 2f / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(cam.x + (position.x - Screen.width / 2f) * k, cam.y + (position.y - Screen.height / 2f) * k, cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float k = UnitsPerPixel;
            return new Vector3((position.x - cam.x) / k + Screen.width / 2f, (position.y - cam.y) / k + Screen.height / 2f, position.z - cam.z);
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            orthographic = ((Camera)source).orthographic;
            orthographicSize = ((Camera)source).orthographicSize;
        }
    }

    public class AnimationClip : Object
    {
    }

    // Clips are known by name only; each plays for 1 s of game time, then the next queued one starts.
    public class Animation : Behaviour
    {
        const double ClipLength = 1.0;

        readonly List<string> queue = new List<string>();
        string current;
        double currentStart;

        public AnimationClip clip { get; set; }

        public bool IsPlaying(string name)
        {
            Advance();
            return current != null && current == name;
        }

        public bool Play() => Play(clip != null ? clip.name : "default");

        /// <summary>
        /// Any name is accepted and true is returned; Unity returns false when the component has no
        /// clip of that name.
        /// </summary>
        public bool Play(string animation)
        {
            queue.Clear();
            current = animation;
            currentStart = Time.timeValue;
            return true;
        }

        public void PlayQueued(string animation)
        {
            Advance();
            if (current == null)
            {
                Play(animation);
            }
            else
            {
                queue.Add(animation);
            }
        }

        public void Stop()
        {
            current = null;
            queue.Clear();
        }

        void Advance()
        {
            while (current != null && Time.Reached(currentStart + ClipLength))
            {
                current = null;
                if (queue.Count > 0)
                {
                    current = queue[0];
                    queue.RemoveAt(0);
                    currentStart += ClipLength;
                }
            }
        }

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            clip = ((Animation)source).clip;
        }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            speed = ((Animator)source).speed;
        }
    }

    public static class Gizmos
    {
        /// <summary>
        /// Draws nothing in this stub; in Unity it draws a sphere in the editor's scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Every clip lasts 1 s here, while Unity gives the clip's real length, so Play and
        /// PlayOneShot always end 1 s of unscaled time after they start.
        /// </summary>
        public float length => 1f;
    }

    // Plays in unscaled time: the clip for its length (forever when looping), one-shots for theirs.
    public class AudioSource : Behaviour
    {
        float volumeValue = 1f;
        bool playing;
        double clipEnd;
        double oneShotEnd;
        readonly List<KeyValuePair<AudioClip, double>> oneShots = new List<KeyValuePair<AudioClip, double>>();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get
            {
                double now = Time.unscaledValue + 1e-5;
                return (playing && clip != null && (loop || now < clipEnd)) || now < oneShotEnd;
            }
        }

        public void Play()
        {
            playing = clip != null;
            clipEnd = Time.unscaledValue + (clip != null ? clip.length : 0f);
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                oneShotEnd = System.Math.Max(oneShotEnd, Time.unscaledValue + clip.length);
                oneShots.Add(new KeyValuePair<AudioClip, double>(clip, Time.unscaledValue + clip.length));
            }
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0.0;
            oneShots.Clear();
        }

        // What this source sounds now: its clip while it plays, and the one-shots not yet over.
        internal IEnumerable<AudioClip> Sounding()
        {
            double now = Time.unscaledValue + 1e-5;
            oneShots.RemoveAll(shot => shot.Value <= now);
            if (playing && clip != null && (loop || now < clipEnd))
            {
                yield return clip;
            }
            foreach (KeyValuePair<AudioClip, double> shot in oneShots)
            {
                yield return shot.Key;
            }
        }

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            AudioSource other = (AudioSource)source;
            clip = other.clip;
            loop = other.loop;
            volumeValue = other.volumeValue;
        }
    }

    public static partial class Engine
    {
        // The speakers: the names of the clips that the live, active audio sources sound now.
        public static List<string> Sounding()
        {
            List<string> names = new List<string>();
            foreach (GameObject go in LiveObjects())
            {
                AudioSource source = go.GetComponent<AudioSource>();
                if (source != null && go.activeInHierarchy)
                {
                    foreach (AudioClip clip in source.Sounding())
                    {
                        names.Add(clip.name);
                    }
                }
            }
            names.Sort(System.StringComparer.Ordinal);
            return names;
        }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>
        /// Only stored; nothing in this stub reads it, unlike Unity, where it scales all audio
        /// output.
        /// </summary>
        public static float volume { get; set; } = 1f;
    }
}
