/*
 * Animates a hero slot's marker. When the slot is free, showing restores the marker's colour,
 * fades its material alpha up and starts an endless scale pulse. Hiding fades the alpha to zero
 * and then deactivates the marker. SetActive keeps the active flag, IsVisible and the material
 * alpha in step, and it stops transform tweens when hiding. The initial scale and colour are
 * captured in Awake.
 */
using DG.Tweening;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using niscolas.UnityUtils.Core;

namespace LegacyOfSinRefactor
{
    public class SimpleDOTweenHeroSlotViewMB : CachedMB
    {
        [SerializeField]
        HeroSlotMB _selfSlot;
        [SerializeField]
        SpriteRenderer _renderer;

        [Header("Scale Tween")]
        [SerializeField]
        FloatReference _scaleTweenDuration;
        [SerializeField]
        Ease _scaleTweenEase;
        [SerializeField]
        FloatReference _visibleScaleMultiplier;

        [Header("Fade / In")]
        [SerializeField]
        FloatReference _fadeInDuration;
        [SerializeField]
        Ease _fadeInEase;

        [SerializeField]
        FloatReference _maxAlpha = new FloatReference(1);

        [Header("Fade / Out")]
        [SerializeField]
        FloatReference _fadeOutDuration;
        [SerializeField]
        Ease _fadeOutEase;

        Vector3 _initialScale;

        public bool IsVisible { get; private set; }

        Color _initialColor;

        protected override void Awake()
        {
            base.Awake();
            _initialScale = _transform.localScale;
            _initialColor = _renderer.color;

            // Visible means the renderer's object is active and its alpha is at the configured
            // maximum, so a partly faded marker counts as hidden.
            IsVisible = CheckIsVisible();
        }

        public bool Show()
        {
            if(!IsAvailable()) {
                return false;
            }
            ShowRaw();
            return true;
        }

        public void ShowRaw()
        {
            _renderer.color = _initialColor;
            // SetActive jumps the alpha to the maximum, but FadeIn below starts from 0, so the
            // marker still fades in.
            SetActive(true);

            // Kills a running fade-out first, so its completion cannot hide the marker again.
            _renderer.material.DOKill();
            FadeIn();
            StartScalingTween();
        }

        public void Hide()
        {
            if(!IsVisible) {
                return;
            }

            FadeOut()
                .OnComplete(() => {
                    // Deactivating only after the fade finishes lets the fade-out play, and
                    // IsVisible stays true until then.
                    SetActive(false);
                });
        }

        public bool IsAvailable()
        {
            return _selfSlot.IsAvailable();
        }

        public void SetActive(bool value)
        {
            _renderer.gameObject.SetActive(value);
            IsVisible = value;

            _renderer.material.color = _renderer.material.color.WithAlpha(GetAlphaFromBool(value));

            if(!value) {
                // Stops the looping scale pulse, which would otherwise keep running on a hidden
                // marker.
                _transform.DOKill();
            }
        }

        float GetAlphaFromBool(bool value)
        {
            if(!value) {
                return 0;
            }
            return _maxAlpha.Value;
        }

        Tween FadeIn()
        {
            return FadeInRenderer(_renderer);
        }

        Tween FadeOut()
        {
            return FadeOutRenderer(_renderer);
        }

        Tween StartScalingTween()
        {
            // For example, an initial scale of (1, 1, 1) and a multiplier of 1.2 pulse between 1
            // and 1.2 on each axis.
            Vector3 endScale = _initialScale * _visibleScaleMultiplier.Value;
            // Replaces any pulse still running and starts again from the initial scale.
            _transform.DOKill();
            _transform.localScale = _initialScale;

            return _transform
                .DOScale(endScale, _scaleTweenDuration.Value)
                .SetEase(_scaleTweenEase)
                .SetLoops(-1, LoopType.Yoyo);
        }

        Tween FadeInRenderer(Renderer renderer)
        {
            return
                renderer.material
                    .DOFade(_maxAlpha.Value, _fadeInDuration.Value)
                    .From(0)
                    .SetEase(_fadeInEase);
        }

        Tween FadeOutRenderer(Renderer renderer)
        {
            return
                renderer.material
                    .DOFade(0, _fadeOutDuration.Value)
                    .SetEase(_fadeOutEase);
        }

        bool CheckIsVisible() =>
            _renderer.gameObject.activeSelf &&
            Mathf.Approximately(_renderer.material.color.a, _maxAlpha.Value);
    }
}
