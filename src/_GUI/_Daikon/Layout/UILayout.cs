using UnityEngine;

namespace _GUI._Daikon.Layout
{
    /// <summary>A set of screens or widgets laid out together under one root control.</summary>
    public class UILayout : MonoBehaviour
    {
        protected virtual void OnDestroy()
        {
        }
    }
}
