// Part of the stand-in for UnityEngine (plain C#): runs coroutines on Player's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scheduler
    {
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine not started: the game object '" + (owner ? owner.name : "") + "' is inactive.");
                return null;
            }
            Coroutine co = new Coroutine();
            co._owner = owner;
            co._stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine until its next yield that waits.
        static void Advance(Coroutine co)
        {
            while (!co._done)
            {
                IEnumerator top = co._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co._done)
                    return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0)
                    {
                        Finish(co);
                        foreach (Coroutine waiting in s_coroutines.ToArray())
                        {
                            if (waiting._wait == co && !waiting._done)
                                Advance(waiting);
                        }
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    co._stack.Push((IEnumerator)y);
                    continue;
                }
                co._wait = y;
                co._waitFrame = Time.frameCount;
                if (y is WaitForSeconds)
                    co._waitUntil = Time.time + ((WaitForSeconds)y)._seconds;
                else if (y is WaitForEndOfFrame && !(Player.s_inFrame && !Player.s_endOfFrame))
                    co._waitFrame = Time.frameCount + 1;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co._done = true;
            s_coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            object w = co._wait;
            if (w is WaitForEndOfFrame)
                return false;
            if (w is Coroutine)
                return ((Coroutine)w)._done;
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            if (Time.frameCount <= co._waitFrame)
                return false;
            return !(w is WaitForSeconds) || Time.time >= co._waitUntil;
        }

        // The coroutine phase of a frame, after Update: due coroutines resume.
        internal static void RunFrame()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (!co._done && Ready(co))
                    Advance(co);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (!co._done && co._wait is WaitForEndOfFrame && Time.frameCount >= co._waitFrame)
                    Advance(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (ReferenceEquals(co._owner, owner))
                    Finish(co);
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_coroutines)
                co._done = true;
            s_coroutines.Clear();
        }
    }
}
