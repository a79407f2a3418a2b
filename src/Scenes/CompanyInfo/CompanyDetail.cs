/*
 * Drives the company information panel and its ticket dialogs. Start and every dialog close run
 * the DrawCompanyInfo coroutine, which reads the Company singleton one frame later and refreshes
 * all labels, bars and button states. Tickets come from two paths. Watching an ad fires the
 * Complete callback, AdViewComplete, which adds one ticket, saves and closes the dialog. A
 * purchase completes through the callback set in OnEnable, which is BuyClose. The static test flag
 * lets AdViewClick grant a ticket without any ad.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using GameCore.Data;
using Util.Sounds;
using Util.Singleton;
using Util.Purchasing;
using Talvera.Ad.ADG.Movie;

namespace Scenes.CompanyInfo
{
	public class CompanyDetail : MonoBehaviour
	{
		[SerializeField]
		public Text CompanyText;
		[SerializeField]
		public Text NameText;
		[SerializeField]
		public Text MemberNumText;

		[SerializeField]
		public Text CharismaLabel;
		[SerializeField]
		public Text LeadershipLabel;
		[SerializeField]
		public Text TechnologyLabel;
		[SerializeField]
		public Text SalesLabel;

		[SerializeField]
		public RectTransform CharismaPoint;
		[SerializeField]
		public RectTransform LeadershipPoint;
		[SerializeField]
		public RectTransform TechnologyPoint;
		[SerializeField]
		public RectTransform SalesPoint;
		[SerializeField]
		public RectTransform CreditPoint;

		[SerializeField]
		public Text CharismaText;
		[SerializeField]
		public Text LeadershipText;
		[SerializeField]
		public Text TechnologyText;
		[SerializeField]
		public Text SalesText;
		[SerializeField]
		public Text CreditText;
		[SerializeField]
		public Toggle TestAdThroughToggle;
		/// <summary>
		/// Static, so its value outlives this panel instance; DrawCompanyInfo copies it back into
		/// the toggle on each draw.
		/// </summary>
		private static bool isTestAdThrough = default(bool);
		[SerializeField]
		public Text PriceText;
		[SerializeField]
		public Text DebtLimitText;
		[SerializeField]
		public Text SalaryAllText;
		[SerializeField]
		public Text BonusAllText;
		[SerializeField]
		public Text TicketNum;
		[SerializeField]
		public Text ChargedTicketNum;
		[SerializeField]
		public Button AdViewButton;
		[SerializeField]
		public Button ChargeButton;
		[SerializeField]
		public GameObject BuyImage;
		[SerializeField]
		public GameObject AdViewImage;
		[SerializeField]
		public Text BuyTicketNum;
		[SerializeField]
		public Text BuyChargedTicketNum;
		[SerializeField]
		public Text AdViewTicketNum;
		[SerializeField]
		public Text AdViewChargedTicketNum;

		// Use this for initialization
		IEnumerator Start()
		{
			// The sound plays only after the draw coroutine, including its one-frame wait, has
			// finished.
			yield return DrawCompanyInfo();

			if (SoundManager.Instance.IsContainsSE(SE.menu_push))
			{
				SoundManager.Instance.PlaySE(SE.menu_push, false, 0.0f, false);
			}
		}

		// Update is called once per frame
		void Update()
		{
			// Rechecked every frame so the button turns on as soon as an ad finishes loading; with
			// 9 tickets and a loaded ad it is enabled, with 10 tickets or an unloaded ad it is
			// not.
			if (Company.Instance.MyCalendar.Tickets < 10 && ADGMovieManager.Instance.IsLoaded)
			{
				AdViewButton.interactable = true;
			}
			else
			{
				AdViewButton.interactable = false;
			}
		}

		/// <summary>
		/// Registers in OnEnable and unregisters in OnDisable, so AdViewComplete is added once
		/// however often the panel is shown.
		/// </summary>
		void OnEnable()
		{
			// 広告の再生終了コールバック
			ADGMovieManager.Instance.CallBack[MovieCallBack.Complete] += AdViewComplete;

			// 購入完了のコールバック
			SingletonMonoBehaviour<UnityIAPManager>.Instance.PurchaseProducts[0]._OnCompletePurchase = BuyClose;
		}

		/// <summary>
		/// Undoes OnEnable; the purchase callback is assigned null rather than removed, so any
		/// handler on product 0 is cleared.
		/// </summary>
		void OnDisable()
		{
			// 広告の再生終了
			ADGMovieManager.Instance.CallBack[MovieCallBack.Complete] -= AdViewComplete;

			// 購入完了のコールバック
			SingletonMonoBehaviour<UnityIAPManager>.Instance.PurchaseProducts[0]._OnCompletePurchase = null;
		}

		IEnumerator DrawCompanyInfo()
		{
			// Every redraw, including those started by the dialog closes, reads the company data
			// on the frame after it is requested.
			yield return null;

			Company co = Company.Instance;

			CompanyText.text = co.CompanyName;
			NameText.text = co.Name;
			MemberNumText.text = co.Npcs.Count().ToString();

			// Normal mode shows the level out of 15, e.g. Lv 7 gives "7/15"; the other mode moves
			// the level into the label and shows NextLvReq in the value text.
			if (false == co.IsbnMode)
			{
				CharismaText.text = string.Format("{0}/15", co.Charisma.Lv.ToString());
				LeadershipText.text = string.Format("{0}/15", co.Leadership.Lv.ToString());
				TechnologyText.text = string.Format("{0}/15", co.Technology.Lv.ToString());
				SalesText.text = string.Format("{0}/15", co.Sales.Lv.ToString());
			}
			else
			{
				CharismaLabel.text = string.Format("{0}-", co.Charisma.Lv.ToString());
				LeadershipLabel.text = string.Format("{0}-", co.Leadership.Lv.ToString());
				TechnologyLabel.text = string.Format("{0}-", co.Technology.Lv.ToString());
				SalesLabel.text = string.Format("{0}-", co.Sales.Lv.ToString());

				CharismaText.text = string.Format("{0}", co.Charisma.NextLvReq.ToString());
				LeadershipText.text = string.Format("{0}", co.Leadership.NextLvReq.ToString());
				TechnologyText.text = string.Format("{0}", co.Technology.NextLvReq.ToString());
				SalesText.text = string.Format("{0}", co.Sales.NextLvReq.ToString());
			}

			// The credit scale is at least 15 and stretches to Credit when higher: Credit 6 gives
			// "6/15" and a 0.4 bar, Credit 20 gives "20/20" and a full bar.
			int creditMax = 15;// 最低の最大はLvMax
			if (creditMax < co.Credit)
			{
				creditMax = co.Credit;
			}

			CreditText.text = string.Format("{0}/{1}", co.Credit.ToString(), creditMax.ToString());

			// 先ランク表示用
			Vector2 rankTmp = CharismaPoint.anchorMax;
			// Each bar's right anchor is the level as a fraction of 15, so Lv 6 sets x to 0.4;
			// dividing by 15f keeps this from being integer division.
			rankTmp.x = (co.Charisma.Lv / 15f);
			CharismaPoint.anchorMax = rankTmp;

			rankTmp = LeadershipPoint.anchorMax;
			rankTmp.x = (co.Leadership.Lv / 15f);
			LeadershipPoint.anchorMax = rankTmp;

			rankTmp = TechnologyPoint.anchorMax;
			rankTmp.x = (co.Technology.Lv / 15f);
			TechnologyPoint.anchorMax = rankTmp;

			rankTmp = SalesPoint.anchorMax;
			rankTmp.x = (co.Sales.Lv / 15f);
			SalesPoint.anchorMax = rankTmp;

			rankTmp = CreditPoint.anchorMax;
			rankTmp.x = (co.Credit / (float)creditMax);
			CreditPoint.anchorMax = rankTmp;

			TestAdThroughToggle.isOn = isTestAdThrough;

			// Totals are summed over the values of the company's NPC collection; an empty company
			// shows 0.
			PriceText.text = string.Format("{0}万", co.Npcs.Select(e => e.Value.Price).Sum().ToString());
			// The debt limit is 50 plus 150 per credit point, so Credit 3 gives 500.
			DebtLimitText.text = string.Format("{0}万", (50 + co.Credit * 150).ToString());
			SalaryAllText.text = string.Format("{0}万", co.Npcs.Select(e => e.Value.Salary).Sum().ToString());
			BonusAllText.text = string.Format("{0}万", co.Npcs.Select(e => e.Value.Bonus).Sum().ToString());

			TicketNum.text = co.MyCalendar.Tickets.ToString() + "枚";
			ChargedTicketNum.text = co.MyCalendar.ChargedTickets.ToString() + "枚";

			if (co.MyCalendar.Tickets < 10 && ADGMovieManager.Instance.IsLoaded)
			{
				AdViewButton.interactable = true;
			}
			else
			{
				AdViewButton.interactable = false;
			}

			// Buying is offered only while fewer than 2 charged tickets are held.
			if (co.MyCalendar.ChargedTickets >= 2)
			{
				ChargeButton.interactable = false;
			}
			else
			{
				ChargeButton.interactable = true;
			}
		}

		public void OnChangedTestAdTrough()
		{
			isTestAdThrough = TestAdThroughToggle.isOn;
		}

		/// <summary>
		/// 特定商取引法について開きます
		/// </summary>
		public void CommerceUrl()
		{
			Application.OpenURL("http://www.studio.example/products/games/programmer.hole/SpecifiedCommercialTransactions_ProgrammerHole.html");
		}

		/// <summary>
		/// 購入ボタンを押したとき
		/// </summary>
		public void BuyClick()
		{
			if (SoundManager.Instance.IsContainsSE(SE.menu_push))
			{
				SoundManager.Instance.PlaySE(SE.menu_push, false, 0.0f, false);
			}

			// Opens the purchase dialog with the current ticket counts; closing it, by cancel or
			// by the purchase callback, redraws the panel.
			BuyImage.SetActive(true);

			Company co = Company.Instance;
			BuyTicketNum.text = co.MyCalendar.Tickets.ToString() + "枚";
			BuyChargedTicketNum.text = co.MyCalendar.ChargedTickets.ToString() + "枚";
		}

		/// <summary>
		/// キャンセルボタンを押したとき
		/// </summary>
		public void BuyClose()
		{
			if (SoundManager.Instance.IsContainsSE(SE.menu_push))
			{
				SoundManager.Instance.PlaySE(SE.menu_push, false, 0.0f, false);
			}

			BuyImage.SetActive(false);
			StartCoroutine(DrawCompanyInfo());
		}

		/// <summary>
		/// 購入
		/// </summary>
		public void BuyExecute()
		{
			// Only starts the purchase; this panel hears of completion through the callback set in
			// OnEnable, which runs BuyClose.
			SingletonMonoBehaviour<UnityIAPManager>.Instance.Purchase("jp.co.talvera.games.programmer.hole.ticket");
		}

		// シーンに置いたインスタンスを呼んでください
		public static void OnCompletePurchase()
		{
			Company co = Company.Instance;

			co.MyCalendar.ChargedTickets += 5;
			co.save();
		}

		/// <summary>
		/// 広告視聴ボタンを押したとき
		/// </summary>
		public void AdViewClick()
		{
			// With the test flag on, one ticket is granted and saved at once, with no sound,
			// dialog or ad.
			if (isTestAdThrough)
			{
				Company co = Company.Instance;
				co.MyCalendar.Tickets++;
				co.save();
				StartCoroutine(DrawCompanyInfo());
				return;
			}

			if (SoundManager.Instance.IsContainsSE(SE.menu_push))
			{
				SoundManager.Instance.PlaySE(SE.menu_push, false, 0.0f, false);
			}

			AdViewImage.SetActive(true);

			Company co1 = Company.Instance;
			AdViewTicketNum.text = co1.MyCalendar.Tickets.ToString() + "枚";
			AdViewChargedTicketNum.text = co1.MyCalendar.ChargedTickets.ToString() + "枚";
		}

		/// <summary>
		/// キャンセルボタンを押したとき
		/// </summary>
		public void AdViewClose()
		{
			if (SoundManager.Instance.IsContainsSE(SE.menu_push))
			{
				SoundManager.Instance.PlaySE(SE.menu_push, false, 0.0f, false);
			}

			AdViewImage.SetActive(false);
			StartCoroutine(DrawCompanyInfo());
		}

		/// <summary>
		/// 広告視聴
		/// </summary>
		public void AdViewExecute()
		{
			// No ticket is given here; one is added only when the Complete callback runs
			// AdViewComplete.
			ADGMovieManager.Instance.Show(null);
		}

		/// <summary>
		/// 広告視聴完了
		/// </summary>
		public void AdViewComplete()
		{
			Company co = Company.Instance;
			co.MyCalendar.Tickets++;
			co.save();

			// Closing also plays the sound, hides the dialog and redraws, so the new count shows.
			AdViewClose();
		}
	}
}
