/*
 * Keeps a UI label over an NPC on every frame, showing its name and one stat chosen by
 * NPCFactory.EasyIndex.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFollowTarget : MonoBehaviour
{
	private RectTransform rectTransform;
	public NPCInfo targetinfo;

	public Text NameView;
	public Text ParamView;

	private Color pink = new Color(1f, 0.5f, 1f, 1f);

	public void Awake()
	{
		rectTransform = this.GetComponent<RectTransform>();
	}

	public void Update()
	{
		// ワールド→スクリーン変換した座標を代入
		this.rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, targetinfo.transform.position);
		this.NameView.text = targetinfo.Npc.Name;
		// The colour is reset on every frame, so pink shows only while money is negative. An
		// EasyIndex outside 0..4 leaves the previous frame's text in place.
		this.ParamView.color = Color.white;
		switch (NPCFactory.EasyIndex)
		{
			case 0:
				this.ParamView.text = targetinfo.Npc.Favor.Lv.ToString();
				break;
			case 1:
				this.ParamView.text = targetinfo.Npc.Leadership.Lv.ToString();
				break;
			case 2:
				this.ParamView.text = targetinfo.Npc.Technology.Lv.ToString();
				break;
			case 3:
				this.ParamView.text = targetinfo.Npc.Sales.Lv.ToString();
				break;
			case 4:
				this.ParamView.text = targetinfo.Npc.Money.ToString();
				if (targetinfo.Npc.Money < 0.0f) this.ParamView.color = pink;
				break;
		}
	}
}
