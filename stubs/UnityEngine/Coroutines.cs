// Stand-in for the Unity engine's coroutines and yield instructions (Coroutine, WaitForSeconds,
// WaitUntil, WaitForEndOfFrame, AsyncOperation), run by EngineHost frame by frame on game time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Unlike Unity, where WaitUntil derives from CustomYieldInstruction and exposes keepWaiting,
    /// this one derives from nothing and only holds the predicate that Coroutine.Ready checks.
    /// </summary>
    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action work;
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> Running = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        object wait;
        int waitFrame;
        double resumeAt;
        bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // Runs the iterator up to its next yield; an exception ends the coroutine.
        internal void Step()
        {
            try
            {
                if (!routine.MoveNext()) { Finish(); return; }
                wait = routine.Current;
            }
            catch (Exception e) { EngineHost.Report(e); Finish(); return; }
            waitFrame = EngineHost.frame;
            if (wait is WaitForSeconds s) resumeAt = EngineHost.now + s.seconds;
        }

        internal void Stop()
        {
            done = true;
            Running.Remove(this);
        }

        // A coroutine waiting on this one resumes as soon as it ends.
        void Finish()
        {
            Stop();
            foreach (Coroutine c in Running.ToArray())
                if (c.wait == this && !c.done) c.Step();
        }

        bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (wait is Coroutine c) return c.done;
            if (EngineHost.frame <= waitFrame) return false;
            return wait switch
            {
                WaitForSeconds => EngineHost.now >= resumeAt - 1e-9,
                WaitUntil u => u.predicate(),
                AsyncOperation a => a.isDone,
                _ => true, // null, a bool, a WWW or a finished web request: the next frame
            };
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in Running.ToArray())
            {
                if (c.done) continue;
                bool ready;
                try { ready = c.Ready(endOfFrame); }
                catch (Exception e) { EngineHost.Report(e); c.Finish(); continue; }
                if (ready) c.Step();
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in Running.ToArray())
                if (c.owner == owner) c.Stop();
        }
    }
}
