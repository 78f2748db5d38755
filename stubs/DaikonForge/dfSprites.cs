// Stand-in for the Daikon Forge GUI library (DFGUI): sprites (atlas sprite, radial sprite, texture
// sprite) and the assets they name (dfAtlas, dfFontBase/dfFont). They hold values; nothing is drawn.
using UnityEngine;

public enum dfSpriteFlip
{
    None = 0,
    FlipHorizontal = 1,
    FlipVertical = 2
}

public class dfAtlas : MonoBehaviour
{
}

public abstract class dfFontBase : MonoBehaviour
{
}

public class dfFont : dfFontBase
{
}

public class dfSprite : dfControl
{
    private float _fillAmount = 1f;

    public string SpriteName { get; set; }
    public dfSpriteFlip Flip { get; set; }

    // Kept between 0 and 1.
    public float FillAmount
    {
        get { return _fillAmount; }
        set { _fillAmount = Mathf.Clamp01(value); }
    }
}

public class dfRadialSprite : dfSprite
{
}

public class dfTextureSprite : dfControl
{
    public Texture Texture { get; set; }
    public Material Material { get; set; }

    // The material drawn with; as nothing is drawn, the assigned material itself.
    public Material RenderMaterial
    {
        get { return Material; }
    }
}
