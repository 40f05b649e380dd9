/*
 * Carries a bonus button phase change, such as activation or readiness, together with the bonus it
 * concerns.
 */
using Belmera.Common.Events;
using Belmera.Game.Bonuses;

namespace Level.Bonuses
{
    public class BonusButtonEvent: BaseEvent<BonusButtonEventType, Bonus>
    {
        public BonusButtonEvent(BonusButtonEventType eventType, Bonus target)
        {
            EventSubtype = eventType;
            Target = target;
        }
    }
}
