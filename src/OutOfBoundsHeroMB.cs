/*
 * Turns an external out-of-bounds call into notifications: the C# event first, then the inspector
 * UnityEvent. It performs no bounds check of its own.
 */
using System;
using niscolas.UnityUtils.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LegacyOfSinRefactor {
    public class OutOfBoundsHeroMB : CachedMB {
        public event Action PositionOutOfBounds;

        [Header(HeaderTitles.Events)]
        [SerializeField]
        private UnityEvent _onPositionOutOfBounds;

        public void OnPositionOutOfBounds() {
            NotifyPositionOutOfBounds();
        }

        private void NotifyPositionOutOfBounds() {
            PositionOutOfBounds?.Invoke();
            _onPositionOutOfBounds?.Invoke();
        }
    }
}
