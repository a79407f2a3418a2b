// Stands in for the ad SDK's (ADG) interstitial slot classes ADGInterstitial1-2: a slot loads at once and
// reports ADGReceiveAd; a shown interstitial has no one to look at it, so it closes at once and reports
// ADGInterstitialClose as the plug-in does when its close button is pressed. Each slot class keeps its own
// settings.
public abstract class ADGInterstitialSlot<TSlot> where TSlot : ADGInterstitialSlot<TSlot>
{
    public static string AndroidInterLocationID;
    public static byte BackgroundType;
    public static byte CloseButtonType;
    public static bool IsPercentage;
    public static bool IsPreventAccidentClick;
    public static bool IsInterstitialFullScreen;
    public static string MessageObjName;

    static bool created;
    static bool loaded;

    public static bool canCallADG() => created;

    public static void initInterADG() => created = true;

    public static void loadInterADG()
    {
        if (created)
        {
            loaded = true;
            ADGMessage.Send(MessageObjName, "ADGReceiveAd", AndroidInterLocationID);
        }
    }

    public static void showInterADG()
    {
        if (!created || !loaded)
        {
            return;
        }
        loaded = false;
        ADGMessage.Send(MessageObjName, "ADGInterstitialClose", AndroidInterLocationID);
    }

    // A shown interstitial is already closed (see showInterADG).
    public static void dismissInterADG() { }

    public static void finishADG()
    {
        created = false;
        loaded = false;
    }
}

public class ADGInterstitial1 : ADGInterstitialSlot<ADGInterstitial1> { }

public class ADGInterstitial2 : ADGInterstitialSlot<ADGInterstitial2> { }
