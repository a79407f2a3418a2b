/*
 * Stores the given TextAsset in the static EventParser.EventDefined, which EventParser.Start
 * reads, so it becomes the script of the next event that starts.
 */
namespace Builds.Event.Script
{
    using UnityEngine;
    using UnityEngine.UI;
    

	public class EventSelect : MonoBehaviour {

        // -----------------------------------------------------------------
        /// <summary>
        /// 次に飛ぶイベントシーンを設定する
        /// </summary>
        /// <param name="text"></param>
        // -----------------------------------------------------------------
        public void SetEvent(TextAsset text)
        {
            // 次のイベント要のリソースを読み込む
            EventParser.EventDefined = text;
        }
	}
}
