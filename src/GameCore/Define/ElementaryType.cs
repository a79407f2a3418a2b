namespace GameCore.Define
{
    /// <summary>
    /// 最低学歴の条件。Recruit.MaxApplicant / ApplicantRate が値で分岐する。
    /// </summary>
    public enum ElementaryType : byte
    {
        Welcome = 1,
        Permit = 2,
        Cannot = 3,
    }
}
