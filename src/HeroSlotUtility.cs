/*
 * Scans the scene for active HeroSlotMB objects and returns those that report themselves
 * available.
 */
using System.Linq;
using UnityEngine;

namespace LegacyOfSinRefactor {
    public static class HeroSlotUtility {
        public static HeroSlotMB[] GetFreeSlots() =>
            Object.FindObjectsOfType<HeroSlotMB>()
                .Where(x => x.IsAvailable())
                .ToArray();
    }
}
