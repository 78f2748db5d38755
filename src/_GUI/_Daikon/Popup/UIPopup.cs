/*
 * Awake runs the base first, which skips UIDialog.instance for this subclass, then sets this
 * class's own instance, which hides the base field with new. Both Show overloads record the popup
 * type and pass the localized text and one button per given callback to the base Open.
 */
using System;
using Assets._Manager;

namespace _GUI._Daikon.Popup
{
    /// <summary>
    /// The predefined popups: a popup type gives the text (its POPUP_ key in the loaded language);
    /// the buttons given are shown, one each.
    /// </summary>
    public class UIPopup : UIDialog
    {
        public enum PopupType
        {
            CONNECTING_DB,
            CONNECTING_GAMECENTER,
            CONNECTING_GAMESERVICES,
            DO_YOU_WANT_TO_QUIT,
            DO_YOU_WANT_TO_GO_TO_SHOP,
            GAMECENTER_ACCOUNT_CONFLICT,
            GAMECENTER_LOGIN_LEVELUP,
            GAMECENTER_OVERRIDE,
            GAMESERVICES_ACCOUNT_CONFLICT,
            GAMESERVICES_LOGIN_LEVELUP,
            GAMESERVICES_OVERRIDE
        }

        public new static UIPopup instance;

        public PopupType CurrentPopupType { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public void Show(PopupType type, OnButtonClick[] buttons = null, bool closeOnBack = false, bool closeOnClick = false)
        {
            Show(type, buttons, null, closeOnBack, closeOnClick);
        }

        public void Show(PopupType type, OnButtonClick[] buttons, OnButtonClick onClose, bool closeOnBack, bool closeOnClick)
        {
            CurrentPopupType = type;
            // A null array gives no buttons. Callbacks beyond the number of Buttons get no button.
            Open(LanguageManager.GetLocalizedString(TextKey(type)), buttons, buttons != null ? buttons.Length : 0, onClose);
        }

        private static LocalizationKey TextKey(PopupType type)
        {
            switch (type)
            {
                // These two types map to keys whose names do not follow the POPUP_ plus type
                // pattern.
                case PopupType.CONNECTING_DB: return LocalizationKey.POPUP_CONNECTING;
                case PopupType.DO_YOU_WANT_TO_GO_TO_SHOP: return LocalizationKey.POPUP_GO_TO_SHOP;
                // DO_YOU_WANT_TO_QUIT, for example, becomes POPUP_DO_YOU_WANT_TO_QUIT. Enum.Parse
                // throws ArgumentException when no key of that name exists.
                default: return (LocalizationKey)Enum.Parse(typeof(LocalizationKey), "POPUP_" + type);
            }
        }
    }
}
