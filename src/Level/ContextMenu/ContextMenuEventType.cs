/*
 * Holds a single context-menu event subtype, NO_RESOURCE, and nothing else.
 */
namespace Level.ContextMenu
{
    public enum ContextMenuEventType
    {
        NO_RESOURCE
    }
}
