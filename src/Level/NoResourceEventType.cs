/*
 * Holds two event subtypes, NO_RESOURCE and STOP_BLINK, with no other members.
 */
namespace Level {
    public enum NoResourceEventType {
        NO_RESOURCE,
        STOP_BLINK
    }
}
