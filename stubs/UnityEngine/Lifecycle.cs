// Stand-in for the Unity engine (UnityEngine): object registry, Awake/Start/Update calls, messages, destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal enum Phase
        {
            FixedUpdate,
            Update,
            LateUpdate,
            OnGUI
        }

        // Per script type: the Unity messages it defines.
        internal sealed class ScriptInfo
        {
            public MethodInfo awake;
            public MethodInfo start;
            public MethodInfo onEnable;
            public MethodInfo onDisable;
            public MethodInfo onDestroy;
            public readonly MethodInfo[] phases = new MethodInfo[4];
        }

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, ScriptInfo> scriptInfos = new Dictionary<Type, ScriptInfo>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static int deferDepth;
        static double fixedAccumulator;
        static GameObject pendingOwner;

        internal static void RegisterObject(GameObject go)
        {
            if (!go.isAsset)
            {
                objects.Add(go);
            }
        }

        // Live scene objects (not assets, not destroyed) in creation order.
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(go => !go.destroyed);

        static void CompactRegistry()
        {
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed);
        }

        // While scenes are built and trees cloned, Awake waits until the whole build is done.
        internal static void DeferAwake(bool defer) => deferDepth += defer ? 1 : -1;

        internal static GameObject TakePendingOwner()
        {
            GameObject go = pendingOwner;
            pendingOwner = null;
            return go;
        }

        internal static Component AddComponent(GameObject go, Type type, bool honourRequirements)
        {
            if (go.destroyed || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent asking for invalid type '" + type + "'");
                return null;
            }
            if (honourRequirements)
            {
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null)
                    {
                        AddComponent(go, req.m_Type0, true);
                    }
                }
            }
            Component c;
            pendingOwner = go;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            finally
            {
                pendingOwner = null;
            }
            c.Attach(go);
            go.components.Add(c);
            c.OnAdded();
            if (c is MonoBehaviour mb)
            {
                // As the serializer creates it: the inspector can edit inside [Serializable] fields at once.
                Cloner.FillSerializedFields(mb);
                mb.script = ScriptInfoFor(type);
                if (!go.isAsset)
                {
                    behaviours.Add(mb);
                    if (deferDepth == 0 && go.activeInHierarchy)
                    {
                        AwakeBehaviour(mb);
                    }
                }
            }
            return c;
        }

        static ScriptInfo ScriptInfoFor(Type type)
        {
            ScriptInfo info;
            if (!scriptInfos.TryGetValue(type, out info))
            {
                info = new ScriptInfo
                {
                    awake = FindMethod(type, "Awake", 0),
                    start = FindMethod(type, "Start", 0),
                    onEnable = FindMethod(type, "OnEnable", 0),
                    onDisable = FindMethod(type, "OnDisable", 0),
                    onDestroy = FindMethod(type, "OnDestroy", 0)
                };
                foreach (Phase phase in Enum.GetValues<Phase>())
                {
                    info.phases[(int)phase] = FindMethod(type, phase.ToString(), 0);
                }
                scriptInfos[type] = info;
            }
            return info;
        }

        // The serializer's fill, Awake, then OnEnable.
        internal static void AwakeBehaviour(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed)
            {
                return;
            }
            mb.awoken = true;
            Cloner.FillSerializedFields(mb);
            Call(mb, mb.script.awake, null);
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                Call(mb, mb.script.onEnable, null);
            }
        }

        // Awake for every script of a new tree that is active.
        internal static void AwakeTree(GameObject go)
        {
            if (deferDepth > 0 || go.isAsset || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && go.activeInHierarchy)
                {
                    AwakeBehaviour(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        // An object became active (Awake or OnEnable below it) or inactive (coroutines stop, OnDisable).
        internal static void ActivationChanged(GameObject go, bool nowActive, bool isRoot = true)
        {
            if (go.isAsset || (!isRoot && !go.activeSelf))
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                {
                    continue;
                }
                if (nowActive)
                {
                    if (!go.activeInHierarchy)
                    {
                        return;
                    }
                    if (!mb.awoken && deferDepth == 0)
                    {
                        AwakeBehaviour(mb);
                    }
                    else if (mb.awoken && mb.enabled)
                    {
                        Call(mb, mb.script.onEnable, null);
                    }
                }
                else
                {
                    Scheduler.Stop(mb, co => true);
                    if (mb.awoken && mb.enabled)
                    {
                        Call(mb, mb.script.onDisable, null);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                ActivationChanged(child.gameObject, nowActive, false);
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                Call(mb, enabled ? mb.script.onEnable : mb.script.onDisable, null);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeValue + delay));
        }

        static void RunPendingDestroys()
        {
            KeyValuePair<Object, double>[] snapshot = pendingDestroys.ToArray();
            pendingDestroys.Clear();
            foreach (KeyValuePair<Object, double> entry in snapshot)
            {
                if (Time.Reached(entry.Value))
                {
                    DestroyNow(entry.Key);
                }
                else if (!entry.Key.destroyed)
                {
                    pendingDestroys.Add(entry);
                }
            }
        }

        // A GameObject goes with its whole tree; a component leaves its object.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyTree(go);
                Transform t = go.transform;
                t.parentTransform?.children.Remove(t);
                t.parentTransform = null;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                Scheduler.Stop(mb, co => true);
                Scheduler.CancelInvoke(mb, null);
                if (mb.awoken)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        Call(mb, mb.script.onDisable, null);
                    }
                    Call(mb, mb.script.onDestroy, null);
                }
            }
            c.destroyed = true;
        }

        // Start, in creation order, for scripts that are awake, enabled and active.
        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.awoken && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, mb.script.start, null);
                }
            }
        }

        /// <summary>
        /// Scripts run strictly in creation order here, with Script Execution Order settings and
        /// [DefaultExecutionOrder] ignored, unlike Unity, which honours both.
        /// </summary>
        static void RunPhase(Phase phase)
        {
            int p = (int)phase;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                MethodInfo m = mb.script.phases[p];
                if (m == null || !mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy)
                {
                    continue;
                }
                mb.calls ??= new Action[4];
                Action call = mb.calls[p] ??= MakeCall(mb, m);
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static Action MakeCall(MonoBehaviour mb, MethodInfo m)
        {
            if (m.ReturnType == typeof(void))
            {
                return (Action)m.CreateDelegate(typeof(Action), mb);
            }
            return () => Call(mb, m, null);
        }

        // A method by name, public or private, declared in the script class or a base script class:
        // one taking argCount parameters, else one taking none.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            MethodInfo found;
            if (!methodCache.TryGetValue(key, out found))
            {
                found = FindDeclared(type, name, argCount) ?? (argCount > 0 ? FindDeclared(type, name, 0) : null);
                methodCache[key] = found;
            }
            return found;
        }

        static MethodInfo FindDeclared(Type type, string name, int paramCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(AnyInstance))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        // Calls a script method and prints what it throws, as Unity's console would; an IEnumerator
        // result runs as a coroutine.
        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
                if (result is IEnumerator routine)
                {
                    Scheduler.Start(mb, routine, m.Name);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static bool CallMethod(MonoBehaviour mb, string methodName, object[] args, bool requireReceiver)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName, args == null ? 0 : args.Length);
            if (m == null && requireReceiver)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + methodName + " couldn't be called.");
            }
            Call(mb, m, args);
            return m != null;
        }

        // To every script on the object, enabled or not; nothing reaches an inactive object.
        internal static void SendMessage(GameObject go, string methodName, object[] args, SendMessageOptions options)
        {
            bool received = false;
            if (!go.destroyed && go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        received |= CallMethod(mb, methodName, args, false);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // A message to every live script on an active scene object, enabled or not.
        public static void BroadcastToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    CallMethod(mb, message, args == null || args.Length == 0 ? null : args, false);
                }
            }
        }
    }
}
