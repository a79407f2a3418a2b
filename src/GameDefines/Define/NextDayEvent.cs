namespace GameDefines.Define
{
    /// <summary>
    /// Bits returned by Calendar.nextDay and read by Company.EventExit.
    /// </summary>
    [System.Flags]
    public enum NextDayEvent
    {
        UpWeek = 1,     // 週末（5日目を過ぎた）
        UpMonth = 2,    // 月末
        UpDay = 4,      // 週が替わった
        SetIncome = 8,  // 賞与支給月（8月、1月に替わったとき）
        UpYear = 16,    // 年替わり（チェックポイント）
        Bonus = 32,
    }
}
