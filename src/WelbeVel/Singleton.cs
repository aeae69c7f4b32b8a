using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// Persistent single instance: the first one to wake is kept across scene loads, any later
    /// copy destroys its GameObject. Subclasses set themselves up in Ini, which runs only on the
    /// kept instance.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        /// <summary>
        /// Found in the scene when asked for before the instance has woken.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }

                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
            Ini();
        }

        protected virtual void Ini()
        {
        }
    }
}
