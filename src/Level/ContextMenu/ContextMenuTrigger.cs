/*
 * A level trigger asset that reacts to context menu events about one configured task. It accepts
 * an event only when the event's task is that same task asset.
 */
using Belmera.Common.Triggers;
using Belmera.Game.TaskManagement;
using UnityEngine;

namespace Level.ContextMenu
{
    [CreateAssetMenu(menuName = "CountryHeroes/Triggers/ContextMenu", fileName = "ContextMenuTrigger")]
    public class ContextMenuTrigger: Trigger<ContextMenuEvent, ContextMenuEventType, Task>
    {
        [SerializeField] 
        private Task _task;

        public override bool EventFitsConditions(ContextMenuEvent triggerEvent, TriggerHandler<ContextMenuEvent, ContextMenuEventType, Task> triggerHandler)
        {
            return triggerEvent.Target == _task;
        }
    }
}
