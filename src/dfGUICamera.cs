/*
 * Caches the attached camera on Awake, sets it up for drawing the user interface in Start, and
 * before each cull publishes its camera-to-world matrix as the global shader matrix _Camera2World.
 */
using System;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
[RequireComponent( typeof( Camera ) )]
[AddComponentMenu( "Daikon Forge/User Interface/GUI Camera" )]
public class dfGUICamera : MonoBehaviour
{
    private Camera cam = null;

    public void Awake()
    {
        this.cam = camera;
    }

    public void OnEnable()
    {
        return;
    }

    /// <summary>
    /// Initializes the camera for rendering the user interface
    /// </summary>
    public void Start()
    {
        cam.transparencySortMode = TransparencySortMode.Orthographic;
        cam.useOcclusionCulling = false;

        // Clears every rendered layer from the event mask; for example, a culling mask of 0101
        // with an event mask of 0111 leaves 0010.
        cam.eventMask &= ~cam.cullingMask;

    }

    private void OnPreCull()
    {
        if (cam)
        {
            Shader.SetGlobalMatrix("_Camera2World", cam.cameraToWorldMatrix);
        }
    }
}
