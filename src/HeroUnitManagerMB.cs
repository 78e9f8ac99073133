using System;
using niscolas.UnityUtils.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LegacyOfSinRefactor {
    /// <summary>
    /// Forwards every hero unit's ReachedSlot as one combined event.
    /// </summary>
    public class HeroUnitManagerMB : CachedMB {
        public event Action<HeroUnitMB> AnyHeroUnitReachedSlot;

        [Header("[Events]")]
        [SerializeField]
        private UnityEvent<HeroUnitMB> _onAnyHeroUnitReachedSlot;
        [SerializeField]
        private UnityEvent<GameObject> _onAnyHeroUnitReachedSlot_GameObject;

        /// <summary>
        /// Heroes created while this manager is disabled are never hooked up.
        /// </summary>
        private void OnEnable() {
            HeroMB.Created += OnHeroCreated;
        }

        private void OnDisable() {
            HeroMB.Created -= OnHeroCreated;
        }

        private void OnHeroCreated(HeroMB hero) {
            var heroUnit = hero.GetComponentInChildren<HeroUnitMB>();

            if (!heroUnit) {
                return;
            }

            // The lambda can't be unsubscribed, so the hero keeps calling this manager even after
            // it is disabled.
            heroUnit.ReachedSlot += _ => {
                NotifyAnyHeroUnitReachedSlot(heroUnit);
            };
        }

        private void NotifyAnyHeroUnitReachedSlot(HeroUnitMB heroUnit) {
            AnyHeroUnitReachedSlot?.Invoke(heroUnit);
            _onAnyHeroUnitReachedSlot?.Invoke(heroUnit);
            _onAnyHeroUnitReachedSlot_GameObject?.Invoke(heroUnit.gameObject);
        }
    }
}
