// Stands in for the ad SDK's (ADG) rewarded movie slot: it loads at once and reports ADGMovieReceiveAd; a shown
// movie plays through, reporting ADGMovieComplete and then ADGMovieClose. Reports go by SendMessage to the object
// named MessageObjName with the location id as the message.
public static class ADGMovieReward
{
    public static string AndroidLocationID;
    public static string MessageObjName;

    static bool created;
    static bool loaded;

    public static void initMovieADG() => created = true;

    public static void loadMovieADG()
    {
        if (created)
        {
            loaded = true;
            ADGMessage.Send(MessageObjName, "ADGMovieReceiveAd", AndroidLocationID);
        }
    }

    public static void showMovieADG()
    {
        if (!loaded)
        {
            return;
        }
        loaded = false;
        ADGMessage.Send(MessageObjName, "ADGMovieComplete", AndroidLocationID);
        ADGMessage.Send(MessageObjName, "ADGMovieClose", AndroidLocationID);
    }

    public static void finishADG()
    {
        created = false;
        loaded = false;
    }
}
