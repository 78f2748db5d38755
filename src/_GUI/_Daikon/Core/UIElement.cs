using UnityEngine;

namespace _GUI._Daikon.Core
{
    /// <summary>
    /// A piece of the interface that wraps the dfControl on its own GameObject; Initialize runs
    /// once, when the element starts.
    /// </summary>
    public class UIElement : MonoBehaviour
    {
        private dfControl _control;

        public dfControl Control
        {
            get
            {
                if (_control == null)
                {
                    _control = GetComponent<dfControl>();
                }
                return _control;
            }
        }

        public bool IsVisible
        {
            get { return Control != null && Control.IsVisible; }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            Initialize();
        }

        public virtual void Initialize()
        {
        }

        public virtual void Show()
        {
            if (Control != null)
            {
                Control.Show();
            }
        }

        public virtual void Hide()
        {
            if (Control != null)
            {
                Control.Hide();
            }
        }
    }
}
