/*
 * Raises the static Created event once, in Start, passing this hero to every subscriber.
 */
using System;
using niscolas.UnityUtils.Core;

namespace LegacyOfSinRefactor {
    public class HeroMB : CachedMB {
        public static event Action<HeroMB> Created;

        private void Start() {
            Created?.Invoke(this);
        }
    }
}
