/*
 * Empty marker component; DailyRewardMenu finds it and moves itself under its transform.
 */
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.DailyReward
{
    public class DailyRewardParent : MonoBehaviour
    {
    }
}
