/*
 * Row component for one battle log line. HUDBattleLog.OnItemAdded calls Setup each time a recycled
 * row receives a message. Setup resets the faded-out flag, keeps the owning panel and puts the
 * text into the label.
 */
using System;
using UnityEngine;

using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets.game;

namespace _GUI._Daikon.Item
{
    public class HUDBattleLogItem : MonoBehaviour
    {
        public dfLabel messageLabel;

        public event Action OnFadeOut;

        private float displayTime = 5f;
        private float transitionTime = 0.5f;

        private Team targetTeam;
        private IEntityControllable targetHero;

        private HUD.HUDBattleLog messageQueue;

        private System.Text.StringBuilder sb = new System.Text.StringBuilder();

        private bool fadedOut = false;

        public void Setup(string message, HUD.HUDBattleLog queue)
        {
            // Rows are reused by the recycle scroll panel, so the flag is reset for each new
            // message.
            fadedOut = false;

            this.messageQueue = queue;

            this.messageLabel.Text = message;
        }
    }
}
