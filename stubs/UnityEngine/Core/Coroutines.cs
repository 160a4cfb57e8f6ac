// Stand-in for UnityEngine.Coroutine and the yield instructions (engine): WaitForSeconds, WaitForSecondsRealtime, WaitUntil, AsyncOperation...
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_End = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_End < 0) m_End = Time.s_Unscaled + waitTime;
                if (Time.s_Unscaled + 1e-5 < m_End) return true;
                m_End = -1; return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone => m_Done;
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Unity's AsyncOperation also has progress and priority, and calls a completed handler
        /// added after the operation finished at once; here such a handler is called only if
        /// Complete runs again.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { m_Done = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, Custom, Routine, Operation, EndOfFrame }
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_Frame;
        internal double m_Until;
        internal object m_On;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    /// <summary>Runs coroutines: to the first yield at once, then once per frame after Update.</summary>
    internal static class Scheduler
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c); s_All.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Owner.m_Coroutines.Remove(c); s_All.Remove(c);
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            foreach (var w in c.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Routine && w.m_On == c) Advance(w);
            c.m_Waiters.Clear();
        }

        static void Advance(Coroutine c)
        {
            Run(c);
            // As in the engine, routines resume in the order they last yielded.
            if (!c.m_Done && s_All.Remove(c)) s_All.Add(c);
        }

        static void Run(Coroutine c)
        {
            c.m_Wait = Coroutine.Wait.None; c.m_On = null;
            c.m_Frame = Time.frameCount + 1;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                var e = c.m_Stack.Peek();
                object y;
                try
                {
                    if (!e.MoveNext()) { if (!c.m_Done) c.m_Stack.Pop(); continue; }
                    if (c.m_Done) return;
                    y = e.Current;
                    if (y is CustomYieldInstruction ci && !ci.keepWaiting) continue;
                }
                catch (Exception ex) { Debug.LogException(ex); Stop(c); return; }
                switch (y)
                {
                    case null: c.m_Wait = Coroutine.Wait.Frame; return;
                    case WaitForSeconds w: c.m_Wait = Coroutine.Wait.Seconds; c.m_Until = Time.s_Time + w.m_Seconds; return;
                    case CustomYieldInstruction ci: c.m_Wait = Coroutine.Wait.Custom; c.m_On = ci; return;
                    case Coroutine co:
                        if (co.m_Done) continue;
                        c.m_Wait = Coroutine.Wait.Routine; c.m_On = co; co.m_Waiters.Add(c); return;
                    case AsyncOperation op: c.m_Wait = Coroutine.Wait.Operation; c.m_On = op; return;
                    case WaitForEndOfFrame _: c.m_Wait = Coroutine.Wait.EndOfFrame; return;
                    case IEnumerator nested: c.m_Stack.Push(nested); continue;
                    default: c.m_Wait = Coroutine.Wait.Frame; return;
                }
            }
        }

        /// <summary>One pass over the running coroutines (endOfFrame: only those waiting for the end of the frame).</summary>
        internal static void Tick(bool endOfFrame)
        {
            foreach (var c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed) { Stop(c); continue; }
                bool ready;
                try
                {
                    ready = endOfFrame ? c.m_Wait == Coroutine.Wait.EndOfFrame : Time.frameCount >= c.m_Frame && c.m_Wait switch
                    {
                        Coroutine.Wait.Frame => true,
                        Coroutine.Wait.Seconds => Time.s_Time + 1e-5 >= c.m_Until,
                        Coroutine.Wait.Custom => !((CustomYieldInstruction)c.m_On).keepWaiting,
                        Coroutine.Wait.Operation => ((AsyncOperation)c.m_On).isDone,
                        _ => false
                    };
                }
                catch (Exception ex) { Debug.LogException(ex); Stop(c); continue; }
                if (ready) Advance(c);
            }
        }

        internal static void Clear() { s_All.Clear(); }
    }
}
