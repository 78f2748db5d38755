/*
 * Fills one name/value row of account stats. SetName writes the label, dot-padded at higher
 * quality, and SetValue writes the value, then narrows the name label so it stops short of the
 * value.
 */
using Assets._Manager;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Account
{
    public class UIAccountStatsItem : MonoBehaviour
    {
        public dfLabel nameLabel;
        public dfLabel valueLabel;

        public void SetName(LocalizationKey key, params object[] args)
        {
            // Above Medium quality the text, colon included, is right-padded with dots to 100
            // characters, e.g. "Wins:" gets 95 dots; otherwise only the colon is added.
            if (Singleton<QualityManager>.instance.GameQuality > GameQuality.Medium)
            {
                nameLabel.Text = (string.Format(LanguageManager.GetLocalizedString(key), args) + ":").PadRight(100, '.');
            }
            else
            {
                nameLabel.Text = string.Format(LanguageManager.GetLocalizedString(key), args) + ":";
            }
        }

        public void SetName(string name)
        {
            nameLabel.Text = name;
        }

        public void SetValue(object value, string formatString = "{0}")
        {
            if (value == null)
            {
                valueLabel.Text = string.Empty;
                return;
            }

            const float nameLabelMargin = 8f;
            valueLabel.Text = string.Format(formatString, value);
            // The name label ends 8 units left of the value label, e.g. value x 300 and name x 20
            // give width 272; a null value skips this resize.
            nameLabel.Width = valueLabel.RelativePosition.x - nameLabel.RelativePosition.x - nameLabelMargin;
        }
    }
}
