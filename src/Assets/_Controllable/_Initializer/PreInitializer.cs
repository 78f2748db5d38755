using UnityEngine;

namespace Assets._Controllable._Initializer
{
    /// <summary>Prepares the map before its match; the map counts as initialized once its objects have started.</summary>
    public class PreInitializer : MonoBehaviour
    {
        public static PreInitializer instance;

        public bool LastMapInitialized { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            LastMapInitialized = true;
        }

        private void OnDestroy()
        {
            instance = null;
        }
    }
}
