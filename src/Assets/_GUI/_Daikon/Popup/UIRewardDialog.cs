/*
 * Awake sets the static instance and wires the close button. Callers fill in the levels, avatars
 * and bars; each progress-bar setup records the bar's tweens and starts a coroutine that plays
 * them one after another. ProgressBarsFillupTime grows to the longest total tween length of any
 * bar, so callers know how long the fill lasts. RevealItems stops those coroutines and jumps each
 * bar to its last tween's end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Core;
using Assets.Daikon_Forge.Tweening.Scripts;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Assets._GUI._Daikon.Popup
{
    /// <summary>
    /// The end-of-match reward window: the account, character and rank levels with their avatars,
    /// and their progress bars filling through the tweens given (one per level gained). Closing it
    /// raises onRewardsClosed.
    /// </summary>
    public class UIRewardDialog : UIElement
    {
        /// <summary>
        /// Points to the last dialog that woke; a later instance overwrites it.
        /// </summary>
        public static UIRewardDialog instance;

        public dfLabel accountLevel;
        public dfLabel characterLevel;
        public dfLabel rankLevel;
        public dfTextureSprite accountAvatar;
        public dfTextureSprite characterAvatar;
        public dfTextureSprite rankAvatar;
        public dfProgressBar accountProgress;
        public dfProgressBar characterProgress;
        public dfProgressBar rankProgress;
        public dfButton closeButton;

        /// <summary>
        /// Kept apart from _fills for UpdateRankProgressValueOnTweenEnd; it starts empty, so that
        /// call does nothing before setup.
        /// </summary>
        private List<dfTweenComponentData<float>> _rankTweens = new List<dfTweenComponentData<float>>();

        public event Action onRewardsClosed;

        public Reward Reward { get; private set; }

        public float ProgressBarsFillupTime { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            instance = this;
            // Hides before raising the event, so handlers already see the dialog hidden.
            closeButton.Click += (control, args) =>
            {
                Hide();
                if (onRewardsClosed != null)
                {
                    onRewardsClosed();
                }
            };
        }

        public void Show(Reward reward)
        {
            // The reward is only stored; nothing here reads it to fill the labels or bars.
            Reward = reward;
            Show();
        }

        public void SetAccountLevel(int level)
        {
            accountLevel.Text = level.ToString();
        }

        public void SetCharacterLevel(int level)
        {
            characterLevel.Text = level.ToString();
        }

        public void SetRankLevel(int rank)
        {
            rankLevel.Text = rank.ToString();
        }

        public void SetupAccountAvatar(Texture2D texture)
        {
            accountAvatar.Texture = texture;
        }

        public void SetupCharacterAvatar(Texture2D texture)
        {
            characterAvatar.Texture = texture;
        }

        public void SetupRankAvatar(Texture2D texture)
        {
            rankAvatar.Texture = texture;
        }

        public void SetupAccountProgressBar(List<dfTweenComponentData<float>> tweens)
        {
            Fill(accountProgress, tweens);
        }

        public void SetupCharacterProgressBar(List<dfTweenComponentData<float>> tweens)
        {
            Fill(characterProgress, tweens);
        }

        public void SetupRankProgressBar(List<dfTweenComponentData<float>> tweens)
        {
            // Replaces the list, so a second setup forgets the first list's end value.
            _rankTweens = tweens;
            Fill(rankProgress, tweens);
        }

        public void UpdateRankProgressValueOnTweenEnd()
        {
            if (_rankTweens.Count > 0)
            {
                // Snaps to the last tween's end: tweens 0 to 1 and then 0 to 0.4 leave the bar at
                // 0.4.
                rankProgress.Value = _rankTweens[_rankTweens.Count - 1].EndValue;
            }
        }

        /// <summary>Before a screenshot of the rewards: the bars show their end values at once.</summary>
        public void RevealItems()
        {
            // Stops every coroutine of this component, the bar fills included, before writing the
            // end values, so no running fill overwrites them.
            StopAllCoroutines();
            foreach (KeyValuePair<dfProgressBar, List<dfTweenComponentData<float>>> fill in _fills)
            {
                if (fill.Value.Count > 0)
                {
                    fill.Key.Value = fill.Value[fill.Value.Count - 1].EndValue;
                }
            }
        }

        /// <summary>
        /// Tweens last given to Fill for each bar; a later Fill for the same bar replaces them.
        /// </summary>
        private readonly Dictionary<dfProgressBar, List<dfTweenComponentData<float>>> _fills = new Dictionary<dfProgressBar, List<dfTweenComponentData<float>>>();

        private void Fill(dfProgressBar bar, List<dfTweenComponentData<float>> tweens)
        {
            _fills[bar] = tweens;
            // Never shrinks and is not reset: bars totalling 1.5 and 2 seconds give 2 in either
            // order.
            ProgressBarsFillupTime = Mathf.Max(ProgressBarsFillupTime, tweens.Sum(t => t.Length));
            StartCoroutine(Play(bar, tweens));
        }

        private static IEnumerator Play(dfProgressBar bar, List<dfTweenComponentData<float>> tweens)
        {
            foreach (dfTweenComponentData<float> tween in tweens)
            {
                // Steps by frame time, so the last fraction may stop short of 1 and the line after
                // the loop sets the exact end. A tween of length 0 or less runs no frames and only
                // sets its end.
                for (float time = 0f; time < tween.Length; time += Time.deltaTime)
                {
                    // The fraction runs from 0 to just below 1: a length of 2 at time 0.5 puts the
                    // bar a quarter of the way.
                    bar.Value = Mathf.Lerp(tween.StartValue, tween.EndValue, time / tween.Length);
                    yield return null;
                }
                bar.Value = tween.EndValue;
            }
        }
    }
}
