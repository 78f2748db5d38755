using UnityEngine;

/// <summary>
/// A hero's bar in the world: per channel (0 life, 1 mana) a fill and a trailing background fill
/// with their colours, and the split level of its life marks. Nothing is drawn.
/// </summary>
public class GUIHeroProgressBar : MonoBehaviour
{
    private readonly float[] _progress = new float[2];
    private readonly float[] _bcgProgress = new float[2];
    private readonly Color[] _colors = new Color[2];
    private readonly Color[] _bcgColors = new Color[2];

    public int SplitLevel { get; private set; }

    public float GetProgress(int channel)
    {
        return _progress[channel];
    }

    public float GetBcgProgress(int channel)
    {
        return _bcgProgress[channel];
    }

    public void SetProgress(int channel, float progress, float bcgProgress)
    {
        _progress[channel] = Mathf.Clamp01(progress);
        _bcgProgress[channel] = Mathf.Clamp01(bcgProgress);
    }

    public void SetColors(int channel, Color bar, Color bcg)
    {
        _colors[channel] = bar;
        _bcgColors[channel] = bcg;
    }

    public void SetSplitLevel(int level)
    {
        SplitLevel = level;
    }
}
