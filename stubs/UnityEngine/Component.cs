// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;

        public Component()
        {
            owner = Engine.TakePendingOwner();
        }

        internal void Attach(GameObject go) => owner = go;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;

        public override string name
        {
            get { return owner == null ? base.name : owner.name; }
            set { owner.name = value; }
        }

        // Engine components copy their own state when their object is instantiated.
        internal virtual void CopyFrom(Component source)
        {
        }

        // Engine components that the engine keeps lists of register themselves here.
        internal virtual void OnAdded()
        {
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag != value)
                {
                    enabledFlag = value;
                    Engine.EnabledChanged(this, value);
                }
            }
        }

        internal void SetEnabledFlag(bool value) => enabledFlag = value;

        internal override void CopyFrom(Component source) => enabledFlag = ((Behaviour)source).enabledFlag;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal Engine.ScriptInfo script;
        internal Action[] calls;

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Scheduler.StartByName(this, methodName, null);
        public void StopCoroutine(string methodName) => Scheduler.Stop(this, c => c.methodName == methodName);
        public void StopCoroutine(IEnumerator routine) => Scheduler.Stop(this, c => c.routine == routine);

        // Invoke timers run in scaled time, on disabled behaviours too.
        public void Invoke(string methodName, float time) => Scheduler.AddInvoke(this, methodName, time, -1f);
        /// <summary>
        /// A repeatRate of zero or less makes this a single call here, where Unity rejects such a
        /// rate with an exception.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Scheduler.AddInvoke(this, methodName, time, repeatRate);
    }
}
