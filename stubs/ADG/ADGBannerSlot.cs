// Stands in for the ad SDK's (ADG) banner slot classes ADGUnitySDK, ADGBottom and ADGRectangle1-3. There is no ad
// network: a slot loads at once and reports to the game as the plug-in does, by SendMessage to the object named
// MessageObjName with the slot's location id as the message. Each slot class keeps its own settings (the static
// members of ADGBannerSlot<T> are per slot class).
using UnityEngine;

public abstract class ADGBannerSlot<TSlot> where TSlot : ADGBannerSlot<TSlot>
{
    public static string AdType;
    public static int Width;
    public static int Height;
    public static float Scale;
    public static string AndroidLocationID;
    public static string Horizontal;
    public static string Vertical;
    public static int[] Margin;
    public static string MessageObjName;

    static bool created;

    /// <summary>Whether the banner is on screen (for tests).</summary>
    public static bool IsShown { get; private set; }

    public static bool canCallADG() => created;

    public static void initADG()
    {
        created = true;
        IsShown = true;
        loadADG();
    }

    public static void loadADG()
    {
        if (created)
        {
            ADGMessage.Send(MessageObjName, "ADGReceiveAd", AndroidLocationID);
        }
    }

    public static void showADG() => IsShown = created;

    public static void hideADG() => IsShown = false;

    /// <summary>The margins the banner was last moved to (for tests).</summary>
    public static int[] ShownMargin { get; private set; }

    // The banner has no place on a console screen; its margins are kept, not drawn.
    public static void changeMarginADG(int[] margin) => ShownMargin = margin;

    public static void finishADG()
    {
        created = false;
        IsShown = false;
    }
}

public class ADGUnitySDK : ADGBannerSlot<ADGUnitySDK> { }

public class ADGBottom : ADGBannerSlot<ADGBottom> { }

public class ADGRectangle1 : ADGBannerSlot<ADGRectangle1> { }

public class ADGRectangle2 : ADGBannerSlot<ADGRectangle2> { }

public class ADGRectangle3 : ADGBannerSlot<ADGRectangle3> { }

static class ADGMessage
{
    // The plug-in calls back the named object with the slot's location id.
    internal static void Send(string objName, string method, string locationId)
    {
        if (!string.IsNullOrEmpty(objName))
        {
            GameObject.Find(objName)?.SendMessage(method, locationId ?? string.Empty);
        }
    }
}
