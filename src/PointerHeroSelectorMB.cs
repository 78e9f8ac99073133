/*
 * Selects the hero under the mouse. It raycasts from the pointer into a preallocated hit buffer,
 * takes the nearest hit that carries a SelectableHeroMB and passes it to the HeroSelectorMB.
 * TrySelect returns true only when a hero is found and the selector accepts it.
 */
using niscolas.UnityUtils.Core;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace LegacyOfSinRefactor {
    public class PointerHeroSelectorMB : CachedMB {
        [SerializeField]
        private HeroSelectorMB _heroSelector;

        [SerializeField]
        private IntReference _maxRaycastHitResults;
        [SerializeField]
        private LayerMask _layerMask;
        [SerializeField]
        private FloatReference _maxDistance;

        private RaycastHit[] _raycastResults;

        private void Start() {
            // The size is fixed once here, and the raycast fills at most this many hits, so any
            // extra hits are lost.
            _raycastResults = new RaycastHit[_maxRaycastHitResults.Value];
        }

        public bool TrySelect(out SelectableHeroMB selectableHero) {
            var resultCount = ShootRaycast();

            // The short-circuit && means the selector is called only when a hit with a hero was
            // found.
            return _raycastResults.TryGetComponent(out selectableHero, resultCount) && _heroSelector.Select(selectableHero);
        }

        private int ShootRaycast() {
            return RaycastUtility.CreateFromMouse(
                _raycastResults,
                _layerMask,
                _maxDistance.Value
            );
        }
    }
}
