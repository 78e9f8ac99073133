/*
 * Keeps one selected hero and remembers the one before it. Select first asks the hero to select
 * itself and returns false if it refuses. Only a different hero then replaces the selection: the
 * old one is deselected and stored as previous. Reselecting the current hero returns true and
 * leaves both properties unchanged.
 */
using niscolas.UnityUtils.Core;
using UnityEngine;

namespace LegacyOfSinRefactor {
    public class HeroSelectorMB : CachedMB {
        [field: Header(HeaderTitles.Debug)]
        [field: SerializeField]
        public SelectableHeroMB SelectedHero { get; private set; }
        [field: SerializeField]
        public SelectableHeroMB PreviousSelectedHero { get; private set; }

        public bool HasHeroSelected => (bool)SelectedHero;

        public bool Select(SelectableHeroMB selectableHero) {
            var wasSelectedSuccessfully = selectableHero.Select();

            if (!wasSelectedSuccessfully) {
                return false;
            }

            if (selectableHero != SelectedHero) {
                CachePreviousSelectedHero();
                TriggerCurrentDeselect();
                SelectedHero = selectableHero;
            }

            return true;
        }

        public void DeselectCurrent() {
            // PreviousSelectedHero becomes the current selection, or null if nothing was selected.
            CachePreviousSelectedHero();
            TriggerCurrentDeselect();
            SelectedHero = null;
        }

        private void TriggerCurrentDeselect() {
            if (SelectedHero) {
                SelectedHero.Deselect();
            }
        }

        private void CachePreviousSelectedHero() {
            PreviousSelectedHero = SelectedHero;
        }
    }
}
