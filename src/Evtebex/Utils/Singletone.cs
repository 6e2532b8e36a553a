/*
 * Provides lazily created per-type singleton components and a Vector3 comparer that treats vectors
 * as equal when they match to four decimals.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evtebex.Utils {
    public class Singletone<T> : MonoBehaviour where T : MonoBehaviour {
        static T FInstance;
        /// <summary>
        /// Creates a new GameObject with the component on first access, or again after the stored
        /// instance was destroyed.
        /// </summary>
        public static T Instance {
            get {
                if (FInstance == null) {
                    string type = typeof(T).Name;
                    string goName = "_Singletone_" + type;

                    GameObject go = new GameObject(goName);
                    FInstance = go.AddComponent<T>();
                }
                return FInstance;
            }
        }

        /// <summary>
        /// A second component of the same type is removed, but its GameObject is left in place.
        /// </summary>
        protected virtual void Awake() {
            if (FInstance != null && FInstance != this) {
                Debug.LogError(typeof(T).Name + " is singletone but 1+ instances exists");
                Destroy(this);
                return;
            }
        }

        /// <summary>
        /// Clears the slot so the next access creates a fresh instance.
        /// </summary>
        protected virtual void OnDestroy() {
            if (FInstance == this) {
                FInstance = null;
            }
        }
    }

    public class Vector3EqualityComparer : IEqualityComparer<Vector3> {
        const float RoundLevel = 10000.0f;

        public bool Equals(Vector3 v1, Vector3 v2) {
            // Compared at the same four decimals as the hash, so equal vectors hash alike.
            return Mathf.Round(v1.x * RoundLevel) == Mathf.Round(v2.x * RoundLevel)
                && Mathf.Round(v1.y * RoundLevel) == Mathf.Round(v2.y * RoundLevel)
                && Mathf.Round(v1.z * RoundLevel) == Mathf.Round(v2.z * RoundLevel);
        }

        /// <summary>
        /// Rounds like Equals so equal vectors hash alike. For example, x = 1.00004 and 1.00001
        /// both become 1.0.
        /// </summary>
        public int GetHashCode(Vector3 v) {
            var x = (Mathf.Round(v.x * RoundLevel) / RoundLevel);
            var y = (Mathf.Round(v.y * RoundLevel) / RoundLevel);
            var z = (Mathf.Round(v.z * RoundLevel) / RoundLevel);
            return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
        }
    }
}
