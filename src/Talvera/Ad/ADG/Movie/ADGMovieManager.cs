/*
 * Wraps the rewarded movie ad plugin as a singleton. Initialize passes the location ID and this
 * object's name to ADGMovieReward, subscribes the loaded flag and a reload after each close, then
 * initialises and loads the first movie. The plugin calls the three public message methods, which
 * only queue an event kind under a lock. Update drains the queue on the main thread: it runs the
 * one-shot callback from Show on Complete, then each event's subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talvera.Ad.ADG.Movie
{
    /// <summary>
    /// リワード動画広告を管理するシングルトン
    /// </summary>
    public class ADGMovieManager : Util.Singleton.SingletonMonoBehaviour<ADGMovieManager>
    {
        [SerializeField, Tooltip("Androidの広告ID")]
        private string AndroidLocationID;

        /// <summary>
        /// Every enum value gets a null entry up front, so handlers can be added with +=.
        /// </summary>
        public readonly Dictionary<MovieCallBack, Action> CallBack = new Dictionary<MovieCallBack, Action>();

        /// <summary>
        /// True from OnReceive until the next Show.
        /// </summary>
        public bool IsLoaded { get; private set; }

        private Action ShowComplete;

        private readonly Queue<MovieCallBack> ReceiveMsg = new Queue<MovieCallBack>();

        public ADGMovieManager()
        {
            foreach (MovieCallBack value in Enum.GetValues(typeof(MovieCallBack)))
            {
                CallBack.Add(value, null);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            ADGMovieReward.AndroidLocationID = AndroidLocationID;
            ADGMovieReward.MessageObjName = gameObject.name;
            // IsLoaded changes only inside Update, when the queued OnReceive is drained.
            CallBack[MovieCallBack.OnReceive] += () => IsLoaded = true;
            // 次の動画を読み込む
            CallBack[MovieCallBack.OnClose] += () => ADGMovieReward.loadMovieADG();
            ADGMovieReward.initMovieADG();
            ADGMovieReward.loadMovieADG();
        }

        /// <summary>
        /// 読み込み済みの動画を再生する。onCompleteはこの再生の完了時に一度だけ呼ばれる
        /// </summary>
        public void Show(Action onComplete)
        {
            if (!IsLoaded)
            {
                // When no movie is loaded, onComplete is dropped and never called.
                return;
            }
            // Cleared before showing, so a second Show before the next OnReceive does nothing.
            IsLoaded = false;
            ShowComplete = onComplete;
            ADGMovieReward.showMovieADG();
        }

        /// <summary>
        /// 動画を受け取った場合に呼び出されます。
        /// </summary>
        public void ADGMovieReceiveAd(string msg)
        {
            AddMsg(MovieCallBack.OnReceive);
        }

        /// <summary>
        /// 動画の再生が完了した場合に呼び出されます。
        /// </summary>
        public void ADGMovieComplete(string msg)
        {
            AddMsg(MovieCallBack.Complete);
        }

        /// <summary>
        /// 動画が閉じられた場合に呼び出されます。
        /// </summary>
        public void ADGMovieClose(string msg)
        {
            AddMsg(MovieCallBack.OnClose);
        }

        /// <summary>
        /// Native callbacks may arrive off the main thread, so they are queued and run in Update.
        /// </summary>
        private void AddMsg(MovieCallBack type)
        {
            lock (ReceiveMsg)
            {
                ReceiveMsg.Enqueue(type);
            }
        }

        private void Update()
        {
            lock (ReceiveMsg)
            {
                while (0 < ReceiveMsg.Count)
                {
                    MovieCallBack type = ReceiveMsg.Dequeue();
                    if (type == MovieCallBack.Complete)
                    {
                        Action complete = ShowComplete;
                        // Cleared before the call, so a Show made inside the callback keeps its
                        // own new callback.
                        ShowComplete = null;
                        complete?.Invoke();
                    }
                    // Complete also reaches the subscribers, after the one-shot callback.
                    CallBack[type]?.Invoke();
                }
            }
        }

        protected override void DestroyEvent()
        {
            // The plugin is finished before the base class tears down the singleton.
            ADGMovieReward.finishADG();
            base.DestroyEvent();
        }
    }
}
