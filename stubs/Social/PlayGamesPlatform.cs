// Stands in for the Google Play Games plug-in (GooglePlayGames): the platform is configured and activated
// locally; sign-in and scores then go through UnityEngine.Social.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        static PlayGamesClientConfiguration? configuration;

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
        }

        public static void Activate()
        {
            if (configuration == null)
            {
                configuration = new PlayGamesClientConfiguration.Builder().Build();
            }
        }
    }
}
