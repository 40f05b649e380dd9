/*
 * Event carrying a resource target and a NoResourceEventType subtype; ResourceIndicator listens
 * for it to blink or reset.
 */
using Belmera.Common.Events;
using Resource = Belmera.Game.Resources.Resource;

namespace Level {
    public class NoResourceEvent : BaseEvent<
            NoResourceEventType, Resource> {
        public NoResourceEvent(NoResourceEventType subtype,
                Resource target) {
            Target = target;
            EventSubtype = subtype;
        }
    }
}
