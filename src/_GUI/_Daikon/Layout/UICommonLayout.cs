/*
 * Holds the shared popup, dialog, tutorial dialog and common font list behind a static instance
 * set on construction; destruction clears that instance only if it still points at this object.
 */
namespace _GUI._Daikon.Layout
{
    using System.Collections.Generic;

    using _GUI._Daikon.Popup;

    using Assets._Manager;

    using UnityEngine;

    public class UICommonLayout : UILayout
    {
        public static UICommonLayout instance;

        public UIPopup popup;

        public UIDialog dialog;

        public UITutorialDialog tutorialDialog;

        public List<dfFont> CommonFonts;

        public UICommonLayout()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
