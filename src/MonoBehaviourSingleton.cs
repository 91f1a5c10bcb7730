using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Base of the components that exist once: Awake makes this the instance, keeps it across scene
    /// loads when dontDestroyOnLoad says so, then calls Initialize.
    /// </summary>
    public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
    {
        public static T instance { get; private set; }

        public virtual bool dontDestroyOnLoad { get { return false; } }

        protected virtual void Awake()
        {
            instance = (T)this;
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(this);
            }
            Initialize();
        }

        protected virtual void Initialize()
        {
        }
    }
}
