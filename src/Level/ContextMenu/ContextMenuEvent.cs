/*
 * Carries a context menu outcome, such as a task lacking resources, together with the task it
 * concerns.
 */
using Belmera.Common.Events;
using Belmera.Game.TaskManagement;

namespace Level.ContextMenu
{
    public class ContextMenuEvent: BaseEvent<ContextMenuEventType, Task>
    {
        public ContextMenuEvent(ContextMenuEventType eventType, Task target)
        {
            EventSubtype = eventType;
            Target = target;
        }
    }
}
