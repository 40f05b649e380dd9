// Stand-in for the studio framework's utilities (Belmera.Utils): singletons, the prefab pool, tag collections
// and the Yield extension. Written from the game's calls, not from the framework's source.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belmera.Utils
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }
    }
}

namespace Belmera.Utils.Singleton
{
    /// <summary>Instance is set in Awake, then Init runs; destroying the instance clears it.</summary>
    public class SceneSingleton<T> : MonoBehaviour
    {
        public static T Instance { get; protected set; }

        private void Awake()
        {
            if (Instance is Object existing && existing && (object)existing != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = (T)(object)this;
            Init();
        }

        protected virtual void Init() { }

        protected virtual void OnDestroy()
        {
            if ((object)Instance == this) Instance = default;
        }
    }

    /// <summary>Kept across scene loads; a second one, built by a later scene, removes itself.</summary>
    public class ApplicationSingleton<T> : SceneSingleton<T>
    {
        private void OnEnable() => DontDestroyOnLoad(gameObject);
    }
}

namespace Belmera.Utils.Cache
{
    public class CachablePrefab : MonoBehaviour
    {
        internal CachablePrefab Prefab;
    }

    /// <summary>A pool of prefab instances: freed instances are deactivated and handed out again.</summary>
    public class PrefabsCache : Belmera.Utils.Singleton.SceneSingleton<PrefabsCache>
    {
        private readonly Dictionary<CachablePrefab, Stack<CachablePrefab>> _free = new Dictionary<CachablePrefab, Stack<CachablePrefab>>();

        private Stack<CachablePrefab> Pool(CachablePrefab prefab) =>
            _free.TryGetValue(prefab, out var pool) ? pool : _free[prefab] = new Stack<CachablePrefab>();

        public void CheckPrefabForCache(CachablePrefab prefab, int count)
        {
            while (Pool(prefab).Count < count)
                FreeCachedInstance(Create(prefab));
        }

        public GameObject GetCachedInstanceForPrefab(CachablePrefab prefab)
        {
            var instance = Pool(prefab).Count > 0 ? Pool(prefab).Pop() : Create(prefab);
            instance.transform.SetParent(null, false);
            instance.gameObject.SetActive(true);
            return instance.gameObject;
        }

        public void FreeCachedInstance(CachablePrefab instance)
        {
            if (instance == null || Pool(instance.Prefab).Contains(instance)) return;
            instance.gameObject.SetActive(false);
            instance.transform.SetParent(transform, false);
            Pool(instance.Prefab).Push(instance);
        }

        private CachablePrefab Create(CachablePrefab prefab)
        {
            var instance = Instantiate(prefab);
            instance.Prefab = prefab;
            return instance;
        }
    }
}

namespace Belmera.Utils.Tags
{
    public class TagCollection
    {
        public List<string> Tags = new List<string>();

        public TagCollection(params string[] tags) { Tags.AddRange(tags); }

        public bool Contains(IEnumerable<string> tags) => tags.All(Tags.Contains);
    }
}
