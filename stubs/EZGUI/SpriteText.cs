// Stand-in for EZ GUI's SpriteText: a text drawn in the world (as over a hero), with its colour.
// It holds them; nothing is drawn.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    public Color color = Color.white;

    public string Text { get; set; } = "";
}
