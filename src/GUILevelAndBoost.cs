using Assets._Controllable._EntityPreferences;
using UnityEngine;

/// <summary>The level badge beside a hero's bar and the ring of the harmful effect on it, draining as it wears off.</summary>
public class GUILevelAndBoost : MonoBehaviour
{
    public int Level { get; private set; }

    public BoostType EffectType { get; private set; }

    public float EffectProgress { get; private set; }

    public void SetLevel(int level)
    {
        Level = level;
    }

    public void SetEffectProgress(BoostType type, float progress)
    {
        EffectType = type;
        EffectProgress = progress;
    }
}
