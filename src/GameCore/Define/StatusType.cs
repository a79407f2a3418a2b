namespace GameCore.Define
{
    /// <summary>
    /// 状態。値は StatusName の表の順（待機、啓蒙、営業、出向）。
    /// </summary>
    public enum StatusType : byte
    {
        Wait = 0,
        Educate = 1,
        Sales = 2,
        Work = 3,
    }
}
