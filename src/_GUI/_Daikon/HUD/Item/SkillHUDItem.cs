/*
 * Drives one skill button in the HUD: icon, level number, a radial cooldown overlay with a
 * countdown label, an out-of-mana overlay with a mana label, and queue and target markers.
 * Cooldown and Activable share the same overlay, so whichever is set last decides whether it
 * shows, and IsOOM only raises its own overlay while that cooldown overlay is hidden. Awake caches
 * the icon's material before IsActive can grey the icon out, because greying out reuses that
 * cached material with a different shader. The setters compare against cached state to skip
 * redundant UI changes.
 */
namespace _GUI._Daikon.HUD.Item
{
    using Assets._Manager;
    using UnityEngine;

    public class SkillHUDItem : MonoBehaviour
    {
        public SkillHUDItemType type;

        public Shader shaderInactive;

        /// <summary>
        /// Cached in Awake from the icon's render material, or from its plain material if there is
        /// none; IsActive assigns it back and overwrites its shader when the skill goes inactive.
        /// </summary>
        private Material materialInactive;

        public dfTextureSprite icon;

        public dfButton iconButton;

        public dfLabel level;

        public dfButton target;

        public dfButton queue;

        public dfButton plus;

        public dfTextureSprite plusTutorialSupport;

        public GameObject plusParticles;

        public dfRadialSprite cooldown;

        public dfLabel cooldownLabel;

        private Skill skill;

        private float cooldownFill;

        private int cooldownCount;

        public dfSprite oom;

        public dfLabel oomLabel;
        private int mana;
        private bool isOOM;

        private bool isActive;

        public dfSprite controllerIcon;

        private int levelValue;

        /// <summary>
        /// -1 until a caller assigns a slot index.
        /// </summary>
        private int slot = -1;

        private bool activable = true;

        public void Start()
        {
            if (controllerIcon != null)
            {
                // The controller hint is decided once at start, from the input type at that
                // moment.
                if (InputManager.InputType == InputType.Pad)
                {
                    controllerIcon.Show();
                }
                else
                {
                    controllerIcon.Hide();
                }
            }
        }

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }

            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;

                    if (this.icon == null)
                    {
                        return;
                    }

                    // Active removes the assigned material; inactive puts back the cached one with
                    // shaderInactive applied to it.
                    if (this.isActive)
                    { 
                        this.icon.Material = null;
                    }
                    else if (this.icon)
                    {
                        this.icon.Material = materialInactive;
                        if (icon.Material != null)
                        {
                            icon.Material.shader = this.shaderInactive;
                        }
                    }
                }
            }
        }

        public Skill Skill
        {
            get
            {
                return this.skill;
            }
            set
            {
                this.skill = value;
            }
        }

        public Texture Icon
        {
            get
            {
                return this.icon.Texture;
            }

            set
            {
                this.icon.Texture = value;
            }
        }

        public Shader Shader
        {
            set
            {
                // Prefers the render material when the sprite has one, the same choice Awake makes
                // when caching.
                if (this.icon.RenderMaterial != null)
                {
                    this.icon.RenderMaterial.shader = value;
                }
                else
                {
                    this.icon.Material.shader = value;
                }
            }
        }

        public void SetLevel(int lvl, bool effect)
        {
            // Only a changed value rewrites the label.
            if (this.levelValue != lvl)
            {
                this.levelValue = lvl;
                this.level.Text = this.levelValue.ToString();
            }
        }

        public float Cooldown
        {
            get
            {
                return this.cooldownFill;
            }
            set
            {
                this.cooldownFill = value;

                // Exactly 0 hides the overlay and its label; any other value, negatives included,
                // shows them and is passed straight to FillAmount, so 0.25 sets the fill to 0.25.
                if (this.cooldownFill == 0f)
                {
                    if (cooldown.gameObject.activeSelf)
                    {
                        cooldown.gameObject.SetActive(false);
                        cooldownLabel.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!cooldown.gameObject.activeSelf)
                    {
                        cooldown.gameObject.SetActive(true);
                        cooldownLabel.gameObject.SetActive(true);
                    }

                    cooldown.FillAmount = this.cooldownFill;
                }
            }
        }

        public bool Activable
        {
            get
            {
                return activable;
            }
            set
            {
                if (value == activable)
                    return;
                activable = value;
                // Not activable shows the overlay with a full fill; becoming activable hides it
                // even if a cooldown is still running, until the next Cooldown set shows it again.
                if (activable)
                {
                    if (cooldown.gameObject.activeSelf)
                    {
                        cooldown.gameObject.SetActive(false);
                        cooldownLabel.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!cooldown.gameObject.activeSelf)
                    {
                        cooldown.gameObject.SetActive(true);
                        cooldownLabel.gameObject.SetActive(true);
                    }

                    cooldown.FillAmount = 1;
                }
            }
        }

        public int CooldownCount
        {
            get
            {
                return this.cooldownCount;
            }
            set
            {
                this.cooldownCount = value;
                // The count goes to the label unchanged and is separate from the radial fill that
                // Cooldown sets.
                this.cooldownLabel.Text = this.cooldownCount.ToString();
            }
        }

        public bool IsOOM
        {
            get
            {
                return this.isOOM;
            }

            set
            {
                this.isOOM = value;

                if (this.oom != null)
                {
                    // Shown only when it is not already up and no cooldown overlay is visible, so
                    // the cooldown overlay takes priority; once shown it stays until IsOOM becomes
                    // false, even if a cooldown appears later.
                    if (this.isOOM && (!oom.gameObject.activeSelf && !cooldown.gameObject.activeSelf))
                    {
                        this.oom.gameObject.SetActive(true);
                        this.oomLabel.gameObject.SetActive(true);
                    }

                    if (!this.isOOM && oom.gameObject.activeSelf)
                    {
                        this.oom.gameObject.SetActive(false);
                        this.oomLabel.gameObject.SetActive(false);
                    }
                }
            }
        }

        public int Mana
        {
            get
            {
                return this.mana;
            }

            set
            {
                this.mana = value;
                // The mana figure is written into the out-of-mana overlay's label.
                this.oomLabel.Text = this.mana.ToString();
            }
        }

        public dfButton Plus
        {
            get
            {
                return this.plus;
            }
        }

        public int Slot
        {
            get
            {
                return this.slot;
            }
            set
            {
                this.slot = value;
            }
        }

        public dfButton Target
        {
            get
            {
                return this.target;
            }
        }

        public bool isQueued
        {
            // These markers are plain visibility toggles, so their state lives in the buttons
            // rather than in fields.
            get { return queue.IsVisible; }
            set { queue.IsVisible = value; }
        }

        public bool isTarget
        {
            get { return target.IsVisible; }
            set { target.IsVisible = value; }
        }

        private void Awake()
        {
            // Makes sure the out-of-mana overlay starts hidden when one is assigned.
            IsOOM = false;
            if (icon && icon.RenderMaterial)
            {
                materialInactive = icon.RenderMaterial;
            }
            else if (icon)
            {
                materialInactive = icon.Material;
            }
            // Starts active, so the first IsActive = false applies the inactive material.
            IsActive = true;
        }
    }
}
