/*
 * A progress bar that tracks one level object at a time, held in _currentLevelObject. Start
 * subscribes to mouse, work, producer, task-queue and mechanism events, then deactivates the bar.
 * A mouse entering an object with an active work or producer component, or a task with WorkTime of
 * at least 1 reaching the queue, shows the bar under that object. Later events fill the bar from
 * the matching component's progress or hide it. Every component handler ignores events whose
 * target is not the tracked object. Hide clears that object, and OnDestroy removes the listeners.
 */
using System.Collections;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Level
{
    public class WorkProgressDrawer : MonoBehaviour
    {
        [SerializeField] private GameObject _workProgress;
        [SerializeField] private Image _bar;

        /// <summary>
        /// Null while hidden; the event handlers compare incoming targets against this object.
        /// </summary>
        private LevelObject _currentLevelObject;

        private void Start()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<WorkComponentEvent>(OnWorkComponentEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<GizbornMechanismEvent>(OnGizborn);
            // The listeners stay registered while the object is inactive, and isActiveAndEnabled
            // later tells the mouse handler whether a bar is showing.
            gameObject.SetActive(false);
        }

        private void OnGizborn(GizbornMechanismEvent gizbornMechanismEvent)
        {
            if (gizbornMechanismEvent.Target != _currentLevelObject) return;
            // Fire hides the bar, and any other mechanism event refreshes the fill from the
            // mechanism's ratio.
            if (gizbornMechanismEvent.EventSubtype == GizbornMechanismEventType.Fire)
            {
                Hide();
                return;
            }

            UpdateGizborn(gizbornMechanismEvent.Target.GetComponent<GizbornMechanism>());
        }

        private void OnTaskEvent(TaskInQueueEvent taskInQueueEvent)
        {
            if (taskInQueueEvent.EventSubtype == TaskManagerEventType.ADDED_TO_QUEUE)
            {
                // Started on the Level singleton because this object is usually inactive while
                // hidden, and Unity refuses to start coroutines on an inactive GameObject.
                SceneSingleton<Belmera.Game.Level.Level>.Instance.StartCoroutine(DelayedTaskShow(taskInQueueEvent.Target));
            }
            else if (taskInQueueEvent.EventSubtype == TaskManagerEventType.TaskDequeued)
            {
                Hide();
            }
        }

        private IEnumerator DelayedTaskShow(TaskInQueue taskInQueue)
        {
            yield return new WaitForEndOfFrame();
            var workComponent = taskInQueue.Target.GetComponent<WorkComponent>();
            // The WorkTime cutoff of 1 is the same one that UpdateWorkComponent uses to hide the
            // bar.
            if (workComponent != null && workComponent.WorkTime >= 1)
            {
                Show(taskInQueue.Target);
            }
        }

        private void OnDestroy()
        {
            // The null-conditional skips removal when the EventManager singleton no longer exists.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkComponentEvent>(OnWorkComponentEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<GizbornMechanismEvent>(OnGizborn);
        }

        private void OnProducerComponentEvent(ObjectProducerEvent objectProducerEvent)
        {
            if (objectProducerEvent.Target.LevelObject != _currentLevelObject) return;
            // A state change hides the bar, and any other producer event updates the fill from the
            // producer's progress.
            if (objectProducerEvent.EventSubtype == ObjectProducerEventType.ComponentStateChanged)
            {
                Hide();
                return;
            }

            UpdateProducerComponent(objectProducerEvent.Target);
        }

        private void OnWorkComponentEvent(WorkComponentEvent workComponentEvent)
        {
            if (workComponentEvent.Target.LevelObject != _currentLevelObject) return;
            // WorkStarted hides the bar, and any other work event updates the fill.
            if (workComponentEvent.EventSubtype == WorkComponentEventType.WorkStarted)
            {
                Hide();
                return;
            }

            UpdateWorkComponent(workComponentEvent.Target);
        }

        private void OnLevelMouseEvent(LevelMouseEvent levelMouseEvent)
        {
            // Mouse enter is handled only while the bar is hidden and mouse leave only while it is
            // shown, so entering a second object cannot move a visible bar.
            if (!isActiveAndEnabled && levelMouseEvent.EventSubtype == LevelMouseEventType.MouseEnter)
            {
                var levelObject = levelMouseEvent.Target as LevelObject;

                if (levelObject == null) return;

                var workComponent = levelObject.GetComponent<WorkComponent>();
                var producer = levelObject.GetComponent<ObjectProducerComponent>();
                // Returns unless at least one of the work component or the producer exists and is
                // active.
                if ((workComponent == null || !workComponent.Active) && (producer == null || !producer.Active)) return;
                var gizbornMechanism = levelObject.GetComponent<GizbornMechanism>();
                // Objects with a mechanism show the bar only while it is Processing, and they fill
                // it from the mechanism's ratio instead of work or producer progress.
                if (gizbornMechanism != null)
                {
                    if (gizbornMechanism.State == GizbornMechanism.GizbornMechanismState.Processing)
                    {
                        Show(levelObject);
                        UpdateGizborn(gizbornMechanism);
                    }
                    return;
                }


                Show(levelObject);
                // Both updates run, and each returns early on a null or inactive component, so
                // when both are active the producer's progress is written last.
                UpdateWorkComponent(workComponent);
                UpdateProducerComponent(producer);
            }
            else if (isActiveAndEnabled && levelMouseEvent.EventSubtype == LevelMouseEventType.OnMouseLeave)
            {
                Hide();
            }
        }


        private void Show(LevelObject levelObject)
        {
            // Reset so the previous object's fill is not shown before an update call sets a new
            // value.
            _bar.fillAmount = 0;
            gameObject.SetActive(true);

            _currentLevelObject = levelObject;
            // A producer without a work component has no work point: the bar goes under the object itself.
            var workComponent = levelObject.GetComponent<WorkComponent>();
            var barPosition = levelObject.transform.position;
            if (workComponent != null)
            {
                var navGraphPoint = workComponent.GetWorkpoint();
                Debug.Log(navGraphPoint.transform.position);
                // Anchors the bar at the work point's position plus its Center offset.
                barPosition = navGraphPoint.transform.position + new Vector3(navGraphPoint.Center.x, navGraphPoint.Center.y);
            }
            // Converts the point 0.4 world units below the anchor into screen coordinates for the
            // UI element.
            transform.position = Camera.main.WorldToScreenPoint(barPosition + Vector3.down * 0.4f);

            var rt = transform as RectTransform;
            var appRect = transform.parent.transform as RectTransform;

            Vector3 pos = rt.localPosition;
            Vector3 minPosition = appRect.rect.min - rt.rect.min;
            Vector3 maxPosition = appRect.rect.max - rt.rect.max;

            // Only y is clamped, so the bar's rect stays inside the parent rect with the upper
            // limit lowered by a further 150. For example, parent min.y -540 and max.y 540 with
            // bar min.y -10 and max.y 10 give a range of -530 to 380.
            pos.y = Mathf.Clamp(rt.localPosition.y, minPosition.y, maxPosition.y - 150);
            rt.localPosition = pos;
        }

        private void UpdateWorkComponent(WorkComponent workComponent)
        {
            if (workComponent == null || !workComponent.Active) return;
            // WorkTime under 1 hides the bar instead of updating it.
            if (workComponent.WorkTime < 1)
            {
                Hide();
                return;
            }

            _bar.fillAmount = workComponent.WorkProgress;
        }

        private void UpdateProducerComponent(ObjectProducerComponent producerComponent)
        {
            if (producerComponent == null || !producerComponent.Active) return;
            _bar.fillAmount = producerComponent.Progress;
        }

        private void UpdateGizborn(GizbornMechanism gizbornMechanism)
        {
            if (gizbornMechanism == null) return;
            _bar.fillAmount = gizbornMechanism.Ratio;
        }

        private void Hide()
        {
            // Clearing the target makes every component handler ignore further events until Show
            // selects a new object.
            _currentLevelObject = null;
            gameObject.SetActive(false);
        }
    }
}
