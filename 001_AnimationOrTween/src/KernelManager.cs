using UnityEngine;

namespace Loader
{
    /// <summary>
    /// Hosts the game's managers as components of one persistent object that survives every scene
    /// load.
    /// </summary>
    public class KernelManager : MonoBehaviour
    {
        private static KernelManager s_Instance;

        public static KernelManager Instance()
        {
            if (s_Instance == null)
            {
                GameObject host = new GameObject("KernelManager");
                DontDestroyOnLoad(host);
                s_Instance = host.AddComponent<KernelManager>();
            }
            return s_Instance;
        }

        /// <summary>
        /// Returns the manager already on the host before adding one, since a manager's Awake may
        /// ask for its own instance again before that instance is stored.
        /// </summary>
        public T AddKernel<T>() where T : Component
        {
            T kernel = gameObject.GetComponent<T>();
            if (kernel == null)
            {
                kernel = gameObject.AddComponent<T>();
            }
            return kernel;
        }
    }
}
