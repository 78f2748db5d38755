// Stand-in for the Unity engine: the coroutine handle and the yield instructions
// (the scheduling itself is in EngineLoop).
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Time, EndOfFrame, Custom, Child }

        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal bool _done;
        internal Wait _wait;
        internal int _waitFrame;
        internal float _waitTime;
        internal CustomYieldInstruction _waitCustom;
        internal Coroutine _waitChild;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }
}
