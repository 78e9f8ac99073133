using UnityEngine;

namespace niscolas.UnityUtils.Core.Extensions {
    public static class UtilityExtensions {
        /// <summary>
        /// True for null and for a destroyed UnityEngine.Object, which a plain null check misses.
        /// </summary>
        public static bool IsUnityNull<T>(this T self) => self == null || (self is Object unityObject && !unityObject);

        public static bool IsNullOrEmpty<T>(this T[] self) => self == null || self.Length == 0;
    }
}
