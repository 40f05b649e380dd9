/*
 * Scene-wide tooltip that shows localized text and cost or reward icons beside a hovered level
 * object. Mouse events call Show(LevelObject), which chooses between a full task tooltip, the
 * state's plain tooltip text and a guard or attractor hint. Every path ends in the text overload,
 * which picks a background sprite by line count, activates the object and positions it at the end
 * of the frame inside the parent rect. The fields _levelObject, _task and _targetTransform
 * remember a shown task so that a resource change can rebuild its text in place. Hide clears them
 * unless a timed hide is pending.
 */
using System;
using System.Collections;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Tooltip;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Level
{
    public class Tooltip : SceneSingleton<Tooltip>
    {
        /// <summary>
        /// Hex colours without '#', written after "&lt;color=#" in TextMeshPro rich text.
        /// </summary>
        public const string GREEN_COLOR = "2B8E05";
        public const string NORMAL_COLOR = "45240c";
        public const string RED_COLOR = "C81200";

        private TextMeshProUGUI _text;
        private Image _image;

        [SerializeField]
        private Sprite[] _sprites;

        /// <summary>
        /// Pending timed hide. While it is set, Hide returns without hiding.
        /// </summary>
        private Coroutine _hideCoroutine;

        private LevelObject _levelObject;

        /// <summary>
        /// Set only by the task overload of Show. Together with _levelObject it lets
        /// OnResourceValueEvent refresh the costs.
        /// </summary>
        private Task _task;

        private Transform _targetTransform;

        protected override void Init()
        {
            // The tooltip starts hidden, and the listeners below stay registered while it is
            // inactive.
            gameObject.SetActive(false);
            _text = GetComponentInChildren<TextMeshProUGUI>(true);
            _image = GetComponent<Image>();
            SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResourceValueEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
        }
    
        private void OnLevelEvent(LevelEvent levelEvent)
        {
            if (levelEvent.EventSubtype == LevelEventType.COMPLETED)
            {
                Hide();
            }
        }
    
        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueEvent>(OnResourceValueEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
        }

        private void Show(LevelObject levelObject)
        {
            // An object without a current state gets no tooltip.
            if (levelObject.CurrentState == null)
            {
                return;
            }

            // One task that the level config does not restrict gets the full tooltip with costs
            // and rewards.
            if (levelObject.CurrentState.Tasks != null
                && levelObject.CurrentState.Tasks.Count == 1
                && !SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.RestrictedTasks.Contains(levelObject.CurrentState.Tasks[0]))
            {
                Show(levelObject, levelObject.CurrentState.Tasks[0]);
                return;
            }

            // One restricted task shows only the tooltip component's state text, with no costs. If
            // that text is missing or empty, nothing is shown.
            if (levelObject.CurrentState.Tasks != null
                  && levelObject.CurrentState.Tasks.Count == 1)
            {
                TooltipComponent tooltipComponent = levelObject.GetComponent<TooltipComponent>();
                string text = "";
                text += tooltipComponent == null || tooltipComponent.GetCurrentState() == null
                    ? ""
                    : SceneSingleton<LocalizationManager>.Instance.GetString(tooltipComponent.GetCurrentState().TooltipText);
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                // Localized strings contain a literal backslash-n. Turning it into a real newline
                // makes the line count pick the right background sprite.
                text = text.Replace("\\n", "\n");
                Show(levelObject, text);
                return;
            }

            // States with no task list, or with other than one task, fall through to the guard and
            // attractor hints.
            AttractorGuardTrapHighlight attractorGuardTrapHighlight = levelObject.GetComponent<AttractorGuardTrapHighlight>();

            if (attractorGuardTrapHighlight == null)
            {
                return;
            }

            // A guard hint needs the object to be listed as a guard and to be in a state whose
            // name contains "Idle". An attractor hint needs it to be the attractor in
            // "WaitForActivation".
            if (attractorGuardTrapHighlight.Guards.Contains(levelObject) && levelObject.CurrentStateName.Contains("Idle"))
            {
                Show(levelObject, SceneSingleton<LocalizationManager>.Instance.GetString("guard_tooltip"));
            }
            else if (attractorGuardTrapHighlight.Attractor == levelObject && levelObject.CurrentStateName == "WaitForActivation")
            {
                Show(levelObject, SceneSingleton<LocalizationManager>.Instance.GetString("attractor_tooltip"));    
            }
        }

        private void OnLevelMouseEvent(LevelMouseEvent levelMouseEvent)
        {
            // Hover events before the level starts are ignored.
            if (!SceneSingleton<Belmera.Game.Level.Level>.Instance.Started)
            {
                return;
            }

            LevelObject levelObject = levelMouseEvent.Target as LevelObject;

            if (levelObject == null)
            {
                return;
            }

            // MouseEnter shows the tooltip. Every other subtype except OnClick hides it, so a
            // click leaves the current tooltip open.
            if (levelMouseEvent.EventSubtype == LevelMouseEventType.MouseEnter && levelObject != null)
            {
                Show(levelObject);
            }
            else if (levelMouseEvent.EventSubtype != LevelMouseEventType.OnClick || levelObject == null)
            {
                Hide();
            }
        }
    
        private void OnResourceValueEvent(ResourceValueEvent resourceValueEvent)
        {
            if (_levelObject == null || _task == null)
            {
                return;
            }

            // refreshOnly rebuilds the text and sprite with fresh costs but does not move the
            // tooltip or restart DelayedShow.
            Show(_levelObject, _task, _targetTransform, true);
        }

        public void Show(LevelObject levelObject, string text, Transform targetTransform = null, float delay = -1, bool refreshOnly = false)
        {
            // An older timed hide is cancelled so it cannot close the tooltip being shown now.
            if (_hideCoroutine != null)
            {
                StopCoroutine(_hideCoroutine);
                _hideCoroutine = null;
            }
        
            // Example: "Build\n+5" splits into 2 parts and selects _sprites[1]. A text with no
            // newline uses _sprites[0], so _sprites needs at least as many entries as the text has
            // lines.
            int lineCount = text.Split(new[] {"\n"}, StringSplitOptions.None).Length;
            _image.sprite = _sprites[lineCount - 1];
            _image.SetNativeSize();
            _text.text = text;

            if (!refreshOnly)
            {
                gameObject.SetActive(true);
                // The tooltip is parked off screen until DelayedShow places it, so it is not seen
                // at a stale position for a frame.
                gameObject.transform.position = Camera.main.WorldToScreenPoint(Vector3.up * 1000); // off the screen
                StartCoroutine(DelayedShow(levelObject, targetTransform));
            }

            // A delay of zero or less, including the default -1, leaves the tooltip up until Hide
            // is called.
            if (delay > 0)
            {
                _hideCoroutine = StartCoroutine(DelayedHide(delay));
            }
        }

        private IEnumerator DelayedShow(LevelObject levelObject, Transform targetTransform = null)
        {
            // Waiting until the end of the frame lets the new text and native-size sprite settle
            // before the rect is measured for clamping.
            yield return new WaitForEndOfFrame();

            if (targetTransform == null)
            {
                gameObject.transform.position = Camera.main.WorldToScreenPoint(levelObject.transform.position + Vector3.up);
            }
            else
            {
                // A RectTransform target is taken as already being in screen space and is used
                // directly. Any other target is projected through the main camera.
                gameObject.transform.position = targetTransform is RectTransform
                    ? targetTransform.position + Vector3.up
                    : Camera.main.WorldToScreenPoint(targetTransform.position + Vector3.up);
            }

            RectTransform rectTransform = transform as RectTransform;
            rectTransform.ForceUpdateRectTransforms();
            RectTransform parentRectTransform = transform.parent.transform as RectTransform;
            Vector3 pos = rectTransform.localPosition;
            // These are the local positions at which the tooltip's rect edges meet the parent's
            // edges. Example: parent rect min x of -960 and tooltip rect min x of -150 give a
            // minPosition.x of -810, and with the 100 margin the lowest allowed x is -710.
            Vector3 minPosition = parentRectTransform.rect.min - rectTransform.rect.min;
            Vector3 maxPosition = parentRectTransform.rect.max - rectTransform.rect.max;
            pos.x = Mathf.Clamp(rectTransform.localPosition.x, minPosition.x + 100f, maxPosition.x - 100f);
            pos.y = Mathf.Clamp(rectTransform.localPosition.y, minPosition.y + 100f, maxPosition.y - 100f);
            rectTransform.localPosition = pos;
        }

        private IEnumerator DelayedHide(float delay)
        {
            yield return new WaitForSeconds(delay);
            // The field is cleared before calling Hide, because Hide returns early while it is
            // set.
            _hideCoroutine = null;
            Hide();
        }

        public void Show(LevelObject levelObject, Task task, Transform targetTransform = null, bool refreshOnly = false)
        {
            // Stored so that OnResourceValueEvent can call this overload again with refreshOnly.
            _levelObject = levelObject;
            _task = task;
            _targetTransform = targetTransform;
            string text = "";
            // Text priority is the localized task description, then the tooltip component's state
            // text, then the task asset's name.
            if (string.IsNullOrEmpty(task.TaskDescription))
            {
                TooltipComponent tooltipComponent = levelObject.GetComponent<TooltipComponent>();
                text += tooltipComponent == null || tooltipComponent.GetCurrentState() == null
                    ? task.name ?? ""
                    : SceneSingleton<LocalizationManager>.Instance.GetString(tooltipComponent.GetCurrentState().TooltipText);
            }
            else
            {
                text += SceneSingleton<LocalizationManager>.Instance.GetString(task.TaskDescription);
            }

            text = text.Replace("\\n", "\n");
            // First line: worker costs are appended as sprite icons only, after the description.
            text =
                task.GetCurrentCosts(levelObject).Aggregate(text, (current, cost) => current + (cost.Resource is WorkerResource
                    ? " <sprite=\"" + cost.Resource.name + "\" index=0>"
                    : ""));
            text += "\n";
            // Second line: each non-worker cost appears as an icon and a count, coloured red when
            // GetCostColor finds it unavailable.
            text =
                task.GetCurrentCosts(levelObject).Aggregate(text, 
                    (current, cost) => current + (!(cost.Resource is WorkerResource)
                        ? $"<sprite=\"{cost.Resource.name}\" index=0><color=#{GetCostColor(cost)}>{cost.ResourceCount}</color>"
                        : ""));
            // Trimming drops the newline added above when there are no non-worker costs.
            text = text.Trim();

            if (task != null)
            {
                WorkComponent workComponent = levelObject.GetComponent<WorkComponent>();

                if (workComponent != null)
                {
                    // Reward line: the resources a worker yields in the state reached after the
                    // task, prefixed with "+" and shown in green.
                    var result = workComponent.GetResourcesForWorker(levelObject.GetStateNameAfterTask(task: task));
                    if (result != null && result.Count() > 0)
                    {
                        text += "\n+";
                        text = result.Aggregate(text, (current, resource) => current + $"<sprite=\"{resource.Resource.name}\" index=0><color=#{GREEN_COLOR}>{resource.Count}</color>");
                    }
                }
            }
            text = text.Trim();
            Show(levelObject, text, targetTransform, refreshOnly: refreshOnly);
        }

        public void Hide()
        {
            // While a timed hide is pending, this call does nothing and the tooltip stays until
            // the timer ends.
            if (_hideCoroutine != null)
            {
                return;
            }

            _levelObject = null;
            _task = null;
            _targetTransform = null;

            gameObject.SetActive(false);
        }

        private string GetCostColor(TaskCost taskCost)
        {
            if (!taskCost.IsAvailable())
            {
                return RED_COLOR;
            }

            return NORMAL_COLOR;
        }
    }
}
