/*
 * The seven weekdays, Sun through Sat, valued 0 to 6.
 */
namespace GameCore.Define
{
    public enum Week
    {
        Sun,
        Mon,
        Tue,
        Wed,
        Thu,
        Fri,
        Sat,
    }
}
