/*
 * Holds at most one hero for a slot, plus a lock flag that keeps an empty slot unavailable.
 * Linking and unlinking raise both a C# event and an inspector UnityEvent for the same change, so
 * code and scene wiring both hear it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using niscolas.UnityUtils.Core;

namespace LegacyOfSinRefactor
{
    public class HeroSlotMB : CachedMB
    {
        [field: SerializeField]
        public Transform TargetPoint { get; private set; }

        [field: Header(HeaderTitles.Debug)]
        [field: SerializeField]
        public HeroMB Hero {
            get;
            private set;
        }

        public bool IsLocked { get; private set; }

        [Header(HeaderTitles.Events)]
        [SerializeField]
        UnityEvent<HeroMB> _onHeroLinked;
        [SerializeField]
        UnityEvent<HeroMB> _onHeroUnlinked;

        public event Action<HeroMB> HeroLinked;
        public event Action<HeroMB> HeroUnlinked;

        /// <summary>
        /// Returns false and changes nothing when the slot is occupied or locked.
        /// </summary>
        public bool Link(HeroMB hero)
        {
            if(!IsAvailable()) {
                return false;
            }
            LinkRaw(hero);
            return true;
        }

        /// <summary>
        /// Skips the availability check, so it can fill a locked slot or replace a current hero,
        /// and the replaced hero gets no unlink events.
        /// </summary>
        public void LinkRaw(HeroMB hero)
        {
            Hero = hero;

            NotifyLinked(hero);
        }

        public void Unlink()
        {
            if(!Hero) {
                return;
            }
            // Both events fire while Hero is still set, so listeners can read it before it is
            // cleared.
            HeroUnlinked?.Invoke(Hero);
            _onHeroUnlinked?.Invoke(Hero);
            Hero = null;
        }

        public bool Lock()
        {
            IsLocked = true;
            return true;
        }

        public bool Unlock()
        {
            IsLocked = false;
            return true;
        }

        public bool IsAvailable()
        {
            return !Hero && !IsLocked;
        }

        public void BecomeAvailable()
        {
            Unlock();
            Unlink();
        }

        void NotifyLinked(HeroMB hero)
        {
            HeroLinked?.Invoke(Hero);
            _onHeroLinked?.Invoke(hero);
        }
    }
}
