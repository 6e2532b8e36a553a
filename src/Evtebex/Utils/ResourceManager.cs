using System.Collections.Generic;
using UnityEngine;

namespace Evtebex.Utils {
    /// <summary>
    /// Pool of prefab instances loaded from Resources/typeof(T).Name/name (for example
    /// "Tunnels/shortTunnel_pipes"). Switching an instance off returns it to the pool.
    /// </summary>
    public class ResourceManager : Singletone<ResourceManager> {
        Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Hands back an inactive instance of that name switched on, or a new one named name.
        /// </summary>
        public GameObject GetFromPool<T>(string name) {
            string path = typeof(T).Name + "/" + name;
            List<GameObject> list;
            if (!pool.TryGetValue(path, out list)) {
                list = new List<GameObject>();
                pool[path] = list;
            }
            foreach (GameObject pooled in list) {
                if (pooled != null && !pooled.activeSelf) {
                    pooled.SetActive(true);
                    return pooled;
                }
            }
            GameObject obj = (GameObject)Instantiate(Resources.Load(path));
            obj.name = name;
            list.Add(obj);
            return obj;
        }
    }
}
