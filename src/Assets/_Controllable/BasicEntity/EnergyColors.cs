/*
 * Maps each energy type to a base colour and scales it by a factor for that energy's bar. GetColor
 * indexes the colour table by the enum's integer value, so the table order must follow the
 * EnergyType order. GetColor32 converts the same result.
 */
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
    /// <summary>What a hero's skills cost.</summary>
    public enum EnergyType
    {
        Mana,
        Stamina,
        Focus,
        Rage,
        Leadership
    }

    /// <summary>The colour of each energy's bar, brightened (or darkened) by a factor.</summary>
    public static class EnergyColors
    {
        private static readonly Color[] _colors =
        {
            new Color(0.2f, 0.4f, 1f), new Color(1f, 0.85f, 0.2f), new Color(0.3f, 0.9f, 0.3f), new Color(0.9f, 0.2f, 0.1f), new Color(0.7f, 0.3f, 0.9f)
        };

        public static Color GetColor(EnergyType energy, float factor)
        {
            Color color = _colors[(int)energy];
            // Each channel is scaled and clamped to 0..1, and alpha is 1: a factor of 2 on (0.2,
            // 0.4, 1) gives (0.4, 0.8, 1).
            return new Color(Mathf.Clamp01(color.r * factor), Mathf.Clamp01(color.g * factor), Mathf.Clamp01(color.b * factor));
        }

        public static Color32 GetColor32(EnergyType energy, float factor)
        {
            return GetColor(energy, factor);
        }
    }
}
