/// <summary>AndroidソーシャルIDを列挙する定数を定義するクラス</summary>
public static class GPGSIds
{
    /// <summary>
    /// Constants are compiled into each caller, so changing an ID means rebuilding the code that
    /// uses it.
    /// </summary>
    public const string leaderboard = "YOUR_LEADERBOARD_ID";
    
    public const string leaderboard_2 = "YOUR_LEADERBOARD_ID_2";
}
