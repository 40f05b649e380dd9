/*
 * Three game modes a profile can hold: Normal, Timer and TUTORIAL.
 */
namespace Profile
{
    public enum GameMode
    {
        Normal,
        Timer,
        TUTORIAL
    }
}
