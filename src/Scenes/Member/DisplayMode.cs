namespace Scenes.Member
{
    /// <summary>
    /// 社員一覧の表示モード。値は DisplayModeName の表の添字。
    /// </summary>
    public enum DisplayMode
    {
        Parameters = 1,
        Position = 2,
        Payment = 3,
    }
}
