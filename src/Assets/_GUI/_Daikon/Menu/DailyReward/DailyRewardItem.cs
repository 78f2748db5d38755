/*
 * Shows one day card of the daily reward strip: reagent and bonus texts, the day label, the
 * highlight, and the reward art whose Day matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.DailyReward
{
    public class DailyRewardItem : MonoBehaviour
    {
        public dfLabel ReagentsValue;
        public dfLabel GameBonus;
        public dfPanel GameBonusPanel;
        public dfLabel DayLabel;
        public GameObject Highlight;
        public List<RewardItem> RewardAssets;
		
        public void Init(string reagents, string gameBonus, string day, bool highlight, int dayNumber)
        {
            ReagentsValue.Text = reagents;
            GameBonus.Text = gameBonus;
            // Only an exact empty string hides the bonus panel; null still shows it.
            if (gameBonus == string.Empty)
            {
                GameBonusPanel.Hide();
            }
            else
            {
                GameBonusPanel.Show();
            }
            DayLabel.Text = day;
            // Day numbers outside 1..7 are clamped, so 9 picks the Day 7 art; when no entry
            // matches, nothing is activated, and this method only ever activates art.
            var reward = RewardAssets.FirstOrDefault(a => a.Day == Mathf.Clamp(dayNumber, 1, 7));
            if (reward != null)
            {
                reward.Assets.gameObject.SetActive(true);
            }
            Highlight.SetActive(highlight);
        }
    }

    [System.Serializable]
    public class RewardItem
    {
        public int Day;
        public dfControl Assets;
    }
}
