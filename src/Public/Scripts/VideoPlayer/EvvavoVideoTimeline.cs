using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Evvavo.Public;
using System;
using TMPro;
using Evvavo.Raycasters;
using Evvavo.PlatformAdapter.ControllerInteraction;

namespace Evvavo.Video
{
    /// <summary>
    /// Component in charge of displaying which part of the video is currently being played
    /// and rewind video.
    /// </summary>
    public class EvvavoVideoTimeline : MonoBehaviour, IPointerClickInteractionAware, IEvvavoInputAware
    {
        /// <summary>
        /// Slider to display current video time.
        /// </summary>
        [SerializeField] private Slider _slider;

        /// <summary>
        /// Text label to display number of seconds of the video.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _timeLabel;

        [SerializeField] public EvvavoVideoBase EvvavoVideoBase;
        private RectTransform _rect;
        /// <summary>
        /// Shared hit buffer reused by both raycast paths; hits beyond 16 per cast are dropped.
        /// </summary>
        private readonly RaycastHit[] _raycastResults = new RaycastHit[16];

        private Transform _leftHandPointer;
        private Transform _rightHandPointer;

        private IPointableRaycaster _leftRaycaster;
        private IPointableRaycaster _rightRaycaster;

        /// <summary>
        /// Clicked event.
        /// </summary>
        public UnityEvent Clicked;

        private void Awake()
        {
            _rect = GetComponent<RectTransform>();
            // The raycasts below only hit the UI layer, so this object must be on it or its own
            // collider is never found.
            gameObject.layer = LayerMask.NameToLayer("UI");
        }

        /// <summary>
        /// Method, that changes current video time when clicked on timeline.
        /// </summary>
        /// <param name="percentage">Percentage value.</param>
        private void SetPercentage(float percentage)
        {
            _slider.value = percentage;
            // Seek target in seconds, e.g. Length 120 and percentage 0.25 give 30. The slider is
            // set first so it shows the click before Update catches up.
            EvvavoVideoBase.SeekTime = (float)EvvavoVideoBase.Length * percentage;
            Clicked?.Invoke();
        }

        private void Update()
        {
            // Stays 0 while media is not opened or the length is 0, which also avoids dividing by
            // zero.
            float percentage = 0;
            if (EvvavoVideoBase.MediaOpened)
            {
                float currentTime = (float)EvvavoVideoBase.CurrentTime;
                float length = (float)EvvavoVideoBase.Length;
                if (length > 0)
                {
                    percentage = currentTime / length;
                }
            }

            _slider.value = percentage;

            TimeSpan ts = TimeSpan.FromSeconds(EvvavoVideoBase.CurrentTime);
            TimeSpan totalTime = TimeSpan.FromSeconds(EvvavoVideoBase.Length);
            // Videos of an hour or more show hours, e.g. 3725 s as 01:02:05. Shorter ones show
            // mm:ss. The hh part holds hours within a day only.
            if (EvvavoVideoBase.Length >= 3600)
            {
                _timeLabel.text = $"{ts:hh\\:mm\\:ss}/{totalTime:hh\\:mm\\:ss}";
            }
            else
            {
                _timeLabel.text = $"{ts:mm\\:ss}/{totalTime:mm\\:ss}";
            }
        }

        /// <summary>
        /// Check if the raycast goes through the video player component.
        /// </summary>
        /// <param name="hand"> Raycast source.</param>
        /// <param name="percentage">Returns percentage of video length corresponding to the raycast end position.</param>
        private bool CheckCollisionWithPointerVR(Transform hand, out float percentage)
        {
            var foundCount = Physics.RaycastNonAlloc(hand.position, hand.forward, _raycastResults, 100f, 1 << LayerMask.NameToLayer("UI"));

            for (var i = 0; i < foundCount; ++i)
            {
                // Only a hit on this object counts. The first match in buffer order is used.
                if (_raycastResults[i].collider.gameObject != gameObject)
                {
                    continue;
                }

                percentage = GetPercentageByPosition(_raycastResults[i].point);
                return true;
            }
            percentage = 0;
            return false;
        }

        /// <summary>
        /// Returns percentage position according to the point's position on the timeline.
        /// </summary>
        /// <param name="hitPosition">Point position (to check).</param>
        private float GetPercentageByPosition(Vector3 hitPosition)
        {
            Vector3 localPoint = transform.worldToLocalMatrix.MultiplyPoint(hitPosition);
            float width = _rect.rect.width;
            // Assumes a centred pivot, so local x runs from -width/2 to +width/2. For example,
            // width 200 and x -50 give (100 - 50) / 200 = 0.25. The result is not clamped.
            float percentage = ((width / 2) + localPoint.x) / width;
            return percentage;
        }

        /// <summary>
        /// Check if the ray goes through the video player component.
        /// </summary>
        /// <param name="ray"> Ray for checks.</param>
        /// <param name="percentage">Returns percentage of video length corresponding to the raycast end position.</param>
        private bool CheckCollisionWithPointerDesktop(Ray ray, out float percentage)
        {
            var foundCount = Physics.RaycastNonAlloc(ray, _raycastResults, 100f, 1 << LayerMask.NameToLayer("UI"));

            for (var i = 0; i < foundCount; ++i)
            {
                if (_raycastResults[i].collider.gameObject != gameObject)
                {
                    continue;
                }

                // Same mapping as GetPercentageByPosition.
                Vector3 localPoint = transform.worldToLocalMatrix.MultiplyPoint(_raycastResults[i].point);
                float width = _rect.rect.width;
                percentage = ((width / 2) + localPoint.x) / width;

                return true;
            }

            percentage = 0;
            return false;
        }

        public void OnPointerClick(PointerInteractionContext context)
        {
            if (context == null)
            {
                Debug.LogError("Interaction context is null");
                return;
            }

            bool clicked = false;
            float percentage = 0;

            if (ProjectData.PlatformMode == PlatformMode.Desktop)
            {
                Ray mouseRay = CameraManager.CurrentCamera.ScreenPointToRay(Input.mousePosition);
                clicked = CheckCollisionWithPointerDesktop(mouseRay, out percentage);
            }
            else
            {
                Vector3? hit = Vector3.zero;

                if (context.Hand == ControllerHand.Left)
                {
                    // The raycaster is looked up on the first click from each hand and then
                    // cached.
                    if (_leftRaycaster == null)
                    {
                        _leftRaycaster =
                            context.InteractHand.GetComponentInChildren<IPointableRaycaster>();
                    }

                    // The pointer raycaster's hit point is preferred. When it is null, the hand's
                    // own forward ray is cast below.
                    hit = _leftRaycaster?.NearObjectRaycastHit?.point;
                }
                else if (context.Hand == ControllerHand.Right)
                {
                    if (_rightRaycaster == null)
                    {
                        _rightRaycaster =
                            context.InteractHand.GetComponentInChildren<IPointableRaycaster>();
                    }

                    hit = _rightRaycaster?.NearObjectRaycastHit?.point;
                }

                if (!hit.HasValue)
                {
                    clicked = CheckCollisionWithPointerVR(context.InteractHand.transform, out percentage);
                }
                else
                {
                    percentage = GetPercentageByPosition(hit.Value);
                    clicked = true;
                }
            }

            if (clicked)
            {
                SetPercentage(percentage);
                return;
            }

            // On desktop a miss is silent; only VR logs it.
            if (ProjectData.PlatformMode != PlatformMode.Desktop)
            {
                Debug.LogError("Hand pointer not found");
            }
        }
    }
}
