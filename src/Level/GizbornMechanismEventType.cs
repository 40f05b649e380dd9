/*
 * Two subtypes: one for a mechanism charging, one for it firing.
 */
namespace Level
{
    public enum GizbornMechanismEventType
    {
        Charge,
        Fire
    }
}
