/*
 * Finds the closest raycast hit whose collider or its children carry a T. The first resultCount
 * hits are sorted by distance and checked in order, and the method returns on the first match.
 */
using System.Linq;
using niscolas.UnityUtils.Core.Extensions;
using UnityEngine;

namespace LegacyOfSinRefactor {
    public static class RaycastHitExtensions {
        public static bool TryGetComponent<T>(this RaycastHit[] self, out T component, int resultCount = -1) {
            component = default(T);

            if (resultCount == 0) {
                return false;
            }

            // Sorting by distance makes the nearest match win, whatever order the hits arrived in.
            // A negative count takes nothing and the loop never runs, so the method returns false.
            self = self
                .Take(resultCount)
                .OrderBy(x => x.distance)
                .ToArray();

            for (var i = 0; i < resultCount; ++i) {
                component = self[i]
                    .collider
                    .GetComponentInChildren<T>();

                if (!component.IsUnityNull()) {
                    return true;
                }
            }

            return false;
        }
    }
}
