// Stand-in for the engine's coroutines and yield instructions (UnityEngine): Coroutine, WaitForSeconds,
// WaitForSecondsRealtime, WaitForFixedUpdate, WaitForEndOfFrame, WaitUntil, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int yieldFrame;
        internal double resumeAt;
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    internal enum CoroutinePhase { Fixed, Update, EndOfFrame }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        sealed class Invocation { public MonoBehaviour owner; public string method; public double due; public float repeat; }
        static readonly List<Invocation> invokes = new List<Invocation>();

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (Object.IsNull(mb) || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb?.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine up to its next yield and records what it waits for.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (Object.IsNull(co.owner) || co.owner.dying) { co.done = true; return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.owner); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.resumeAt = Time.timeAsDouble + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, CoroutinePhase phase)
        {
            switch (co.wait)
            {
                case Coroutine other: return other.done;
                case WaitForFixedUpdate _: return phase == CoroutinePhase.Fixed;
                case WaitForEndOfFrame _: return phase == CoroutinePhase.EndOfFrame;
                case WaitForSeconds _: return phase == CoroutinePhase.Update && Time.frameCount > co.yieldFrame && Time.timeAsDouble >= co.resumeAt - 1e-5;
                case CustomYieldInstruction c:
                    if (phase != CoroutinePhase.Update || Time.frameCount <= co.yieldFrame) return false;
                    try { return !c.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e, co.owner); co.done = true; return false; }
                default: return phase == CoroutinePhase.Update && Time.frameCount > co.yieldFrame;
            }
        }

        internal static void RunPhase(CoroutinePhase phase)
        {
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (Object.IsNull(co.owner) || co.owner.dying) { co.done = true; continue; }
                if (Ready(co, phase) && !co.done) { co.wait = null; Advance(co); }
            }
            running.RemoveAll(c => c.done);
            if (phase == CoroutinePhase.Update) RunInvokes();
        }

        internal static void Stop(MonoBehaviour mb, Coroutine co)
        {
            if (co != null && co.owner == mb) co.done = true;
        }
        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (var co in running) if (co.owner == (object)mb) co.done = true;
        }
        internal static void StopAllOn(GameObject go)
        {
            foreach (var co in running) if (!ReferenceEquals(co.owner, null) && co.owner.owner == (object)go) co.done = true;
            invokes.RemoveAll(i => i.owner.owner == (object)go);
        }

        // ---- Invoke ----

        static void RunInvokes()
        {
            if (invokes.Count == 0) return;
            foreach (var inv in invokes.ToArray())
            {
                if (Object.IsNull(inv.owner)) { invokes.Remove(inv); continue; }
                // A due invoke is held back here while its behaviour is disabled or inactive and
                // fires once that changes; Unity keeps calling Invoke targets on a disabled
                // behaviour.
                if (Time.timeAsDouble + 1e-5 < inv.due || !inv.owner.isActiveAndEnabled) continue;
                if (inv.repeat > 0f) inv.due += inv.repeat; else invokes.Remove(inv);
                MessageDispatch.Call(inv.owner, inv.method);
            }
        }
    }
}
