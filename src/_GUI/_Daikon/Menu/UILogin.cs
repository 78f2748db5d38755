/*
 * Login screen controller that shows a mobile panel where the player types a name, and passes a
 * non-empty name to the LoginState taken in Initialize when OK is pressed. Escape or pad back on
 * this screen reaches ToggleQuitGame through UIMenuNavigation, which opens a quit confirmation
 * popup.
 */
using Assets._GUI._Daikon.Popup;
using _GUI._Daikon.Core;
using _GUI._Daikon.Popup;
using Assets;
using dfTools._UIAssistant;
using UnityEngine;
using System.Collections;
using Matchmaking;
using Assets.ServiceEngine.ServerEngine;
using Assets._Manager;
using LinqTools;
using _UI;
using _GUI._Daikon.Menu.MainMenu;
using Assets._OutGame;
using Assets.Scripts._Debug;

namespace _GUI._Daikon.Menu
{
    public class UILogin : UIMenu
    {
        public static UILogin instance;

        public dfPanel panelMobile;

        public dfTextbox textFieldUsernameMobile;

        public dfButton buttonOK;

        private string _username;

        private string _udid;

        private LoginState _loginState;

        private bool textReset;

        protected override void Awake()
        {
            base.Awake();
            instance = this;

            // Pre-fills a random default name. Unity's int range excludes its upper bound and the
            // format pads to seven digits, so 9999 becomes "Player0009999".
            textFieldUsernameMobile.Text = "Player" + Random.Range(9999, 9999999).ToString("0000000");
            // The selection highlight stays transparent until the first text change turns it faint
            // white; textReset is set once and never cleared.
            textFieldUsernameMobile.SelectionBackgroundColor = new Color(0, 0, 0, 0);
            textFieldUsernameMobile.TextChanged += TextFieldUsernameMobileOnTextChanged;
        }

        private void TextFieldUsernameMobileOnTextChanged(dfControl control, string value)
        {
            if (!textReset)
            {
                textReset = true;
                textFieldUsernameMobile.SelectionBackgroundColor = new Color(1, 1, 1, 0.2f);
            }

        }

        private void OnDestroy()
        {
            instance = null;
            textFieldUsernameMobile.TextChanged -= TextFieldUsernameMobileOnTextChanged;
        }

        public override void Initialize()
        {
            base.Initialize();
            // OnOK relies on this cast giving a LoginState; the as-cast yields null for any other
            // state type.
            _loginState = GameState as LoginState;
        }

        public void ShowPanelMobile()
        {
            panelMobile.Show();
            FocusButtonOK();
        }

        void FocusButtonOK()
        {
            StartCoroutine(FocusControl(buttonOK));
        }

        IEnumerator FocusControl(dfControl control)
        {
            // Focus is put off until the end of the current frame instead of being applied during
            // the show call.
            yield return new WaitForEndOfFrame();
            control.Focus();
        }


        public override void Hide()
        {
            panelMobile.Hide();
            base.Hide();
        }

        public void OnOK(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Empty or null names are ignored, so nothing is submitted.
            if (textFieldUsernameMobile.Text.IsEmptyOrNull()) return;
            _loginState.SetPlayerName(textFieldUsernameMobile.Text);
        }

        public void OnEULAClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            Application.OpenURL("http://www.game-portal.example/twba/EULAandroid");
        }

        #region QuitGame

        public void ToggleQuitGame()
        {
            // Acts only while the login screen is visible and no popup is open, so repeated back
            // presses don't stack prompts. Button 0 quits the app and button 1 has no handler.
            if (IsVisible && !UIPopup.instance.IsVisible)
            {
                var confirmationButtons = new UIDialog.OnButtonClick[2];
                confirmationButtons[0] += OnYesClick;
                confirmationButtons[1] = null;
                UIPopup.instance.Show(UIPopup.PopupType.DO_YOU_WANT_TO_QUIT, confirmationButtons, FocusButtonOK, false, false);
            }
        }

        public void OnYesClick()
        {
            Application.Quit();
        }
        #endregion
    }
}
