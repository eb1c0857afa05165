// Stand-in for the Unity engine (UnityEngine): Object (fake null, Instantiate, Destroy, FindObjectsOfType) and GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastInstanceId;

        int instanceId = ++lastInstanceId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Unity's equality: a destroyed object equals null.
        static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other == null ? destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // A copy of a plain asset (not a GameObject or component; those go through Cloner).
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            copy.instanceId = ++lastInstanceId;
            copy.name = name + "(Clone)";
            return copy;
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, position, rotation);

        // At the end of the frame, or t seconds of game time later.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // The root of the object's hierarchy is marked, so passing a child keeps its whole
            // hierarchy; Unity keeps only root objects this way and just warns for a child.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        // Components (subclasses and interfaces too) on active scene objects; the array's runtime type
        // is the asked element type, so that it casts to e.g. Planet[].
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.activeInHierarchy)
                {
                    found.AddRange(go.components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)));
                }
            }
            // Only components are searched, so asking for typeof(GameObject) gives an empty array
            // in this stub, while Unity returns the active GameObjects.
            Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
            found.CopyTo(result);
            return result;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset;
        internal bool keepOnLoad;
        bool activeFlag = true;
        string tagName = "Untagged";
        readonly Transform ownTransform;

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.BuildingAsset;
            ownTransform = new Transform();
            ownTransform.Attach(this);
            components.Add(ownTransform);
            Engine.RegisterObject(this);
        }

        public Transform transform => ownTransform;

        public string tag
        {
            get { return tagName; }
            // Any string is accepted as a tag and null becomes "Untagged"; Unity throws for a tag
            // that is not defined in its tag manager.
            set { tagName = value ?? "Untagged"; }
        }

        public int layer { get; set; }
        public bool activeSelf => activeFlag;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = ownTransform; t != null; t = t.parentTransform)
                {
                    if (!t.gameObject.activeFlag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeFlag = value;
            if (!destroyed && wasActive != activeInHierarchy)
            {
                Engine.ActivationChanged(this, !wasActive);
            }
        }

        // For the cloner: the flag alone, without Awake or OnDisable.
        internal void SetActiveFlag(bool value) => activeFlag = value;

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

        // This object and its children, depth first; inactive objects are skipped unless asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(this, found, includeInactive);
            }
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeFlag)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T item)
                {
                    found.Add(item);
                }
            }
            foreach (Transform child in go.ownTransform.children)
            {
                Collect(child.gameObject, found, includeInactive);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType, true);

        public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options);

        // An active scene object by name, or by a path "parent/child".
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.name == parts[parts.Length - 1] && go.activeInHierarchy && MatchesPath(go, parts))
                {
                    return go;
                }
            }
            return null;
        }

        static bool MatchesPath(GameObject go, string[] parts)
        {
            Transform t = go.ownTransform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parentTransform)
            {
                if (t == null || t.gameObject.name != parts[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
