/*
 * Merges the ReachedSlot events of all hero units into one AnyHeroUnitReachedSlot notification.
 * While enabled, it listens for HeroMB.Created, finds the new hero's child HeroUnitMB and
 * subscribes a handler that reports that unit. The matching unsubscribe is stored, and all stored
 * unsubscribes run when the manager is destroyed. Heroes created while it is disabled are never
 * hooked, and a hero without a HeroUnitMB is ignored.
 */
using System;
using System.Collections.Generic;
using niscolas.UnityUtils.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LegacyOfSinRefactor {
    public class HeroUnitManagerMB : CachedMB {
        public event Action<HeroUnitMB> AnyHeroUnitReachedSlot;

        [Header(HeaderTitles.Events)]
        [SerializeField]
        private UnityEvent<HeroUnitMB> _onAnyHeroUnitReachedSlot;
        [SerializeField]
        private UnityEvent<GameObject> _onAnyHeroUnitReachedSlot_GameObject;

        /// <summary>
        /// Holds one unsubscribe per hooked unit.
        /// </summary>
        private readonly List<Action> _unhookHeroUnits = new List<Action>();

        private void OnEnable() {
            HeroMB.Created += OnHeroCreated;
        }

        private void OnDisable() {
            HeroMB.Created -= OnHeroCreated;
        }

        private void OnDestroy() {
            _unhookHeroUnits.ForEach(unhook => unhook());
        }

        private void OnHeroCreated(HeroMB hero) {
            var heroUnit = hero.GetComponentInChildren<HeroUnitMB>();

            if (!heroUnit) {
                return;
            }

            // Kept while this manager is disabled, as Created does not fire again for the hero;
            // released when it is destroyed.
            Action<HeroSlotMB> onReachedSlot = _ => {
                NotifyAnyHeroUnitReachedSlot(heroUnit);
            };
            heroUnit.ReachedSlot += onReachedSlot;
            // The same delegate instance must be removed; a fresh lambda would not match the
            // handler and would leave it attached.
            _unhookHeroUnits.Add(() => heroUnit.ReachedSlot -= onReachedSlot);
        }

        private void NotifyAnyHeroUnitReachedSlot(HeroUnitMB heroUnit) {
            AnyHeroUnitReachedSlot?.Invoke(heroUnit);
            _onAnyHeroUnitReachedSlot?.Invoke(heroUnit);
            _onAnyHeroUnitReachedSlot_GameObject?.Invoke(heroUnit.gameObject);
        }
    }
}
