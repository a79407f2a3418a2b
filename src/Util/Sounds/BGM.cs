namespace Util.Sounds
{
    /// <summary>
    /// Music; each name is its clip's file name under Resources/Sounds/BGM.
    /// </summary>
    public enum BGM
    {
        BGM_01,
        BGM_02,
        NOMAL_BGM,
        Audience_BGM_Large,
    }
}
