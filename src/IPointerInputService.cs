/*
 * Gives callers the pointer's position and a Ray from pointer input.
 */
using UnityEngine;

namespace LegacyOfSinRefactor
{
    public interface IPointerInputService
    {
        Vector2 MousePosition { get; }

        Ray GetRay();
    }
}
