namespace Util.Sounds
{
    /// <summary>
    /// Sound effects; each name is its clip's file name under Resources/Sounds/SE.
    /// </summary>
    public enum SE
    {
        Decision,
        menu_push,
        OK,
        sound,
        Write,
        SE_05,
        SE_0_1,
        SE_0_2,
        SE_1_2,
        SE_1_4,
        SE_1_5,
        SE_1_6,
        SE_1_7,
        SE_1_8,
        SE_1_10,
        Voice302,
        ふわ_浮上_短,
    }
}
