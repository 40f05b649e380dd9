/*
 * Keeps one screen-space check mark on show for each task that has started in the task queue. On a
 * Started event it takes a mark from the prefab cache and places it under the initiator's work
 * point. On Finished, Failed or Aborted it returns that mark to the cache. The dictionary ties
 * each task to its mark, so the end event frees the right instance.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.NavGraph;
using Belmera.Game.TaskManagement;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Level
{
    public class TaskMarkDrawer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _checkIcon;

        private CachablePrefab _checkIconCachable;

        /// <summary>
        /// Keys are tasks still running. Adding a task that is already present throws, so the same
        /// task must not start twice without ending in between.
        /// </summary>
        private Dictionary<TaskInQueue, GameObject> _existingMarks;

        private void Awake()
        {
            _existingMarks = new Dictionary<TaskInQueue, GameObject>();
            _checkIconCachable = _checkIcon.GetComponent<CachablePrefab>();
            // The dictionary is created above before this subscription, so an event that arrives
            // at once finds it ready.
            SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
        }

        private void OnDestroy()
        {
            // The null-conditional skips removal when the event manager no longer exists during
            // teardown.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
        }

        private void OnTaskManagerEvent(TaskInQueueEvent taskManagerEvent)
        {
            switch (taskManagerEvent.EventSubtype)
            {
                case TaskManagerEventType.Started:
                    GameObject checkMark = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_checkIconCachable);
                    // Passing false keeps the cached instance's local values, which the two lines
                    // below overwrite.
                    checkMark.transform.SetParent(transform, false);
                    NavGraphPoint navpoint = taskManagerEvent.Target.Initiator.GetComponent<WorkComponent>().GetWorkpoint();
                    // The screen point is the work point's position plus its Center offset,
                    // lowered by 0.2. It is computed once, so the mark does not follow later
                    // camera moves.
                    checkMark.transform.position = Camera.main.WorldToScreenPoint(navpoint.transform.position + new Vector3(navpoint.Center.x, navpoint.Center.y) + Vector3.down * 0.2f);
                    checkMark.transform.localScale = Vector3.one;
                    _existingMarks.Add(taskManagerEvent.Target, checkMark);
                    break;
                case TaskManagerEventType.Finished:
                case TaskManagerEventType.Failed:
                case TaskManagerEventType.Aborted:
                    // An end event for a task that never got a mark is ignored.
                    if (_existingMarks.ContainsKey(taskManagerEvent.Target))
                    {
                        SceneSingleton<PrefabsCache>.Instance?.FreeCachedInstance(_existingMarks[taskManagerEvent.Target].GetComponent<CachablePrefab>());
                        _existingMarks.Remove(taskManagerEvent.Target);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
