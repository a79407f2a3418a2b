namespace GameCore.Define
{
    /// <summary>
    /// 役職。値は RollName の表と GlobalConfiglation.HierarchySize の添字に合わせる。
    /// </summary>
    public enum RollType : byte
    {
        Undefined = 0,
        President = 1,
        Director = 2,
        Manager = 3,
        Leader = 4,
        Member = 5,
        Retiree = 6,
        Applicant = 7,
    }
}
