/*
 * Moves hero units between slots. An available slot receives the hero directly. An occupied slot
 * triggers a swap, but only if the moving hero already sits in a slot. Sending a hero starts its
 * movement, links the target slot to the hero at once and frees the slot it is leaving. The hero's
 * CurrentSlot is not updated here.
 */
using niscolas.UnityUtils.Core;
using UnityEngine;

namespace LegacyOfSinRefactor {
    public class HeroManagerMB : CachedMB {
        public bool SendHeroToSlotOrSwapHeroes(
            HeroUnitMB heroUnit,
            HeroSlotMB slot
        ) {
            if (slot.IsAvailable()) {
                return SendHeroToSlot(heroUnit, slot);
            }

            // The occupant is found as the HeroUnitMB under slot.Hero; the swap is skipped unless
            // both units are placed.
            return CheckShouldSwapHeroes(heroUnit, slot) &&
                SwapHeroes(heroUnit, slot.Hero.GetComponentInChildren<HeroUnitMB>());
        }

        public bool CheckShouldSwapHeroes(HeroUnitMB heroUnit, HeroSlotMB slot) {
            return heroUnit.CurrentSlot && slot.Hero;
        }

        public bool SwapHeroes(
            HeroUnitMB heroUnit1,
            HeroUnitMB heroUnit2
        ) {
            var slot1 = heroUnit1.CurrentSlot;
            var slot2 = heroUnit2.CurrentSlot;

            // Both slots must be available first, because GoTo accepts only an available slot.
            slot1.BecomeAvailable();
            slot2.BecomeAvailable();

            //These must be called:
            heroUnit1.SetCurrentSlot(null);
            heroUnit2.SetCurrentSlot(null);

            // With CurrentSlot cleared, neither send frees a slot. Otherwise the second send would
            // free slot2, which was just linked to the first hero. Both sends run even if the
            // first fails.
            var success1 = SendHeroToSlot(heroUnit1, slot2);
            var success2 = SendHeroToSlot(heroUnit2, slot1);

            return success1 && success2;
        }

        public bool SendHeroToSlot(HeroUnitMB heroUnit, HeroSlotMB slot) {
            if (!heroUnit.GoTo(slot)) {
                return false;
            }

            // The target slot holds the hero from the moment its move starts.
            slot.Link(heroUnit.SelfHero);

            // CurrentSlot still points to the slot being left, so that slot is made available.
            if (heroUnit.CurrentSlot) {
                heroUnit.CurrentSlot.BecomeAvailable();
            }

            return true;
        }
    }
}
