/*
 * Shows a log entry as a killer icon and a target icon; Init copies the two given textures onto
 * the two sprites.
 */
namespace _GUI._Daikon.HUD.Item
{
    using Assets._Manager;

    using UnityEngine;

    public class LogHUDItem : MonoBehaviour
    {
        public dfTextureSprite killerIcon;

        public dfTextureSprite targetIcon;
        
        public void Init(Texture2D killerIcon, Texture2D targetIcon)
        {
            this.killerIcon.Texture = killerIcon;
            this.targetIcon.Texture = targetIcon;
        }
    }
}
