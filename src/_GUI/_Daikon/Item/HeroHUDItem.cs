/*
 * Extends the entity HUD bar for heroes with a mana bar, a level and status-effect display, and a
 * colored player name. Assigning Hero sets the mana bar colors from the hero's energy type and
 * subscribes to its controller's boost events, which OnDestroy unsubscribes again. A received
 * debuff is stored with its start time, and Update counts its indicator down. Update also eases
 * the mana bar's background layer toward the current value.
 */
namespace _GUI._Daikon.Item
{
    using System.Collections;

    using Assets._Controllable._EntityPreferences;
    using Assets._Controllable.BasicEntity;
    using Assets._Network.SpecialPlayerInput;

    using UnityEngine;

    public class HeroHUDItem : EntityHUDItem
    {
        public SpriteText playerName;

        public GUILevelAndBoost levelAndBoost;

        private string level;

        private Assets._Client.Team team;

        private IHeroControllable playerHero;

        private EntityBoost currentBoost;
        private float boostStartTime;

        public override float MaxHP
        {
            get
            {
                return base.MaxHP;
            }

            set
            {
                base.MaxHP = value;

                // One split per 50 HP above 100: 400 max HP gives floor(300/50) = 6, 100 gives 0,
                // and 80 gives floor(-0.4) = -1.
                int splitLevel = Mathf.FloorToInt((value - 100f) / 50f);
                progressBar.SetSplitLevel(splitLevel);
            }
        }

        public float MP
        {
            get
            {
                return progressBar.GetProgress(1);
            }

            set
            {
                // Moves only the foreground and keeps the background, which Update then eases
                // toward it; SetMP moves both at once.
                progressBar.SetProgress(1, value, progressBar.GetBcgProgress(1));
            }
        }

        public void SetMP(float mp)
        {
            progressBar.SetProgress(1, mp, mp);
        }

        public string Level
        {
            get
            {
                return this.level == null ? string.Empty : this.level;
            }

            set
            {
                if (this.level != value)
                {
                    this.level = value;
                    // The value must parse as an integer; it is parsed only when it differs from
                    // the stored string.
                    this.levelAndBoost.SetLevel(int.Parse(value));
                }
            }
        }

        public void SetEffectProgress(BoostType type, float progress)
        {
            this.levelAndBoost.SetEffectProgress(type, progress);
        }

        public Assets._Client.Team Team
        {
            get
            {
                return this.team;
            }

            set
            {
                this.team = value;
            }
        }

        public IHeroControllable Hero
        {
            get
            {
                return this.playerHero;
            }

            set
            {
                this.playerHero = value;
                this.SetEnergyType(this.playerHero.SkillEnergyType);
                this.playerHero.Controller.onBoostRecieve += OnBoostRecieve;
            }
        }

        private void OnDestroy()
        {
            this.playerHero.Controller.onBoostRecieve -= OnBoostRecieve;
        }

        private void OnBoostRecieve(EntityBoost boost)
        {
            // Boosts the hero applied itself are ignored.
            if (boost.Owner == this.Hero)
            {
                return;
            }

            // Tracks Blind, Confusion, Disarm and Bleeding only with positive values, MSpeed only
            // when negative, and Stunned or Silenced regardless of value; a newly tracked boost
            // replaces the previous one and restarts the indicator at full.
            if ((boost.type == BoostType.Blind || boost.type == BoostType.Confusion || boost.type == BoostType.Disarm || boost.type == BoostType.Bleeding) && boost.val > 0f
                || (boost.type == BoostType.MSpeed && boost.val < 0f)
                || (boost.type == BoostType.Stunned || boost.type == BoostType.Silenced))
            {
                this.currentBoost = boost;
                this.boostStartTime = Time.time;
                SetEffectProgress(boost.type, 1f);
            }
        }

        public string PlayerName
        {
            get
            {
                return this.playerName.Text;
            }

            set
            {
                this.playerName.Text = value;
            }
        }

        public Color PlayerNameColor
        {
            set
            {
                this.playerName.color = value;
            }
        }

        public void SetEnergyType(EnergyType energy)
        {
            Color colorBar = EnergyColors.GetColor(energy, 1f);
            // The background color comes from the same energy type at factor 1.5 instead of 1.
            Color colorBcg = EnergyColors.GetColor(energy, 1.5f);
            this.progressBar.SetColors(1, colorBar, colorBcg);
        }

        public override bool IsEnemy
        {
            get
            {
                return base.IsEnemy;
            }

            set
            {
                base.IsEnemy = value;
                // Enemies take the east color, everyone else the west color.
                this.playerName.color = value ? Entity.eastColor : Entity.westColor;
            }
        }

        protected override void Update()
        {
            base.Update();


            float mp = this.MP;
            float mpBcg = this.progressBar.GetBcgProgress(1);
            if (mp != mpBcg)
            {
                // Closes 1.5 times deltaTime of the gap each frame: with background 1.0, mana 0.5
                // and deltaTime 0.02, the background moves to 0.985.
                this.progressBar.SetProgress(1, mp, Mathf.Lerp(mpBcg, mp, Time.deltaTime * 1.5f));
            }

            if (this.currentBoost != null)
            {
                if (this.boostStartTime + this.currentBoost.activeTime > Time.time)
                {
                    // Counts down from 1 to 0 over activeTime: with activeTime 4 and 1 second
                    // elapsed this sets 0.75; once expired it sets 0 and drops the boost.
                    this.SetEffectProgress(this.currentBoost.type, 1f - (Time.time - boostStartTime) / this.currentBoost.activeTime);
                }
                else
                {
                    this.SetEffectProgress(this.currentBoost.type, 0f);
                    this.currentBoost = null;
                }
            }
        }

        public void TestZOrder()
        {
            // Pushes the item 10 units back on z, then the coroutine brings it forward 1 unit per
            // second for 20 seconds, ending 10 units ahead of where it started.
            this.transform.position -= new Vector3(0, 0, 10);
            this.StartCoroutine(TestZOrderCoroutine());
        }

        private IEnumerator TestZOrderCoroutine()
        {
            for (int i = 0; i < 20; ++i)
            {
                yield return new WaitForSeconds(1f);
                this.transform.position += new Vector3(0, 0, 1);
            }
        }
    }
}
