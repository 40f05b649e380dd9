/*
 * An event carrying a charge or fire subtype and the level object that raised it.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;

namespace Level
{
    public class GizbornMechanismEvent : BaseEvent<GizbornMechanismEventType, LevelObject>
    {
        public GizbornMechanismEvent(GizbornMechanismEventType subtype, LevelObject target)
        {
            Target = target;
            EventSubtype = subtype;
        }
    }
}
