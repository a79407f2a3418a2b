/*
 * Five ad notification kinds, valued 0 to 4 in this order.
 */
namespace Talvera.Ad.ADG.Banner
{
    /// <summary>
    /// 広告SDKからの通知の種類
    /// </summary>
    public enum BannerCallBack
    {
        OnReceive,
        OnFailedToReceive,
        OnExceedErrorLimit,
        OnNeedConnection,
        OnInterstitialClose
    }
}
