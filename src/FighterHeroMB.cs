/*
 * Tracks whether a hero is fighting by polling its Animator every frame, and raises C# and
 * UnityEvent notifications when a fight starts or a shot is taken. Each Update recomputes the
 * fighting flag: it is true when any listed bool parameter is true or the current layer-0 state
 * matches a listed name. The fight-started notification fires only on the false-to-true change.
 * StartFight and TakeShot fire the same notifications directly, without touching the flag.
 */
using System;
using System.Linq;
using niscolas.UnityUtils.Core;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;

namespace LegacyOfSinRefactor {
    public class FighterHeroMB : CachedMB {
        public event Action FightStarted;
        public event Action ShotTaken;

        [SerializeField]
        private Animator _selfAnimator;
        [SerializeField]
        private StringReference[] _fightingAnimParams;
        [SerializeField]
        private StringReference[] _fightingAnimStates;
        [Header(HeaderTitles.Debug)]
        [SerializeField]
        private BoolReference _isFighting;
        [Header(HeaderTitles.Events)]
        [SerializeField]
        private UnityEvent _onFightStarted;
        [SerializeField]
        private UnityEvent _onShotTaken;

        public bool IsFighting => _isFighting.Value;

        private void Update() {
            UpdateIsFighting();
        }

        public void StartFight() {
            NotifyFightStarted();
        }

        public void TakeShot() {
            NotifyShotTaken();
        }

        private void UpdateIsFighting() {
            var wasFighting = _isFighting.Value;

            _isFighting.Value = CheckIsAnyFightingAnimParamActive() || CheckIsInFightingState();

            // Only the rising edge fires. Staying in a fighting state on later frames stays quiet,
            // but leaving it and entering again fires once more.
            if (!wasFighting && _isFighting.Value) {
                NotifyFightStarted();
            }
        }

        private bool CheckIsAnyFightingAnimParamActive() {
            return _fightingAnimParams.Any(x => _selfAnimator.GetBool(x.Value));
        }

        private bool CheckIsInFightingState() {
            // Only layer 0 is examined, so a fighting state on any other animator layer is
            // ignored.
            return _fightingAnimStates.Any(x => _selfAnimator.GetCurrentAnimatorStateInfo(0).IsName(x.Value));
        }

        private void NotifyFightStarted() {
            FightStarted?.Invoke();
            _onFightStarted?.Invoke();
        }

        private void NotifyShotTaken() {
            ShotTaken?.Invoke();
            _onShotTaken?.Invoke();
        }
    }
}
