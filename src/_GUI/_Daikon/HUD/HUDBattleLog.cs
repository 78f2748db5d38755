/*
 * Shows battle log lines in a recycling scroll list and controls whether the console window is
 * visible. Start hooks ItemAdded and registers the panel with BattleLogger. It then reapplies
 * DisplayBattleLog so the stored visibility takes effect. AddMessage passes lines to the recycle
 * panel, whose ItemAdded callback hands each row its text through HUDBattleLogItem.Setup.
 * OnDestroy unregisters the panel.
 */
using UnityEngine;

using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._GUI._Common;
using GUITween;

namespace _GUI._Daikon.HUD
{
    public class HUDBattleLog : HUDElement
    {
        public dfPanel ConsoleWindow;
        public dfButton ToggleButton;
        [SerializeField]
        private dfScrollPanel scrollpanel;
        [SerializeField]
        private dfRecycleScroll recycleScrollPanel;

        private dfSprite ScrollPanelChild;

        public int maxDisplayedMessages = 20;

        private string lastMessage;

        protected override void Start()
        {
            base.Start();
            recycleScrollPanel.ItemAdded += OnItemAdded;
            Singleton<BattleLogger>.instance.HudBattleLog = this;
            // Assigning the property to itself runs its setter, which now finds this panel and
            // calls DisplayLog or HideLog.
            BattleLogger.DisplayBattleLog = BattleLogger.DisplayBattleLog;
        }

        private void OnDestroy()
        {
            Singleton<BattleLogger>.instance.HudBattleLog = null;
        }

        public void AddMessage(string message)
        {
            // Only a line equal to the previous accepted line is dropped; the sequence A, B, A
            // shows all three.
            if (message == lastMessage)
                return;

            lastMessage = message;

            // maxDisplayedMessages is passed with every add, so changing the field affects later
            // adds.
            recycleScrollPanel.Add(message, maxDisplayedMessages);

            if (ScrollPanelChild == null)
            {
                ScrollPanelChild = recycleScrollPanel.GetComponentInChildren<dfSprite>();
            }
        }

        private void OnItemAdded(dfControl control, int index, object message)
        {
            _GUI._Daikon.Item.HUDBattleLogItem messageObject = control.GetComponent<_GUI._Daikon.Item.HUDBattleLogItem>();
            // The message is converted with as, so a payload that is not a string sets the row's
            // text to null.
            messageObject.Setup(message as string, this);
        }

        public void ToggleConsole()
        {
            if (ConsoleWindow)
            {
                if (ConsoleWindow.IsVisible)
                {
                    HideCombatLogConsole();
                }
                else
                {
                    ShowCombatLogConsole();
                }
            }
            else
            {
                Debug.LogError("Could not toggle combat console. No scrollpanel");
            }
        }

        public void ShowCombatLogConsole()
        {
            if (ConsoleWindow)
            {
                ConsoleWindow.IsVisible = true;
                scrollpanel.IsInteractive = true;
                // Besides toggling visibility, the window is moved to y 42 when shown and to y
                // 4000 when hidden, far from the visible area.
                ConsoleWindow.RelativePosition = new Vector3(ConsoleWindow.RelativePosition.x, 42.0f, ConsoleWindow.RelativePosition.z);
            }
        }

        public void HideCombatLogConsole()
        {
            if (ConsoleWindow)
            {
                ConsoleWindow.IsVisible = false;
                scrollpanel.IsInteractive = false;
                ConsoleWindow.RelativePosition = new Vector3(ConsoleWindow.RelativePosition.x, 4000.0f, ConsoleWindow.RelativePosition.z);
            }
        }

		public void DisplayLog()
        {
            ToggleButton.Show();
            ShowCombatLogConsole();
        }

		public void HideLog()
        {
            ToggleButton.Hide();            
            HideCombatLogConsole();
        }
    }
}
