/*
 * Highlights a slot on selection by tinting its sprite with an HDR colour and tweening the
 * material's alpha to fully opaque.
 */
using DG.Tweening;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using niscolas.UnityUtils.Core;

namespace LegacyOfSinRefactor
{
    public class SelectableHeroSlotDOTweenViewMB : CachedMB
    {
        [SerializeField]
        FloatReference _fadeDuration;
        [SerializeField]
        Ease _fadeEase;
        [SerializeField, ColorUsage(true, true)]
        Color _selectionColor;

        [SerializeField]
        SpriteRenderer _spriteRenderer;

        public void Select()
        {
            _spriteRenderer.color = _selectionColor;
            // Reading material gives this renderer its own material instance, so other renderers
            // that share the material are not faded.
            _spriteRenderer.material
                .DOFade(1f, _fadeDuration.Value)
                .SetEase(_fadeEase)
                .SetLoops(1, LoopType.Yoyo);
        }
    }
}
