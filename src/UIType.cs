/// <summary>
/// Which canvas a UICanceller hides; a UIStoper with the same type shows only while none exists.
/// </summary>
public enum UIType
{
    Bottom,
}
