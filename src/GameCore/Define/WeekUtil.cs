/*
 * Extension that maps each of the seven Week members to its one-character Japanese day name.
 */
namespace GameCore.Define
{
    public static class WeekUtil
    {
        public static string ToStringJP(this Week week)
        {
            switch (week)
            {
                case Week.Sun:
                    return "日";
                case Week.Mon:
                    return "月";
                case Week.Tue:
                    return "火";
                case Week.Wed:
                    return "水";
                case Week.Thu:
                    return "木";
                case Week.Fri:
                    return "金";
                case Week.Sat:
                    return "土";
                default:
                    // Any other value, such as an out-of-range integer cast to Week, falls through
                    // to this marker.
                    return "無";
            }
        }
    }
}
