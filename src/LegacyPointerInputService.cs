/*
 * Reads pointer input through the legacy Input manager and casts rays from the main camera.
 */
using UnityEngine;

namespace LegacyOfSinRefactor {
    public class LegacyPointerInputService : IPointerInputService {
        public Vector2 MousePosition => Input.mousePosition;

        public Ray GetRay() => Camera.main.ScreenPointToRay(MousePosition);
    }
}
