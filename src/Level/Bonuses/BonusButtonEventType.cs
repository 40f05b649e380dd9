/*
 * Three bonus button event subtypes: BonusReady, BonusActivated and BonusDeactivated.
 */
namespace Level.Bonuses
{
    public enum BonusButtonEventType
    {
        BonusReady,
        BonusActivated,
        BonusDeactivated
    }
}
