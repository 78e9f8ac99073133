/*
 * Returns a copy of the color with only its alpha replaced; the caller's value is unchanged.
 */
using UnityEngine;

namespace LegacyOfSinRefactor {
    public static class ColorExtensions {
        public static Color WithAlpha(this Color self, float alpha) {
            self.a = alpha;

            return self;
        }
    }
}
