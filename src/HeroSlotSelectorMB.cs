/*
 * Records the chosen hero slot and broadcasts it three ways: a C# event, a UnityEvent carrying the
 * slot and a UnityEvent carrying its GameObject. Select notifies every time, even when the same
 * slot is chosen again.
 */
using System;
using niscolas.UnityUtils.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LegacyOfSinRefactor {
    public class HeroSlotSelectorMB : CachedMB {
        public event Action<HeroSlotMB> HeroSlotSelected;

        [field: Header(HeaderTitles.Debug)]
        [field: SerializeField]
        public HeroSlotMB SelectedHeroSlot { get; private set; }

        [SerializeField]
        private UnityEvent<HeroSlotMB> _onHeroSlotSelected;
        [SerializeField]
        private UnityEvent<GameObject> _onHeroSlotSelected_GameObject;

        public void Select(HeroSlotMB heroSlot) {
            SelectedHeroSlot = heroSlot;
            NotifyHeroSlotSelected(heroSlot);
        }

        private void NotifyHeroSlotSelected(HeroSlotMB heroSlot) {
            HeroSlotSelected?.Invoke(heroSlot);
            _onHeroSlotSelected?.Invoke(heroSlot);
            // heroSlot must be non-null here, because its gameObject is read.
            _onHeroSlotSelected_GameObject?.Invoke(heroSlot.gameObject);
        }
    }
}
