/*
 * Shows one resource's count as a sprite tag followed by a number, refreshed on every
 * ResourceValueEvent, and shows a localized tooltip on hover. On a NO_RESOURCE event for its own
 * resource it blinks red while pulsing in scale. A STOP_BLINK event for any resource resets every
 * indicator. _blink holds the running sequence so that a new blink or a stop can finish it first.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

using Resource = Belmera.Game.Resources.Resource;

using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;

namespace Level {
    public class ResourceIndicator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        private const float BLINK_DELAY = 0.2f;
        [SerializeField] private Resource _resource;
        private Color _initialColor;
        private TextMeshProUGUI _text;
        private Sequence _blink;

        public Resource resource {
            get { return _resource; }
        }

        private void Awake() {
            _text = GetComponent<TextMeshProUGUI>();
            _initialColor = _text.color;
            UpdateResources();
            EventManager.Instance.AddEventListener<ResourceValueEvent>(OnResources);
            EventManager.Instance.AddEventListener<NoResourceEvent>(
                    OnNoResourceEvent
                    );
        }

        /// <summary>
        /// STOP_BLINK is not filtered by target, so every indicator resets; control then reaches
        /// the next check and returns there.
        /// </summary>
        private void OnNoResourceEvent(NoResourceEvent noResourceEvent) {
            if (noResourceEvent.EventSubtype == NoResourceEventType.STOP_BLINK) {
                _blink?.Complete();
                _blink = null;
                _text.color = _initialColor;
                _text.transform.localScale = Vector3.one;
            }

            if (noResourceEvent.EventSubtype != NoResourceEventType.NO_RESOURCE) {
                return;
            }
            if (noResourceEvent.Target != _resource) {
                return;
            }
            // Completing jumps the previous sequence to its end state, and its onComplete clears
            // _blink; the text state is then reset and a new sequence is built.
            _blink?.Complete();
            _text.color = _initialColor;
            _text.transform.localScale = Vector3.one;

            Sequence blink = DOTween.Sequence();
            _blink = blink;
            // Four cycles of 0.4 s each, 1.6 s in all. Colours are appended back to back, and each
            // scale tween is inserted at the matching start time (i*0.4 for up, i*0.4+0.2 for
            // down), so it runs in parallel with its colour change.
            for (int i = 0; i < 4; i++) {
                blink.Append(_text.DOColor(new Color(215f / 255f, 0, 0), BLINK_DELAY));
                blink.Insert(
                        i * BLINK_DELAY * 2,
                        _text.transform.DOScale(1.5f, BLINK_DELAY)
                        );
                blink.Append(_text.DOColor(_initialColor, BLINK_DELAY));
                blink.Insert(
                        i * BLINK_DELAY * 2 + BLINK_DELAY,
                        _text.transform.DOScale(1f, BLINK_DELAY)
                        );
            }
            blink.onComplete = () => _blink = null;
        }

        private void OnDestroy() {
            EventManager.Instance?.RemoveEventListener<ResourceValueEvent>(OnResources);
            EventManager.Instance?.RemoveEventListener<NoResourceEvent>(
                    OnNoResourceEvent
                    );
        }
        private void OnResources(ResourceValueEvent resourceValueEvent) {
            UpdateResources();
        }

        private void UpdateResources() {
            // Refreshes no matter which resource changed; for a resource named Wood with 5 units
            // this yields <sprite="BigWood" index=0>5.
            _text.text = "<sprite=\"Big" + _resource.name + "\" index=0>"
                    + Belmera.Game.Level.Level.Instance.GetResourceCount(_resource);
        }
        public void OnPointerEnter(PointerEventData eventData) {
            // The tooltip text is the localization entry keyed by the resource name in lower case.
            Tooltip.Instance.Show(
                    null,
                    SceneSingleton<LocalizationManager>.Instance.GetString(resource.name.ToLower()),
                    transform);
        }
        public void OnPointerExit(PointerEventData eventData) {
            Tooltip.Instance.Hide();
        }
    }
}
