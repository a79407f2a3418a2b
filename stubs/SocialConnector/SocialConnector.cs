// Stands in for the SocialConnector share plug-in: a post is printed (service, text, url, image path) and the
// callback answers sent. The share app is in front meanwhile: the game is paused and resumed around it.
using System;

public static class SocialConnector
{
    public enum ServiceType { Twitter }

    public static Action<bool, ServiceType, string> Callback;

    public static void PostMessage(ServiceType type, string message, string url, string imagePath)
    {
        UnityEngine.Engine.ApplicationPause(true);
        Console.WriteLine($"Post to {type}: {message?.TrimEnd()}");
        if (!string.IsNullOrEmpty(url))
        {
            Console.WriteLine($"  url: {url}");
        }
        if (!string.IsNullOrEmpty(imagePath))
        {
            Console.WriteLine($"  image: {imagePath}");
        }
        Callback?.Invoke(true, type, type.ToString());
        UnityEngine.Engine.ApplicationPause(false);
    }
}
