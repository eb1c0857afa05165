// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Waits in scaled time: it never ends while Time.timeScale is 0.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int lastStepFrame;
        internal double resumeTime;
        internal bool atEndOfFrame;
        internal Coroutine waitingFor;

        internal Coroutine()
        {
        }
    }

    internal static class Scheduler
    {
        sealed class InvokeTimer
        {
            public MonoBehaviour owner;
            public string methodName;
            public double dueTime;
            public float repeatRate;
            public bool cancelled;
        }

        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<InvokeTimer> timers = new List<InvokeTimer>();

        internal static void Reset()
        {
            coroutines = new List<Coroutine>();
            timers = new List<InvokeTimer>();
        }

        // Runs the routine at once up to its first yield.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static Coroutine StartByName(MonoBehaviour owner, string methodName, object[] args)
        {
            MethodInfo m = Engine.FindMethod(owner.GetType(), methodName, args == null ? 0 : args.Length);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
            return Start(owner, routine, methodName);
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner && match(c))
                {
                    c.done = true;
                }
            }
        }

        static void Step(Coroutine c)
        {
            c.lastStepFrame = Time.frameCount;
            c.resumeTime = double.NegativeInfinity;
            c.atEndOfFrame = false;
            c.waitingFor = null;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.done)
            {
                c.done = true;
                // A coroutine waiting for this one goes on in the same frame.
                foreach (Coroutine waiter in coroutines.FindAll(w => w.waitingFor == c && !w.done))
                {
                    Step(waiter);
                }
                return;
            }
            object current = c.routine.Current;
            if (current is WaitForSeconds wait)
            {
                c.resumeTime = Time.timeValue + wait.seconds;
            }
            else if (current is WaitForEndOfFrame)
            {
                c.atEndOfFrame = true;
            }
            else if (current is Coroutine inner)
            {
                c.waitingFor = inner;
            }
            else if (current is IEnumerator nested)
            {
                c.waitingFor = Start(c.owner, nested, null);
            }
        }

        // After Update: resumes those waiting for the next frame, a time or another coroutine.
        internal static void RunFramePass()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && !c.atEndOfFrame && c.lastStepFrame != Time.frameCount
                    && (c.waitingFor == null || c.waitingFor.done) && Time.Reached(c.resumeTime))
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void RunEndOfFramePass()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.atEndOfFrame)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            timers.Add(new InvokeTimer { owner = owner, methodName = methodName, dueTime = Time.timeValue + time, repeatRate = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeTimer t in timers)
            {
                if (t.owner == (object)owner && (methodName == null || t.methodName == methodName))
                {
                    t.cancelled = true;
                }
            }
        }

        internal static void RunInvokes()
        {
            foreach (InvokeTimer t in timers.ToArray())
            {
                if (t.cancelled || !Time.Reached(t.dueTime))
                {
                    continue;
                }
                t.cancelled = t.repeatRate <= 0f || t.owner.destroyed;
                t.dueTime += t.repeatRate;
                if (!t.owner.destroyed)
                {
                    Engine.CallMethod(t.owner, t.methodName, null, true);
                }
            }
            timers.RemoveAll(t => t.cancelled);
        }
    }
}
