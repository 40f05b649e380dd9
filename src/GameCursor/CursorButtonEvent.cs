/*
 * Pairs a cursor hover subtype with the CursorButton that raised it, for CursorManager to read.
 */
using Belmera.Common.Events;

namespace GameCursor
{
    public class CursorButtonEvent: BaseEvent<CursorButtonEventType, CursorButton>
    {
        public CursorButtonEvent(CursorButtonEventType subtype, CursorButton target)
        {
            Target = target;
            EventSubtype = subtype;
        }
    }
}
