/*
 * A three-value enum; values number 0, 1 and 2 in declaration order.
 */
namespace Talvera.Ad.ADG.Movie
{
    /// <summary>
    /// 動画広告SDKからの通知の種類
    /// </summary>
    public enum MovieCallBack
    {
        OnReceive,
        Complete,
        OnClose
    }
}
