/*
 * Casts a ray from the current pointer position, taken from the shared input service, into a
 * caller-owned buffer and returns the number of hits written.
 */
using UnityEngine;

namespace LegacyOfSinRefactor {
    public static class RaycastUtility {
        public static int CreateFromMouse(
            RaycastHit[] results,
            LayerMask layerMask,
            float maxDistance
        ) => Physics.RaycastNonAlloc(
            Constants.PointerInputService.GetRay(),
            results,
            maxDistance,
            layerMask
        );
    }
}
