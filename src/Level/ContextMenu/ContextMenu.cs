/*
 * Turns a click on a level object into a task request, a cancellation or an explanation of why the
 * task can't run. Clicks are handled only once the level has started, and only the first task of
 * the object's current state is considered. The base navigation point, found by tag in Init, is
 * the start from which a free waypoint must be reachable. Failures play a warning sound and show a
 * tooltip, and missing resources also dispatch events for other components.
 */
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.NavGraph;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using System.Linq;
using Belmera.Common.Localization;
using Level.Tutorial;
using Belmera.Game.LevelObject.Components.Work;

namespace Level.ContextMenu
{
    public class ContextMenu : SceneSingleton<ContextMenu>
    {
        public NavGraphPoint BasePoint => _basePoint;
        
        [SerializeField]
        private string _baseTag;
        
        private NavGraphPoint _basePoint;
        
        [SerializeField]
        public AudioData TaskUnavailableSound;

        [SerializeField]
        private AudioData _levelObjectClick;
        
        
        protected override void Init()
        {
            // Init needs an object tagged with _baseTag that carries a NavGraphPoint in the scene.
            _basePoint = GameObject.FindGameObjectWithTag(_baseTag).GetComponent<NavGraphPoint>();
            EventManager.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEventHandler);
        }

        protected override void OnDestroy()
        {
            EventManager.Instance?.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEventHandler);
            base.OnDestroy();
        }

        private void OnLevelMouseEventHandler(LevelMouseEvent levelMouseEvent)
        {
            if (!Belmera.Game.Level.Level.Instance.Started) return;
            switch (levelMouseEvent.EventSubtype)
            {
                case LevelMouseEventType.OnClick:
                    var levelObject = levelMouseEvent.Target as Belmera.Game.LevelObject.LevelObject;
                    if (!levelObject) return;
                
                    var workComponent = levelObject.GetComponent<WorkComponent>();
                    // Clicking an object whose task is queued but not yet started cancels that
                    // task, before any new task is considered.
                    if (workComponent != null && workComponent.CurrentTask != null && !workComponent.WorkStarted)
                    {
                        TaskManager.Instance.CancelTask(workComponent.CurrentTask);
                        return;
                    }

                    // The click is ignored for objects without tasks and for objects whose first
                    // task the level config restricts.
                    if (levelObject.CurrentState?.Tasks != null && levelObject.CurrentState.Tasks.Count > 0 &&
                        !Belmera.Game.Level.Level.Instance.LevelConfig.RestrictedTasks.Contains(levelObject.CurrentState.Tasks[0]))
                    {
                        // If there is no work component, or no free waypoint reachable from the
                        // base's edges, the player hears a warning and sees a no_path tooltip, and
                        // the blocked path is drawn.
                        if (workComponent == null || workComponent.GetNearestFreeWaypointWithDistance(_basePoint.AffectedEdges).Item1 == null)
                        {
                            AudioManager.Instance.PlaySound(null, TaskUnavailableSound);
                            Tooltip.Instance.Show(levelObject, SceneSingleton<LocalizationManager>.Instance.GetString("no_path"));
                            BlockedPathDrawer.Instance.Show(workComponent, _basePoint);
                        }
                        else
                        {
                            // Any blinking no-resource indicators are told to stop before the new
                            // attempt.
                            EventManager.Instance.DispatchEvent(new NoResourceEvent(NoResourceEventType.STOP_BLINK, null));
                            // When the tutorial lists tasks, that list acts as an allow-list: an
                            // object with none of those tasks ignores the click.
                            if (TutorialUI.Instance.RestrictedTasks != null && TutorialUI.Instance.RestrictedTasks.Length > 0 && !TutorialUI.Instance.RestrictedTasks.Intersect(levelObject.CurrentState.Tasks).Any())
                                return;

                            if (levelObject.CurrentState.Tasks[0].IsTaskAvailable(levelObject) && (workComponent == null || !workComponent.WorkStarted))
                            {
                                AudioManager.Instance.PlaySound(null, _levelObjectClick);
                                TaskManager.Instance.AddTask(levelObject, levelObject.CurrentState.Tasks[0]);
                            }
                            else
                            {
                                var workerResource = false;
                                AudioManager.Instance.PlaySound(null, TaskUnavailableSound);
                                // Each cost the level can't cover raises two events; for example,
                                // a cost of 3 of a resource the level holds 1 of. A single lacking
                                // worker resource switches the tooltip from no_resources to
                                // no_heroes.
                                foreach (var cost in levelObject.CurrentState.Tasks[0].GetCurrentCosts(levelObject))
                                {
                                    if (Belmera.Game.Level.Level.Instance.GetResourceCount(cost.Resource) < cost.ResourceCount)
                                    {
                                        if (cost.Resource is Belmera.Game.Resources.WorkerResource)
                                            workerResource = true;
                                        EventManager.Instance.DispatchEvent(new ContextMenuEvent(ContextMenuEventType.NO_RESOURCE, levelObject.CurrentState.Tasks[0]));
                                        EventManager.Instance.DispatchEvent(new NoResourceEvent(NoResourceEventType.NO_RESOURCE, cost.Resource));
                                    }
                                }
                                Tooltip.Instance.Show(levelObject, workerResource ? SceneSingleton<LocalizationManager>.Instance.GetString("no_heroes") : SceneSingleton<LocalizationManager>.Instance.GetString("no_resources"));
                            }
                        }
                    }

                    break;
            }
        }
    }
}
