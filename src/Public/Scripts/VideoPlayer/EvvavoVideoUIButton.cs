using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Evvavo.Public;
using Evvavo.Video.Tweeening;

namespace Evvavo.Video
{
    /// <summary>
    /// Guarantees the BoxCollider that Awake falls back to.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class EvvavoVideoUIButton : MonoBehaviour, IPointerClickAware, IEvvavoInputAware, IPointerInAware, IPointerOutAware
    {
        /// <summary>
        /// Button's collider component.
        /// </summary>
        [SerializeField] private BoxCollider _collider;

        /// <summary>
        /// Colliders depth multiplayer to detect clicks on a proper distance.
        /// </summary>
        [SerializeField] private float _colliderDepth = 10f;

        /// <summary>
        /// Button's icon image.
        /// </summary>
        [SerializeField] private Image _iconImage;

        /// <summary>
        /// Button's frame image.
        /// </summary>
        [SerializeField] private Image _frameImage;

        /// <summary>
        /// Should the collider be adjusted to fit the icon image (when it resizes)?
        /// </summary>
        [SerializeField] private bool _adjustColliderSize;

        /// <summary>
        /// Button's default color (frame).
        /// </summary>
        [SerializeField, Header("Color properties")] private Color _defaultColor;

        /// <summary>
        /// Button's hover color (frame).
        /// </summary>
        [SerializeField] private Color _hoveredColor;

        /// <summary>
        /// Click animation time.
        /// </summary>
        [SerializeField, Header("Animation settings")] private float _clickAnimationTime = 0.5f;

        /// <summary>
        /// Click animation scale multiplier.
        /// </summary>
        [SerializeField] private float _clickAnimationScaleMod = 1.1f;

        /// <summary>
        /// Easing of the animation when clicked.
        /// </summary>
        [SerializeField] private Ease _clickAnimationEase = Ease.EaseInOutCubic;

        /// <summary>
        /// Is the switchable button pressed?
        /// </summary>
        public bool IsOn { get; private set; }

        /// <summary>
        /// Is the button switchable (can be in state ON or OFF)?
        /// </summary>
        [SerializeField, Header("Switchable properties")] private bool _isSwitchable;

        /// <summary>
        /// First icon sprite for switchable button state A.
        /// </summary>
        [SerializeField] private Sprite _spriteA;

        /// <summary>
        /// Second icon sprite for switchable button state B.
        /// </summary>
        [SerializeField] private Sprite _spriteB;

        /// <summary>
        /// Clicked event (for non-switchable)
        /// </summary>
        [Header("Events")] public UnityEvent Clicked;
        
        /// <summary>
        /// Clicked the ON part of the button event (for the switchable)
        /// </summary>
        [Header("Switchable events")] public UnityEvent ClickedOn;

        /// <summary>
        /// Clicked the OFF part of the button event (for the switchable)
        /// </summary>
        public UnityEvent ClickedOff;

        private bool _isAnimating;

        private void Awake()
        {
            // References set in the inspector take precedence; otherwise this object's own
            // components are used.
            if (!_collider)
            {
                _collider = GetComponent<BoxCollider>();
            }

            if (!_frameImage)
            {
                _frameImage = GetComponent<Image>();
            }
        }

        private void Update()
        {
            if (_adjustColliderSize)
            {
                // Recomputed every frame so the collider follows icon resizes. The depth lets
                // pointers hit it from a distance, e.g. a 100x40 icon gives 100x40x10.
                _collider.size = (Vector3)_iconImage.rectTransform.rect.size + new Vector3(0, 0, _colliderDepth);
            }
        }

        public void OnPointerClick()
        {
            // Clicks are ignored in the desktop editor, so no state change or events happen.
            if (ProjectData.IsDesktopEditor)
            {
                return;
            }
            
            // The switch runs before Clicked, so listeners already see the new IsOn.
            SwitchSilent();
            Clicked?.Invoke();
        }

        /// <summary>
        /// Switch from ON to OFF and invoke correct events if the state is ON
        /// </summary>
        public void SwitchIfOn()
        {
            // Does nothing when already off.
            if (IsOn)
            {
                SwitchSilent();
            }
        }

        /// <summary>
        /// Switch from OFF to ON and invoke correct events if the state is OFF
        /// </summary>
        public void SwitchIfOff()
        {
            // Does nothing when already on.
            if (!IsOn)
            {
                SwitchSilent();
            }
        }

        /// <summary>
        /// Can be called manually to switch the switchable button (if it is switchable) without calling global action.
        /// Handle the click animation.
        /// </summary>
        public void SwitchSilent()
        {
            // Despite the name, this still fires ClickedOn or ClickedOff; only Clicked is skipped.
            // Non-switchable buttons just animate.
            if (_isSwitchable)
            {
                if (IsOn)
                {
                    // Going ON to OFF shows sprite B; going OFF to ON shows sprite A.
                    _iconImage.sprite = _spriteB;
                    ClickedOff?.Invoke();
                }
                else
                {
                    _iconImage.sprite = _spriteA;
                    ClickedOn?.Invoke();
                }

                IsOn = !IsOn;
            }

            // The state still toggles during an animation, but a second tween is not started, so
            // the scale cannot compound.
            if (_isAnimating)
            {
                return;
            }

            _isAnimating = true;

            // The scale is captured at the start, so the return tween restores it exactly.
            Vector3 sourceScale = transform.localScale;
            Vector3 targetScale = sourceScale * _clickAnimationScaleMod;

            // Each half takes half the time, e.g. 0.5 s gives 0.25 s up to 1.1x and 0.25 s back.
            Tween.TweenScale(gameObject, sourceScale, targetScale, _clickAnimationTime / 2, _clickAnimationEase, () =>
            {
                Tween.TweenScale(gameObject, targetScale, sourceScale, _clickAnimationTime / 2, _clickAnimationEase,
                    () => { _isAnimating = false; });
            });
        }

        /// <summary>
        /// Raycast in event.
        /// </summary>
        public void OnPointerIn()
        {
            _frameImage.color = _hoveredColor;
        }

        /// <summary>
        /// Raycast out event.
        /// </summary>
        public void OnPointerOut()
        {
            _frameImage.color = _defaultColor;
        }
    }
}
