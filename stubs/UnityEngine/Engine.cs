// Stand-in for the Unity engine (UnityEngine): Engine, the host-facing API (layers, prefabs, scenes, player loop, devices).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal const double FrameTime = 0.02;

        static readonly Dictionary<int, string> layers = new Dictionary<int, string>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static string pendingLevel;
        static int assetDepth;
        static string resourcesRoot;

        public static bool QuitRequested { get; internal set; }
        public static List<string> GUILabels { get; } = new List<string>();

        public static string ResourcesRoot
        {
            get { return resourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { resourcesRoot = value; }
        }

        internal static bool BuildingAsset => assetDepth > 0;

        public static void SetLayer(int index, string name) => layers[index] = name;

        internal static int LayerIndex(string name)
        {
            foreach (KeyValuePair<int, string> pair in layers)
            {
                if (pair.Value == name)
                {
                    return pair.Key;
                }
            }
            // Only "Default" and the names given to SetLayer are known here; Unity also has
            // built-in layers such as "UI" and "Water", which give -1 in this stub until they are
            // set.
            return name == "Default" ? 0 : -1;
        }

        // Builds a tree in asset mode: no Awake or Update inside it, not found by Find, kept across scene loads.
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            assetDepth++;
            try
            {
                GameObject root = new GameObject(name);
                build?.Invoke(root);
                prefabs[name] = root;
                return root;
            }
            finally
            {
                assetDepth--;
            }
        }

        internal static GameObject FindPrefab(string name) => prefabs.TryGetValue(name, out GameObject prefab) ? prefab : null;

        public static void AddScene(string name, Action build)
        {
            scenes.RemoveAll(s => string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase));
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase));

        // Application.LoadLevel: loads at the end of the frame.
        internal static void RequestLevel(string name)
        {
            if (SceneIndex(name) < 0)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLevel = name;
        }

        // Destroys all but the kept objects, builds the scene, then Awake on its active scripts in creation
        // order and OnLevelWasLoaded on every script on an active object.
        public static void LoadScene(string name)
        {
            int index = SceneIndex(name);
            if (index < 0)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLevel = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            CompactRegistry();
            Application.loadedLevel = index;
            Application.loadedLevelName = scenes[index].Key;
            deferDepth++;
            try
            {
                scenes[index].Value?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                deferDepth--;
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    AwakeBehaviour(mb);
                }
            }
            Time.levelLoadTime = Time.timeValue;
            BroadcastToAll("OnLevelWasLoaded", index);
            // What the new scene's Awake calls destroyed goes before its first frame.
            RunPendingDestroys();
        }

        // One frame of 0.02 s (scaled by Time.timeScale).
        public static void RunFrame()
        {
            // Every frame here lasts exactly 0.02 s of unscaled time, while Unity's frame times
            // vary with the machine, so only fixedDeltaTime keeps its usual meaning.
            Time.frameCount++;
            Time.unscaledDeltaTime = (float)FrameTime;
            Time.unscaledValue += FrameTime;
            double scaledDelta = FrameTime * Time.timeScale;
            Time.deltaTime = (float)scaledDelta;
            Time.timeValue += scaledDelta;
            Input.BeginFrame();

            RunStarts();
            fixedAccumulator += scaledDelta;
            while (Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunPhase(Phase.FixedUpdate);
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = (float)scaledDelta;
            RunPhase(Phase.Update);
            Scheduler.RunFramePass();
            Scheduler.RunInvokes();
            RunPhase(Phase.LateUpdate);
            GUILabels.Clear();
            // OnGUI runs once per frame here; Unity calls OnGUI at least twice a frame, for layout
            // and repaint, and again for each input event.
            RunPhase(Phase.OnGUI);

            Scheduler.RunEndOfFramePass();
            RunPendingDestroys();
            if (pendingLevel != null)
            {
                LoadScene(pendingLevel);
            }
            CompactRegistry();
            Input.EndFrame();
        }

        // Frames until that much unscaled time has passed (fewer if the application quits).
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                RunFrame();
            }
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetMouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0f);
        public static void SetMouseButton(int button, bool held) => Input.SetButton(button, held);
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetTouches(params Touch[] touches) => Input.touches = touches ?? new Touch[0];
        public static void ClickGUIButton(string caption) => GUILayout.clickedCaption = caption;
        public static void SetApplicationPaused(bool paused) => BroadcastToAll("OnApplicationPause", paused);

        public static IEnumerable<GameObject> SceneRoots() => objects.FindAll(go => !go.destroyed && go.transform.parent == null);

        // Forgets every object, scene, prefab, timer and device state (for in-process tests).
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            prefabs.Clear();
            scenes.Clear();
            layers.Clear();
            pendingLevel = null;
            deferDepth = 0;
            assetDepth = 0;
            fixedAccumulator = 0.0;
            QuitRequested = false;
            GUILabels.Clear();
            GUILayout.clickedCaption = null;
            Application.loadedLevel = 0;
            Application.loadedLevelName = "";
            AudioListener.volume = 1f;
            Cursor.visible = true;
            Scheduler.Reset();
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            Camera.Reset();
            Random.Reseed();
        }
    }
}
