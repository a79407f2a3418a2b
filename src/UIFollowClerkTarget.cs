/*
 * Keeps a UI label over a clerk, updating the name, the Favor level and the screen position on
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFollowClerkTarget : MonoBehaviour
{
	private RectTransform rectTransform;
	public ClerkInfo targetinfo;
		
	public Text NameView;
	public Text ParamView;


	public void Awake()
	{
		rectTransform = this.GetComponent<RectTransform>();
	}

	public void Update () 
	{
		this.NameView.text = targetinfo.Npc.Name;
		this.ParamView.text = targetinfo.Npc.Favor.Lv.ToString();

		// ワールド→スクリーン変換した座標を代入
		this.rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, targetinfo.transform.position );
	}

}
