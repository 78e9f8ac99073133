/*
 * Tracks whether a hero is selected and gates selection on two sets of shared boolean values:
 * every requirement must be true and no block may be true. Each state change fires its own
 * inspector event. Selecting a hero that is already selected fires a separate event instead of the
 * normal one.
 */
using System.Linq;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using niscolas.UnityUtils.Core;
using niscolas.UnityUtils.Core.Extensions;

namespace LegacyOfSinRefactor
{
    public class SelectableHeroMB : CachedMB
    {
        public bool IsSelected { get; private set; }

        [SerializeField]
        BoolReference[] _selectionRequirements;

        [SerializeField]
        BoolReference[] _selectionBlocks;

        [Header(HeaderTitles.Events)]
        [SerializeField]
        UnityEvent _onSelected;
        [SerializeField]
        UnityEvent _onSelectedAgain;
        [SerializeField]
        UnityEvent _onDeselected;

        public bool Select()
        {
            // A repeat selection skips the requirement and block checks and still returns true.
            if(IsSelected) {
                NotifySelectedAgain();
                return true;
            }

            if(!CheckCanBeSelected()) {
                return false;
            }

            IsSelected = true;

            NotifySelected();

            return true;
        }

        public void Deselect()
        {
            if(!IsSelected) {
                return;
            }

            IsSelected = false;

            NotifyDeselected();
        }

        /// <summary>
        /// For example, requirements {true, false} fail and blocks {false, false} pass. An empty
        /// list adds no condition.
        /// </summary>
        bool CheckCanBeSelected() =>
            (_selectionRequirements.IsNullOrEmpty() ||
            _selectionRequirements.All(x => x.Value)) &&
            (_selectionBlocks.IsNullOrEmpty() || !_selectionBlocks.Any(x => x.Value))
        ;

        void NotifySelected() =>
            _onSelected?.Invoke();

        void NotifySelectedAgain() =>
            _onSelectedAgain?.Invoke();

        void NotifyDeselected() =>
            _onDeselected?.Invoke();
    }
}
