using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Options
{
    /// <summary>
    /// セーブデータ詳細
    /// </summary>
    public class SaveDataDetail : MonoBehaviour
    {
        /// <summary>
        /// セーブデータ存在時の画像
        /// </summary>
        public GameObject ExistImage;
        /// <summary>
        /// データ無し時の画像
        /// </summary>
        public GameObject NoneImage;
        /// <summary>
        /// スロット番号
        /// </summary>
        public Text[] SlotNo;
        /// <summary>
        /// セーブデータ詳細
        /// </summary>
        public Text[] ExistTexts;
    }
}
