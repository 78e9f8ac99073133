/*
 * Looks for a T on the object and its children first, then on the object and its parents. It
 * returns true on the first non-null hit and false when both searches find nothing.
 */
using niscolas.UnityUtils.Core.Extensions;
using UnityEngine;

namespace LegacyOfSinRefactor {
    public static class GameObjectExtensions {
        public static bool TryGetComponentInHierarchy<T>(this GameObject self, out T component) {
            component = self.GetComponentInChildren<T>();

            if (!component.IsUnityNull()) {
                return true;
            }

            component = self.GetComponentInParent<T>();

            if (!component.IsUnityNull()) {
                return true;
            }

            return false;
        }
    }
}
