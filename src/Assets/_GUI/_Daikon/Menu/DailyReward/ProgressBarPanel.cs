/*
 * Sizes a dfPanel as a bar: width is the clamped fraction times the maximum width, e.g. 0.5 of 400
 * gives 200.
 */
using Assets._Manager;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.DailyReward
{
    public class ProgressBarPanel : MonoBehaviour
    {
        public void SetValue(float value)
        {
            value = Mathf.Clamp01(value);
            var panel = this.GetComponent<dfPanel>();
            panel.Width = panel.MaximumSize.x*value;
        }
    }
}
