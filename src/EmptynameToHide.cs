using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クラス 名無しは表示しない
/// </summary>
public class EmptynameToHide : MonoBehaviour
{
    /// <summary>
    /// 名前
    /// </summary>
    public Text Name;

    /// <summary>
    /// 画像
    /// </summary>
    private Image image;

    /// <summary>
    /// 初期化メソッド
    /// </summary>
    private void Start()
    {

        image = GetComponent<Image>();

    }

    /// <summary>
    /// 更新メソッド
    /// </summary>
    void Update()
    {

        // The image is hidden whenever the text is null or empty. Checking every frame lets it
        // follow later text changes.
        image.enabled = !string.IsNullOrEmpty(Name.text);

    }
}
