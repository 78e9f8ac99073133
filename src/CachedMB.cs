using UnityEngine;

namespace niscolas.UnityUtils.Core {
    /// <summary>
    /// Caches the transform once, in Awake, for subclasses to read as _transform.
    /// </summary>
    public class CachedMB : MonoBehaviour {
        protected Transform _transform;

        protected virtual void Awake() {
            _transform = transform;
        }
    }
}
