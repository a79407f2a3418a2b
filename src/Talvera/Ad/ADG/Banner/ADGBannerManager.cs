/*
 * Drives a fixed set of ad slots through static ADG SDK objects: top and bottom banners, up to
 * three rectangles and up to two interstitials, with each slot's settings held in a serializable
 * properties object. Initialize converts each slot's inspector size by screen density and canvas
 * scale, and pushes the settings to the matching SDK object. It also registers reload callbacks
 * and shows the slots flagged IsShow. The message handlers only enqueue a callback kind and a
 * location ID parsed from the message. Update drains that queue under the same lock and runs the
 * CallBack entries of every slot whose LocationID matches. Show calls are gated by a visibility
 * flag, a minimum interval and a random span counter that allows one show in every N calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using System;

namespace Talvera.Ad.ADG.Banner{
    /// <summary>
    /// Queued record of one SDK message: which callback kind fired, and the numeric location ID
    /// taken from the message text, or null when none was found.
    /// </summary>
    public struct CallBackAndId
    {
        public readonly BannerCallBack Type;
        public readonly string ID;
        public CallBackAndId(BannerCallBack type, string id)
        {
            Type = type;
            ID = id;
        }
    }
	
	/// <summary>
	/// 広告を管理するシングルトン
	/// </summary>
	[DefaultExecutionOrder(999)]
    public class ADGBannerManager : Util.Singleton.SingletonMonoBehaviour<ADGBannerManager>{
        public enum ADGType{
            Top,Bottom
        }
        
        /// <summary>
        /// Configures ADGUnitySDK, placed at top centre; BottomBanner configures ADGBottom at
        /// bottom centre.
        /// </summary>
        public ADGBannerProperties TopBanner;
        public ADGBannerProperties BottomBanner;

        /// <summary>
        /// Only indexes 0 to 2 are wired, to ADGRectangle1 to ADGRectangle3; further entries get no
        /// SDK object.
        /// </summary>
        public List<ADGRectangleProperties> RectangleBanner;
        public List<ADGISProperties> InterstitialBanner;
        [Tooltip("キャンバススケールに合わせて広告サイズを調整する用\nしなくていいならnullのまま")]
        public Transform Canvas;
        
        /// <summary>
        /// Stays true until Initialize runs, so ShowADG, ShowRectangle, ShowInterstitial and
        /// HideInterADG do nothing before then; the banner and rectangle hide methods ignore it.
        /// </summary>
        public bool Disable{ get; set; } = true;
        /// <summary>
        /// Ratio of screen density to 160 dpi, which sizes are divided by; e.g. 320 dpi gives 2.
        /// </summary>
        private float Scale = 1f;
        private float CanvasScale = 1f;

        private const float mdpi = 160f;
        
        /// <summary>
        /// Shared between the ADG message handlers, which enqueue, and Update, which drains; both
        /// lock on this queue.
        /// </summary>
        private readonly Queue<CallBackAndId> ReceiveMsg = new Queue<CallBackAndId>();
        
        protected override void Initialize(){
            base.Initialize();
            //uGUIのScale取得
            Scale = Screen.dpi / mdpi;
            //Canvasスケール取得
            CanvasScale = (Canvas==null)?1f:Canvas.localScale.x;
            // Only localScale.x is used, and it is read once here, so later changes to the canvas
            // scale do not affect ad sizes.
            Canvas = null;
            // Must come before the ShowADG, ShowRectangle and ShowInterstitial calls below, which
            // return at once while Disable is true.
            Disable = false;
            
            //上部広告の初期設定
            ADGUnitySDK.AdType = AdSizeType.FREE.ToString();
            // Size in SDK units is RealSize divided by the density ratio, times canvas scale,
            // truncated; e.g. RealSize (320, 50) at 320 dpi with canvas scale 1 gives Width 160
            // and Height 25.
            ADGUnitySDK.Width = (int)(TopBanner.RealSize.x / Scale * CanvasScale);
            ADGUnitySDK.Height = (int)(TopBanner.RealSize.y / Scale * CanvasScale);
            ADGUnitySDK.Scale = TopBanner.Scale / Scale * CanvasScale;
            ADGUnitySDK.AndroidLocationID = TopBanner.LocationID;
            ADGUnitySDK.Horizontal = Horizontal.CENTER.ToString();
            ADGUnitySDK.Vertical = Vertical.TOP.ToString();
            ADGUnitySDK.Margin = new int[]{0, 0, 0, 0};
            ADGUnitySDK.MessageObjName = gameObject.name;
            // When a connection-error message for this slot's ID is dispatched, Update runs this
            // lambda, which asks the SDK to load again.
            TopBanner.CallBack[BannerCallBack.OnNeedConnection]
                += () =>  ADGUnitySDK.loadADG() ;
            // Rolls the first span count before ShowADG below, because CheckShow consults it.
            TopBanner.SetSpan();
            if (TopBanner.IsShow) {
                ShowADG(ADGType.Top);
            }
            
            //下部広告の初期設定
            ADGBottom.AdType = AdSizeType.FREE.ToString();
            ADGBottom.Width = (int)(BottomBanner.RealSize.x / Scale * CanvasScale);
            ADGBottom.Height = (int)(BottomBanner.RealSize.y / Scale * CanvasScale);
            ADGBottom.Scale = BottomBanner.Scale / Scale * CanvasScale;
            ADGBottom.AndroidLocationID = BottomBanner.LocationID;
            ADGBottom.Horizontal = Horizontal.CENTER.ToString();
            ADGBottom.Vertical = Vertical.BOTTOM.ToString();
            ADGBottom.Margin = new int[]{0, 0, 0, 0};
            ADGBottom.MessageObjName = gameObject.name;
            BottomBanner.CallBack[BannerCallBack.OnNeedConnection]
                += () =>  ADGBottom.loadADG();
            BottomBanner.SetSpan();
            if (BottomBanner.IsShow){
                ShowADG(ADGType.Bottom);
            }

            //長方形広告１の初期設定
            if (1 <= RectangleBanner.Count){
                // Same setup as the banners, but position and margins come from the entry itself;
                // each block runs only when the list is long enough for that index.
                ADGRectangle1.AdType = AdSizeType.FREE.ToString();
                ADGRectangle1.Width = (int)(RectangleBanner[0].RealSize.x / Scale * CanvasScale);
                ADGRectangle1.Height = (int)(RectangleBanner[0].RealSize.y / Scale * CanvasScale);
                ADGRectangle1.Scale = RectangleBanner[0].Scale / Scale * CanvasScale;
                ADGRectangle1.AndroidLocationID = RectangleBanner[0].LocationID;
                ADGRectangle1.Horizontal = RectangleBanner[0].Horizontal.ToString();
                ADGRectangle1.Vertical = RectangleBanner[0].Vertical.ToString();
                ADGRectangle1.Margin = RectangleBanner[0].Margin(CanvasScale);
                ADGRectangle1.MessageObjName = gameObject.name;
                RectangleBanner[0].CallBack[BannerCallBack.OnNeedConnection]
                    += () => ADGRectangle1.loadADG();
                RectangleBanner[0].SetSpan();
                if ( RectangleBanner[0].IsShow){
                    ShowRectangle(0);
                }
            }
            //長方形広告２の初期設定
            if (2 <= RectangleBanner.Count){
                ADGRectangle2.AdType = AdSizeType.FREE.ToString();
                ADGRectangle2.Width = (int)(RectangleBanner[1].RealSize.x / Scale * CanvasScale);
                ADGRectangle2.Height = (int)(RectangleBanner[1].RealSize.y / Scale * CanvasScale);
                ADGRectangle2.Scale = RectangleBanner[1].Scale / Scale * CanvasScale;
                ADGRectangle2.AndroidLocationID = RectangleBanner[1].LocationID;
                ADGRectangle2.Horizontal = RectangleBanner[1].Horizontal.ToString();
                ADGRectangle2.Vertical = RectangleBanner[1].Vertical.ToString();
                ADGRectangle2.Margin = RectangleBanner[1].Margin(CanvasScale);
                ADGRectangle2.MessageObjName = gameObject.name;
                RectangleBanner[1].CallBack[BannerCallBack.OnNeedConnection]
                    += () => ADGRectangle2.loadADG() ;
                RectangleBanner[1].SetSpan();
                if ( RectangleBanner[1].IsShow){
                    ShowRectangle(1);
                }
            }
            //長方形広告３の初期設定
            if (3 <= RectangleBanner.Count){
                ADGRectangle3.AdType = AdSizeType.FREE.ToString();
                ADGRectangle3.Width = (int)(RectangleBanner[2].RealSize.x / Scale * CanvasScale);
                ADGRectangle3.Height = (int)(RectangleBanner[2].RealSize.y / Scale * CanvasScale);
                ADGRectangle3.Scale = RectangleBanner[2].Scale / Scale * CanvasScale;
                ADGRectangle3.AndroidLocationID = RectangleBanner[2].LocationID;
                ADGRectangle3.Horizontal = RectangleBanner[2].Horizontal.ToString();
                ADGRectangle3.Vertical = RectangleBanner[2].Vertical.ToString();
                ADGRectangle3.Margin = RectangleBanner[2].Margin(CanvasScale);
                ADGRectangle3.MessageObjName = gameObject.name;
                RectangleBanner[2].CallBack[BannerCallBack.OnNeedConnection]
                    += () => ADGRectangle3.loadADG();
                RectangleBanner[2].SetSpan();
                if ( RectangleBanner[2].IsShow){
                    ShowRectangle(2);
                }
            }
            
            //インタ１が配置してあるなら
            if (1 <= InterstitialBanner.Count){
                //初期化
                ADGInterstitial1.AndroidInterLocationID = InterstitialBanner[0].LocationID;
                // The byte-backed enums are cast to byte for BackgroundType and CloseButtonType.
                ADGInterstitial1.BackgroundType = (byte) InterstitialBanner[0].Background;
                ADGInterstitial1.CloseButtonType = (byte) InterstitialBanner[0].CloseButton;
                ADGInterstitial1.IsPercentage = false;
                ADGInterstitial1.IsPreventAccidentClick = false;
                ADGInterstitial1.IsInterstitialFullScreen = InterstitialBanner[0].IsFullScreen;
                ADGInterstitial1.MessageObjName = gameObject.name;
                // IsLoaded is set when a receive message for this ID is dispatched;
                // ADGISProperties.CheckShow requires it, and ShowInterstitial clears it, so each
                // show waits for a fresh load.
                InterstitialBanner[0].CallBack[BannerCallBack.OnReceive] += () => InterstitialBanner[0].IsLoaded = true;
                // Connection errors and close messages both call loadInterADG, so a new
                // interstitial is requested after every close.
                InterstitialBanner[0].CallBack[BannerCallBack.OnNeedConnection]
                    += () => ADGInterstitial1.loadInterADG();
                //閉め忘れ対策
                InterstitialBanner[0].CallBack[BannerCallBack.OnInterstitialClose]
                    += () => ADGInterstitial1.loadInterADG();
                // Called after all settings above are assigned; SetSpan follows so the span
                // counter is ready before the first ShowInterstitial.
                ADGInterstitial1.initInterADG();
                InterstitialBanner[0].SetSpan();
                if ( InterstitialBanner[0].IsShow){
                    ShowInterstitial(0);
                }
                //インタ２が配置してあるなら
                if (2 <= InterstitialBanner.Count){
                    //初期化
                    ADGInterstitial2.AndroidInterLocationID = InterstitialBanner[1].LocationID;
                    ADGInterstitial2.BackgroundType = (byte) InterstitialBanner[1].Background;
                    ADGInterstitial2.CloseButtonType = (byte) InterstitialBanner[1].CloseButton;
                    ADGInterstitial2.IsPercentage = false;
                    ADGInterstitial2.IsPreventAccidentClick = false;
                    ADGInterstitial2.IsInterstitialFullScreen = InterstitialBanner[1].IsFullScreen;
                    ADGInterstitial2.MessageObjName = gameObject.name;
                    InterstitialBanner[1].CallBack[BannerCallBack.OnReceive] += () => InterstitialBanner[1].IsLoaded = true;
                    InterstitialBanner[1].CallBack[BannerCallBack.OnNeedConnection]
                        += () => ADGInterstitial2.loadInterADG();
                    InterstitialBanner[1].CallBack[BannerCallBack.OnInterstitialClose]
                        += () => ADGInterstitial2.loadInterADG();
                    ADGInterstitial2.initInterADG();
                    InterstitialBanner[1].SetSpan();
                    if ( InterstitialBanner[1].IsShow){
                        ShowInterstitial(1);
                    }
                }
                // Started only when at least one interstitial exists; the coroutine checks each
                // index again itself.
                StartCoroutine(InitializeAsync());
            }
        }

        /// <summary>
        /// Waits one frame, then for each configured interstitial waits until canCallADG returns
        /// true. It then runs load, dismiss, load and shows the interstitial if IsShow is set.
        /// ShowInterstitial still returns early unless a receive message for that ID has already
        /// set IsLoaded.
        /// </summary>
        private System.Collections.IEnumerator InitializeAsync(){
            yield return null;
            if (1 <= InterstitialBanner.Count){
                // WaitUntil polls the canCallADG method group once per frame until it returns
                // true.
                yield return new UnityEngine.WaitUntil(ADGInterstitial1.canCallADG);
                ADGInterstitial1.loadInterADG();
                ADGInterstitial1.dismissInterADG();
                ADGInterstitial1.loadInterADG();
                if (InterstitialBanner[0].IsShow){
                    ShowInterstitial(0);
                }
            }
            //インタ２が配置してあるなら
            if (2 <= InterstitialBanner.Count){
                yield return new UnityEngine.WaitUntil(ADGInterstitial2.canCallADG);
                ADGInterstitial2.loadInterADG();
                ADGInterstitial2.dismissInterADG();
                ADGInterstitial2.loadInterADG();
                if (InterstitialBanner[1].IsShow){
                    ShowInterstitial(1);
                }
            }
        }

        /// <summary>
        /// 下部広告表示位置を更新
        /// キーボード表示時に呼び出すことを想定
        /// 広告位置はここでしか更新しないので
        /// キーボード閉じたら表示位置戻すのを忘れない様に
        /// </summary>
        public void ChangeBottomPosition(int up){
            // The new margin is built in a copy, so this method does not write ADGBottom.Margin,
            // which keeps the all-zero array set in Initialize.
            int[] margin = new int[ADGBottom.Margin.Length];
            ADGBottom.Margin.CopyTo(margin,0);
            // Index 3 is bottom in the left, top, right, bottom order; e.g. up 100 at 320 dpi
            // gives 200, and up 0 sends the initial all-zero margin again.
            margin[3] = (int)(up * Scale);
            ADGBottom.changeMarginADG(margin);
        }

        /// <summary>
        /// 広告を表示して、隠すまでどの調整も効かないので注意
        /// </summary>
        public void ShowADG(ADGType type){
            if (Disable){
                return;
            }
            // A call that reaches the span check counts toward the span even when CheckShow
            // returns false.
            switch(type){
                case ADGType.Top:
                    if (TopBanner.CheckShow){
                        // When canCallADG is false, the SDK object is initialised instead of
                        // shown; the slot is still marked visible and its show time is recorded.
                        if (!ADGUnitySDK.canCallADG()){
                            ADGUnitySDK.initADG();
                        } else {
                            ADGUnitySDK.showADG();
                        }
                        TopBanner.IsVisible = true;
                        TopBanner.UpdateLastShowTime();
                    }
                    break;
                case ADGType.Bottom:
                    if (BottomBanner.CheckShow){
                        if (!ADGBottom.canCallADG()){
                            ADGBottom.initADG();
                        } else {
                            ADGBottom.showADG();
                        }
                        BottomBanner.IsVisible = true;
                        BottomBanner.UpdateLastShowTime();
                    }
                    break;
            }
        
        }
        public void HideADG(ADGType type){
            switch(type){
                case ADGType.Top:
                    // Acts only on a slot marked visible; the flag is cleared even when canCallADG
                    // is false and hideADG is skipped.
                    if (TopBanner.IsVisible){
                        if (ADGUnitySDK.canCallADG()){
                            ADGUnitySDK.hideADG();
                        }
                        TopBanner.IsVisible = false;
                    }
                    break;
                case ADGType.Bottom:
                    if (BottomBanner.IsVisible){
                        if (ADGBottom.canCallADG()){
                            ADGBottom.hideADG();
                        }
                        BottomBanner.IsVisible = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// 出し始めた広告全部消す
        /// タイトル画面遷移で呼ぶことを想定
        /// </summary>
        public void HideADG(){
            HideADG(ADGType.Top);
            HideADG(ADGType.Bottom);
        }

        /// <summary>
        /// 広告を表示して、隠すまでどの調整も効かないので注意
        /// </summary>
        /// <param name="index"></param>
        public void ShowRectangle(int index){
            if (Disable){
                return;
            }
            if (index >= RectangleBanner.Count){
                return;
            }
            // Returning here leaves IsVisible and the last show time untouched, so the interval
            // still counts from the previous show.
            if (!RectangleBanner[index].CheckShow){
                return;
            }
            switch (index){
                case 0:
                    if (!ADGRectangle1.canCallADG()){
                        ADGRectangle1.initADG();
                    } else {
                        ADGRectangle1.showADG();
                    }
                    break;
                case 1:
                    if (!ADGRectangle2.canCallADG()){
                        ADGRectangle2.initADG();
                    } else {
                        ADGRectangle2.showADG();
                    }
                    break;
                case 2:
                    if (!ADGRectangle3.canCallADG()){
                        ADGRectangle3.initADG();
                    } else {
                        ADGRectangle3.showADG();
                    }
                    break;
            }
            // Set for any index that passed the checks, so later CheckShow calls return false
            // until HideRectangle clears it.
            RectangleBanner[index].IsVisible = true;
            RectangleBanner[index].UpdateLastShowTime();
        }
        /// <summary>
        /// 出し始めた広告全部消す
        /// タイトル画面遷移で呼ぶことを想定
        /// </summary>
        public void HideRectangle(){
            for (int i = 0; i < RectangleBanner.Count; i++){
                HideRectangle(i);
            }
        }
        
        public void HideRectangle(int index){
            if (index >= RectangleBanner.Count){
                return;
            }
            switch (index){
                case 0:
                    if (ADGRectangle1.canCallADG()){
                        ADGRectangle1.hideADG();
                    }
                    break;
                case 1:
                    if (ADGRectangle2.canCallADG()){
                        ADGRectangle2.hideADG();
                    }
                    break;
                case 2:
                    if (ADGRectangle3.canCallADG()){
                        ADGRectangle3.hideADG();
                    }
                    break;
            }
            // Cleared unconditionally, even when canCallADG was false and no hide was sent.
            RectangleBanner[index].IsVisible = false;
        }

        /// <summary>
        /// 広告を表示して、閉じるボタンを押すまでどの調整も効かないので注意
        /// </summary>
        /// <param name="index"></param>
        public void ShowInterstitial(int index){
            if (Disable){
                return;
            }
            if (index >= InterstitialBanner.Count){
                return;
            }
            if (!InterstitialBanner[index].CheckShow){
                return;
            }
            // Cleared before showing, so the next CheckShow fails until another receive message
            // for this ID sets it again.
            InterstitialBanner[index].IsLoaded = false;
            // Unlike the banner path, showInterADG runs even right after initInterADG. No
            // IsVisible flag or show time is recorded, so only IsLoaded and the span counter gate
            // the next show.
            switch (index){
                case 0:
                    if (!ADGInterstitial1.canCallADG()){
                        ADGInterstitial1.initInterADG();
                    }
                    ADGInterstitial1.showInterADG();
                    break;
                case 1:
                    if (!ADGInterstitial2.canCallADG()){
                        ADGInterstitial2.initInterADG();
                    }
                    ADGInterstitial2.showInterADG();
                    break;
            }
        }
        /// <summary>
        /// Dismisses the interstitial at index 0 or 1 and immediately requests the next one; other
        /// indexes do nothing.
        /// </summary>
        public void HideInterADG(int index){
            if (Disable){
                return;
            }
            switch (index){
                case 0:
                    ADGInterstitial1.dismissInterADG();
                    ADGInterstitial1.loadInterADG();
                    break;
                case 1:
                    ADGInterstitial2.dismissInterADG();
                    ADGInterstitial2.loadInterADG();
                    break;
            }
        }

        /// <summary>
        /// Takes the last space-separated word and returns it only if it parses as an int, e.g.
        /// "loaded 12345" gives "12345" and "loaded" gives null; Update compares the result with
        /// each slot's LocationID.
        /// </summary>
        private string MessageToLocationID(string msg){
            string[] tokens = msg.Split(' ');
            return int.TryParse(tokens[tokens.Length - 1], out _) ? tokens[tokens.Length - 1] : null;
        }
        
        /// <summary>
        /// Runs under the queue lock so enqueueing never overlaps Update's drain; an empty message
        /// is not queued.
        /// </summary>
        private void AddMsg(BannerCallBack type, string msg){
            lock (ReceiveMsg){
                string id = MessageToLocationID(msg);
                if (!string.IsNullOrEmpty(msg)){
                    ReceiveMsg.Enqueue(new CallBackAndId(type, id));
                }
            }
        }

        /// <summary>
        /// 広告を受け取った場合に呼び出されます。
        /// </summary>
        public void ADGReceiveAd(string msg){
            AddMsg(BannerCallBack.OnReceive, msg);
        }

        /// <summary>
        /// 広告が読み込めなかった場合に呼び出されます。
        /// </summary>
        public void ADGFailedToReceiveAd(string msg){
            AddMsg(BannerCallBack.OnFailedToReceive, msg);
        }

        /// <summary>
        /// 広告取得数が規定数を超えた場合に呼び出されます。
        /// </summary>
        public void ADGExceedErrorLimit(string msg){
            AddMsg(BannerCallBack.OnExceedErrorLimit, msg);
        }
        
        /// <summary>
        ///  通信エラーで広告を取得できなかった場合に呼び出されます。
        /// </summary>
        public void ADGNeedConnection(string msg){
            AddMsg(BannerCallBack.OnNeedConnection, msg);
        }
        
        /// <summary>
        /// インタースティシャル広告の「x」ボタンを押す前に呼び出されます。
        /// </summary>
        public void ADGInterstitialClose(string msg){
            AddMsg(BannerCallBack.OnInterstitialClose, msg);
        }
        
        
        //処理を呼ぶ
        private void Update(){
            // The lock is held for the whole drain, so the callbacks below run inside it, and the
            // loop continues until the queue is empty.
            lock (ReceiveMsg){
                while (0 < ReceiveMsg.Count){
                    CallBackAndId args = ReceiveMsg.Dequeue();

                    // Every slot is checked, not just the first match, so slots sharing a location
                    // ID all receive the callback; an unset handler is a null entry that ?.Invoke
                    // skips.
                    if (TopBanner.LocationID == args.ID){
                        TopBanner.CallBack[args.Type]?.Invoke();
                    }
                    if (BottomBanner.LocationID == args.ID){
                        BottomBanner.CallBack[args.Type]?.Invoke();
                    }
                    for (int j = 0; j < RectangleBanner.Count; j++){
                        if (RectangleBanner[j].LocationID == args.ID){
                            RectangleBanner[j].CallBack[args.Type]?.Invoke();
                        }
                    }
                    for (int k = 0; k < InterstitialBanner.Count; k++){
                        if (InterstitialBanner[k].LocationID == args.ID){
                            InterstitialBanner[k].CallBack[args.Type]?.Invoke();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finishes each SDK object by the same index mapping Initialize used: both banners always,
        /// ADGRectangle1 to 3 for entries 0 to 2, and ADGInterstitial1 and 2 for entries 0 and 1;
        /// base.DestroyEvent runs last.
        /// </summary>
        protected override void DestroyEvent(){
            ADGUnitySDK.finishADG();
            ADGBottom.finishADG();
            for (int i = 0; i < RectangleBanner.Count; i++){
                switch (i){
                    case 0:
                        ADGRectangle1.finishADG();
                        break;
                    case 1:
                        ADGRectangle2.finishADG();
                        break;
                    case 2:
                        ADGRectangle3.finishADG();
                        break;
                }
            }
            for (int i = 0; i < InterstitialBanner.Count; i++){
                switch (i){
                    case 0:
                        ADGInterstitial1.finishADG();
                        break;
                    case 1:
                        ADGInterstitial2.finishADG();
                        break;
                }
            }
            
            base.DestroyEvent();
        }

        /// <summary>
        /// Member names matter, because ToString sends them to the SDK string fields, e.g. FREE
        /// becomes "FREE"; renaming a member changes the value sent.
        /// </summary>
        public enum AdSizeType{
            RECT,
            FREE
        }
        /// <summary>
        /// Rectangles choose their own placement from these enums, while the top and bottom banners
        /// always use CENTER.
        /// </summary>
        public enum Horizontal{
            LEFT,
            CENTER,
            RIGHT
        }
        public enum Vertical{
            TOP,
            CENTER,
            BOTTOM
        }
    }
    
    
    /// <summary>
    /// Inspector settings and runtime state for one ad slot: IDs, size, a minimum interval between
    /// shows, a span range, and the callbacks Update invokes for this slot's location ID.
    /// </summary>
    [Serializable]
    public class ADGBannerProperties{
        [SerializeField, Tooltip("iOSの広告ID")]
        private string IosLocationID;
        [SerializeField, Tooltip("Androidの広告ID")]
        private string AndroidLocationID;
        [Tooltip("サイズ調整用")]
        public float Scale = 1f;
        [Tooltip("実際の表示予定サイズ")]
        public Vector2 RealSize;
        [Tooltip("表示間隔の時間制限")]
        public int IntervalSeconds;
        [Tooltip("画面ロード時の表示状態")]
        public bool IsShow;
        /// <summary>
        /// Inclusive range for the span count; when both values are positive, one show is allowed
        /// in every SpanCount eligible calls.
        /// </summary>
        [Tooltip("x回～y回に1回表示")]
        public Vector2Int Span;
        
        
        
        /// <summary>
        /// Defaults to DateTime.MinValue, so the interval check passes until UpdateLastShowTime is
        /// first called.
        /// </summary>
        private DateTime DisplayLastTime;
        
        /// <summary>
        /// Built in the constructor; lambdas are added with += onto its preset null entries.
        /// </summary>
        public readonly Dictionary<BannerCallBack, Action> CallBack;
        
        public ADGBannerProperties(){
            CallBack = new Dictionary<BannerCallBack, Action>();
            // Every BannerCallBack value gets a key, so the += and indexer lookups in
            // ADGBannerManager never hit a missing key.
            foreach (BannerCallBack value in Enum.GetValues(typeof(BannerCallBack))){
                CallBack.Add(value, null);
            }
        }

        /// <summary>
        /// The Android ID serves both as the SDK's AndroidLocationID and as the key that messages
        /// are matched against.
        /// </summary>
        public string LocationID => AndroidLocationID;

        public bool IsVisible{ get; set; }
        
        public int SpanCount{get;private set;}
        public int NowSpan{ get; private set; }
        
        /// <summary>
        /// Short-circuit order matters here: CheckSpan changes NowSpan, so it runs only when the
        /// slot is hidden and the interval has passed.
        /// </summary>
        public virtual bool CheckShow => !IsVisible && CheckInterval() && CheckSpan();

        /// <summary>
        /// 表示前に最終表示時刻を更新しておくこと
        /// </summary>
        public void UpdateLastShowTime(){
            DisplayLastTime = DateTime.Now;
        }
        
        public bool CheckInterval(){
            if (IntervalSeconds <= 0){
                return true;
            }

            // Needs strictly more than IntervalSeconds since the last show; e.g. with 30, a show
            // 30.5 s later passes and one exactly 30 s later does not.
            if (IntervalSeconds < (DateTime.Now - DisplayLastTime).TotalSeconds){
                return true;
            }
            return false;
            
        }

        /// <summary>
        /// 事前にCheckSpan()をすること
        /// </summary>
        public void SetSpan(){
            // With Span (2, 4) the count is 2, 3 or 4, because the int Random.Range excludes its
            // upper bound and y + 1 makes 4 reachable; if either value is not positive, SpanCount
            // keeps its previous value.
            if ((0<Span.x) && (0<Span.y)){
                if (Span.x == Span.y){
                    SpanCount = Span.x;
                }else{
                    SpanCount = UnityEngine.Random.Range(Span.x, Span.y + 1);
                }
            }
            NowSpan = 0;
        }
        
        public bool CheckSpan(){
            // With SpanCount 3 the calls return false, false, true, and then a new count is
            // rolled; with SpanCount 0 every call returns true.
            if (0 < SpanCount){
                if (SpanCount <= ++NowSpan){
                    SetSpan();
                    return true;
                }else{
                    return false;
                }
            }else{
                return true;
            }
        }
    }

    /// <summary>
    /// Interstitial slot settings; the enums are byte-backed so Initialize can cast them for the
    /// SDK.
    /// </summary>
    [Serializable]
    public class ADGISProperties : ADGBannerProperties{
        public enum BackgroundType : byte{Normal,White,Black,Blue,Orange}
        public enum CloseButtonType : byte{Japanese,English}
        
        public BackgroundType Background;
        public CloseButtonType CloseButton;
        public bool IsFullScreen;

        public bool IsLoaded{get;set;}

        /// <summary>
        /// IsLoaded comes first, so the span counter does not advance while no interstitial has
        /// loaded.
        /// </summary>
        public override bool CheckShow => IsLoaded && base.CheckShow;
    }

    /// <summary>
    /// Rectangle slot settings: placement enums and pixel margins, which Initialize passes to the
    /// SDK along with the shared size fields.
    /// </summary>
    [Serializable]
    public class ADGRectangleProperties : ADGBannerProperties{
        public ADGBannerManager.Horizontal Horizontal;
        public ADGBannerManager.Vertical Vertical;
        public Vector2 BaseSize;
        public int MarginLeft;
        public int MarginTop;
        public int MarginRight;
        public int MarginBottom;

        /// <summary>
        /// Returns left, top, right and bottom, each multiplied by canvasScale and truncated; e.g.
        /// MarginTop 15 at scale 1.5 gives 22.
        /// </summary>
        public int[] Margin(float canvasScale){
            return new int[]{(int)(MarginLeft*canvasScale), (int)(MarginTop*canvasScale), (int)(MarginRight*canvasScale), (int)(MarginBottom*canvasScale)};
        }
    }
}
