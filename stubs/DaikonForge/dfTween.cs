// Stand-in for the Daikon Forge GUI library's tweening (dfTweenComponent<T>, dfTweenFloat) and the
// game's dfTweenComponentData<T>. Play() runs the tween over Length seconds of game time in a
// coroutine and raises the game's TweenValueChanged each frame, and with EndValue at the end.
using System;
using System.Collections;
using UnityEngine;

public abstract class dfTweenComponent<T> : MonoBehaviour
{
    private Coroutine _routine;
    private bool _playing;

    public float Length = 1f;
    public T StartValue;
    public T EndValue;

    // The game's copy: raised with the current value.
    public event Action<T> TweenValueChanged;

    public bool IsPlaying
    {
        get { return _playing; }
    }

    public void Play()
    {
        Stop();
        _playing = true;
        Coroutine routine = StartCoroutine(Run());
        if (_playing)
        {
            _routine = routine;
        }
    }

    public void Stop()
    {
        if (_routine != null)
        {
            StopCoroutine(_routine);
            _routine = null;
        }
        _playing = false;
    }

    protected abstract T Evaluate(T start, T end, float time);

    private IEnumerator Run()
    {
        float elapsed = 0f;
        while (elapsed < Length)
        {
            TweenValueChanged?.Invoke(Evaluate(StartValue, EndValue, elapsed / Length));
            yield return null;
            elapsed += Time.deltaTime;
        }
        _routine = null;
        _playing = false;
        TweenValueChanged?.Invoke(EndValue);
    }
}

public class dfTweenFloat : dfTweenComponent<float>
{
    public dfTweenFloat()
    {
        EndValue = 1f;
    }

    protected override float Evaluate(float start, float end, float time)
    {
        return start + (end - start) * time;
    }
}

namespace Assets.Daikon_Forge.Tweening.Scripts
{
    // The game's description of one tween (from, to, over how many seconds).
    public class dfTweenComponentData<T>
    {
        public T StartValue;
        public T EndValue;
        public float Length;
    }
}
