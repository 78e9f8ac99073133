/*
 * Component lookups on a UnityAtoms GameObjectReference that return default instead of throwing
 * when the referenced object is missing or destroyed.
 */
using niscolas.UnityUtils.Core.Extensions;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace LegacyOfSinRefactor {
    public static class GameObjectReferenceExtensions {
        public static bool TryGetComponent<T>(this GameObjectReference self, out T component) {
            component = default(T);

            // Unity's bool conversion is false for both null and destroyed objects, so either case
            // ends here with component left at default.
            if (!self.Value) {
                return false;
            }

            // Success is decided by checking the out value rather than by the bool this call
            // returns.
            self.Value.TryGetComponent<T>(out component);

            return !component.IsUnityNull();
        }

        public static T GetComponentInChildren<T>(this GameObjectReference self, bool includeInactive = false) {
            if (!self.Value) {
                return default;
            }

            return self.Value.GetComponentInChildren<T>(includeInactive);
        }
    }
}
