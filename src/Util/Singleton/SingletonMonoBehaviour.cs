using UnityEngine;

namespace Util.Singleton
{
    /// <summary>
    /// Keeps one live T. Instance finds it in the loaded scenes, or makes it on a new object kept
    /// across scene loads. The live one is kept across loads too; a later copy removes itself.
    /// </summary>
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        var obj = new GameObject(typeof(T).Name);
                        // AddComponent runs Awake, which registers and initialises the new instance.
                        instance = obj.AddComponent<T>();
                        DontDestroyOnLoad(obj);
                    }
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            else if (!ReferenceEquals(instance, this))
            {
                Destroy(this);
                return;
            }
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
            Initialize();
        }

        protected virtual void OnDestroy()
        {
            // A removed copy never initialised, so only the live instance cleans up.
            if (ReferenceEquals(instance, this))
            {
                DestroyEvent();
                instance = null;
            }
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void DestroyEvent()
        {
        }
    }
}
