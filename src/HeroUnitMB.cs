/*
 * Moves a hero unit to a slot with a speed-based DOTween tween and tracks its current slot, target
 * slot and moving state. GoTo allows the move only if every requirement is true, no block is true,
 * the unit is not already moving and the slot is available. It then calls GoToRaw, which snaps z,
 * starts the tween and raises the started event. Stop kills the tween and raises the stopped
 * event. Natural completion raises stopped and then reached. CurrentSlot changes only through
 * SetCurrentSlot or SetCurrentSlotToTarget.
 */
using System;
using System.Linq;
using DG.Tweening;
using niscolas.UnityUtils.Core;
using niscolas.UnityUtils.Core.Extensions;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;

namespace LegacyOfSinRefactor {
    public class HeroUnitMB : CachedMB {
        public event Action<HeroSlotMB> StartedMovementToSlot;
        public event Action<HeroSlotMB> StoppedMovementToSlot;
        public event Action<HeroSlotMB> ReachedSlot;

        [SerializeField]
        private FloatReference _moveToSlotSpeed;
        [SerializeField]
        private Ease _moveToSlotEase;
        [SerializeField]
        private BoolReference[] _movementRequirements;
        [SerializeField]
        private BoolReference[] _movementBlocks;
        [field: SerializeField]
        public HeroMB SelfHero { get; private set; }
        [field: Header(HeaderTitles.Debug)]
        [field: SerializeField]
        public HeroSlotMB CurrentSlot { get; private set; }
        [field: SerializeField]
        public HeroSlotMB TargetSlot { get; private set; }
        public bool IsGoingToSlot { get; private set; }
        [Header(HeaderTitles.Events)]
        [SerializeField]
        private UnityEvent<HeroSlotMB> _onStartedMovementToSlot;
        [SerializeField]
        private UnityEvent<HeroSlotMB> _onStoppedMovementToSlot;
        [SerializeField]
        private UnityEvent<HeroSlotMB> _onReachedSlot;

        private Tween _goToSlotTween;

        public bool GoTo(HeroSlotMB slot) {
            if (!CheckCanMoveToSlot(slot)) {
                return false;
            }

            GoToRaw(slot);

            return true;
        }

        /// <summary>
        /// A unit that is already tweening cannot start another move through GoTo.
        /// </summary>
        public bool CheckCanMoveToAnySlot() =>
            (_movementRequirements.IsNullOrEmpty() || _movementRequirements.All(x => x.Value)) &&
            (_movementBlocks.IsNullOrEmpty() || !_movementBlocks.Any(x => x.Value)) &&
            !IsGoingToSlot;

        public bool CheckCanMoveToSlot(HeroSlotMB slot) {
            // The non-short-circuit & means the slot check runs even when the general check has
            // already failed.
            return CheckCanMoveToAnySlot() & CheckCanSpecificallyMoveToSlot(slot);
        }

        public bool CheckCanSpecificallyMoveToSlot(HeroSlotMB slot) {
            return slot.IsAvailable();
        }

        /// <summary>
        /// Performs no checks: it skips slot availability, the requirements and the blocks.
        /// </summary>
        public void GoToRaw(HeroSlotMB slot) {
            TargetSlot = slot;
            // Only z jumps to the target right away, so the tween moves in x and y. For example, a
            // unit at (1,2,0) heading for (5,6,3) snaps to (1,2,3), then tweens to (5,6,3).
            var targetPosition = _transform.position;
            targetPosition.z = TargetSlot.TargetPoint.position.z;
            _transform.position = targetPosition;

            IsGoingToSlot = true;

            // With SetSpeedBased, the second argument is read as units per second. At speed 4 over
            // a distance of 8, the move takes 2 seconds.
            _goToSlotTween = _transform.DOMove(GetTargetPosition(), _moveToSlotSpeed.Value)
                .SetEase(_moveToSlotEase)
                .SetSpeedBased()
                .OnComplete(OnSlotReached);

            NotifyStartedMovement();
        }

        /// <summary>
        /// Returns false when the unit is idle. TargetSlot keeps its value after a stop.
        /// </summary>
        public bool Stop() {
            if (!IsGoingToSlot) {
                return false;
            }

            _goToSlotTween.Kill();
            OnMovementStopped();

            return true;
        }

        private Vector3 GetTargetPosition() => TargetSlot.TargetPoint.position;

        public void SetCurrentSlotToTarget() {
            SetCurrentSlot(TargetSlot);
        }

        public void SetCurrentSlot(HeroSlotMB slot) {
            CurrentSlot = slot;
        }

        private void NotifyStartedMovement() {
            StartedMovementToSlot?.Invoke(TargetSlot);
            _onStartedMovementToSlot?.Invoke(TargetSlot);
        }

        private void NotifyStoppedMovement() {
            StoppedMovementToSlot?.Invoke(TargetSlot);
            _onStoppedMovementToSlot?.Invoke(TargetSlot);
        }

        private void OnMovementStopped() {
            IsGoingToSlot = false;

            NotifyStoppedMovement();
        }

        /// <summary>
        /// Movement ends first, so IsGoingToSlot is already false when ReachedSlot listeners run.
        /// </summary>
        private void OnSlotReached() {
            OnMovementStopped();
            NotifyReachedSlot();
        }

        private void NotifyReachedSlot() {
            ReachedSlot?.Invoke(TargetSlot);
            _onReachedSlot?.Invoke(TargetSlot);
        }
    }
}
