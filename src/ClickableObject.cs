using UnityEngine;

/// <summary>An object of the map the player can click; all clicks can be blocked at once.</summary>
public class ClickableObject : MonoBehaviour
{
    public static bool BlockAllClicks { get; set; }
}
