using UnityEngine;

/// <summary>Grabs the camera's picture for menu backgrounds; nothing is drawn here, so it holds nothing.</summary>
public class CameraScreenGrabber : MonoBehaviour
{
}
