/*
 * Moves this object to the scene root when it starts.
 */
using niscolas.UnityUtils.Core;

namespace LegacyOfSinRefactor {
    public class UnparentSelfMB : CachedMB {
        private void Start() {
            _transform.SetParent(null);
        }
    }
}
