/*
 * Picks the hero slot under the mouse. A raycast fills a buffer sized in Start, and the nearest
 * hit whose collider or its children carries a HeroSlotMB wins. That slot is passed to the
 * HeroSlotSelectorMB, which records it and notifies listeners. When no hit carries a slot, nothing
 * is selected and false is returned.
 */
using niscolas.UnityUtils.Core;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace LegacyOfSinRefactor {
    public class PointerHeroSlotSelectorMB : CachedMB {
        [SerializeField]
        private HeroSlotSelectorMB _selfHeroSlotSelector;

        [SerializeField]
        private IntReference _maxRaycastHitResults;
        [SerializeField]
        private LayerMask _layerMask;
        [SerializeField]
        private FloatReference _maxDistance;

        private RaycastHit[] _raycastResults;

        private void Start() {
            // The raycast reports at most this many hits, so a slot behind that many nearer
            // colliders may be missed.
            _raycastResults = new RaycastHit[_maxRaycastHitResults.Value];
        }

        public bool TrySelect(out HeroSlotMB selectedHeroSlot) {
            var resultCount = Raycast();

            if (_raycastResults.TryGetComponent(out selectedHeroSlot, resultCount)) {
                _selfHeroSlotSelector.Select(selectedHeroSlot);

                return true;
            }

            return false;
        }

        private int Raycast() {
            return RaycastUtility.CreateFromMouse(
                _raycastResults,
                _layerMask,
                _maxDistance.Value
            );
        }
    }
}
