namespace _GUI._Daikon.HUD
{
    /// <summary>The HUD toggle that makes the camera follow the player's hero.</summary>
    public class HUDToggleCamera : Singleton<HUDToggleCamera>
    {
        public bool Checked { get; set; }
    }
}
