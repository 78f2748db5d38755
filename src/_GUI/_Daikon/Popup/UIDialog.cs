/*
 * Awake links each button to OnButton with its index. Show turns the dialog type into a button
 * count and calls Open, which stores the callbacks, sets the text, hides unneeded buttons and
 * shows the window. Subclasses call Open directly with their own count and close callback.
 */
using System.Collections.Generic;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Popup
{
    /// <summary>
    /// A modal window with a text and up to two buttons: button i calls buttons[i] (null just
    /// closes), then the window closes and calls its close callback.
    /// </summary>
    public class UIDialog : UIElement
    {
        public delegate void OnButtonClick();

        public enum DialogType
        {
            OK,
            OneOkButton,
            YES_NO,
            CANCEL_OK,
            LOADING
        }

        public static UIDialog instance;

        public dfLabel Text;

        public List<dfButton> Buttons = new List<dfButton>();

        private OnButtonClick[] _onClicks;

        private OnButtonClick _onClose;

        protected override void Awake()
        {
            base.Awake();
            // Only the exact UIDialog type claims this instance; UIPopup sets its own.
            if (GetType() == typeof(UIDialog))
            {
                instance = this;
            }
            for (int i = 0; i < Buttons.Count; i++)
            {
                // A copy per iteration is needed because a for loop's variable is shared by all
                // lambdas; without it, every button would call OnButton with Buttons.Count.
                int index = i;
                Buttons[i].Click += (control, args) => OnButton(index);
            }
        }

        public void Show(string text, DialogType type, OnButtonClick[] buttons = null, bool closeOnBack = false)
        {
            // LOADING gives 0 buttons, OK and OneOkButton give 1, and every other type gives 2.
            // This path never has a close callback.
            int count = type == DialogType.LOADING ? 0 : type == DialogType.OK || type == DialogType.OneOkButton ? 1 : 2;
            Open(text, buttons, count, null);
        }

        protected void Open(string text, OnButtonClick[] buttons, int buttonCount, OnButtonClick onClose)
        {
            _onClicks = buttons;
            _onClose = onClose;
            if (Text != null)
            {
                Text.Text = text;
            }
            for (int i = 0; i < Buttons.Count; i++)
            {
                // For example, a count of 1 with two buttons shows only the first.
                Buttons[i].IsVisible = i < buttonCount;
            }
            Show();
        }

        private void OnButton(int index)
        {
            // A null array or a missing entry just closes the window.
            OnButtonClick onClick = _onClicks != null && index < _onClicks.Length ? _onClicks[index] : null;
            // Both callbacks are read before Hide and before onClick runs. If onClick opens
            // another dialog through Open, that dialog's close callback is not run by this click.
            OnButtonClick onClose = _onClose;
            Hide();
            if (onClick != null)
            {
                onClick();
            }
            if (onClose != null)
            {
                onClose();
            }
        }
    }
}
