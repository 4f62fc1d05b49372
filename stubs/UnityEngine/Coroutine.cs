// Stand-in for the Unity engine (UnityEngine): coroutines and their yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction { internal bool done; }

    // A running coroutine: a stack of nested enumerators and what the top one waits for.
    internal sealed class Routine
    {
        internal readonly IEnumerator root;
        internal readonly Coroutine handle = new Coroutine();
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        float until;
        int frame, phase; // when it yielded: frame and phase (0 normal, 1 end of frame)

        internal Routine(IEnumerator e) { root = e; stack.Push(e); }

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame && (frame < Time.frameCount || phase == 0);
            if (endOfFrame || frame >= Time.frameCount) return false;
            return wait is Coroutine c ? c.done : Time.time >= until;
        }

        internal void Step()
        {
            while (!handle.done)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) handle.done = true;
                    continue;
                }
                if (top.Current is IEnumerator inner) { stack.Push(inner); continue; }
                wait = top.Current;
                until = wait is WaitForSeconds w ? Time.time + w.seconds : 0;
                frame = Time.frameCount;
                phase = Engine.EndOfFrame ? 1 : 0;
                return;
            }
        }
    }
}
