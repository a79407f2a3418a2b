/*
 * Redraws the shared header every frame from the Company singleton: date line, weekday strip, a
 * caution badge and money.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using GameCore.Data;
using GameCore.Define;

namespace Scenes.MainUI
{
	/// <summary>
	/// ヘッダーコントローラ
	/// </summary>
	public class HeaderController : MonoBehaviour
	{
		[SerializeField]
		public Text DaysAccumulatedText;
		[SerializeField]
		public Text mon;
		[SerializeField]
		public Text tue;
		[SerializeField]
		public Text wed;
		[SerializeField]
		public Text thu;
		[SerializeField]
		public Text fri;
		[SerializeField]
		public Image CautionImage;
		[SerializeField]
		public Text CautionText;
		[SerializeField]
		public Text MoneyText;
		[SerializeField]
		public Image Header;

		public void Update()
		{
			Company co = Company.Instance;
			// With no company yet, the header is left as it was.
			if (co == null) { return; }

			// 日付の累積とヘッダーの表示
			Calendar cal = co.MyCalendar;

			DaysAccumulatedText.text = string.Format("{0}年目{1}月第{2}週", cal.YearNum.ToString(), cal.Month.ToString(), cal.WeekOfMonth.ToString());

			Color headerColor = Header.color;
			// On days 1 to 5, past days take the header color, today is white and later days are
			// green; day 3 gives Mon and Tue the header color, Wed white, and Thu and Fri green.
			if (cal.DayOfWeek <= 5) // 土日でなければ
			{
				mon.text = "月";
				tue.text = "火";
				wed.text = "水";
				thu.text = "木";
				fri.text = "金";

				switch (cal.DayOfWeek)
				{
					case 1:
						mon.color = Color.white;
						tue.color = Color.green;
						wed.color = Color.green;
						thu.color = Color.green;
						fri.color = Color.green;
						break;
					case 2:
						mon.color = headerColor;
						tue.color = Color.white;
						wed.color = Color.green;
						thu.color = Color.green;
						fri.color = Color.green;
						break;
					case 3:
						mon.color = headerColor;
						tue.color = headerColor;
						wed.color = Color.white;
						thu.color = Color.green;
						fri.color = Color.green;
						break;
					case 4:
						mon.color = headerColor;
						tue.color = headerColor;
						wed.color = headerColor;
						thu.color = Color.white;
						fri.color = Color.green;
						break;
					case 5:
						mon.color = headerColor;
						tue.color = headerColor;
						wed.color = headerColor;
						thu.color = headerColor;
						fri.color = Color.white;
						break;
				}
			}
			else
			{
				// On the weekend the first slot becomes Saturday, and the second slot shows Sunday
				// only when RestWork is 2; day 6 highlights Saturday, and any later day highlights
				// the second slot.
				mon.text = "土";
				tue.text = string.Empty;
				if (cal.RestWork == 2)
				{
					tue.text = "日";
				}
				wed.text = string.Empty;
				thu.text = string.Empty;
				fri.text = string.Empty;

				if (cal.DayOfWeek == 6)
				{
					mon.color = Color.white;
					tue.color = Color.green;
				}
				else
				{
					mon.color = headerColor;
					tue.color = Color.white;
				}
			}

			// Late pay outranks troubles, so only one caution shows.
			if (co.IsPayLate)
			{
				CautionImage.enabled = true;
				CautionText.text = "給与遅配";
			}
			else if(co.Npcs.Any(e => e.Value.Trouble != string.Empty && !e.Value.Trouble.StartsWith("Advice")))
			{
				CautionImage.enabled = true;
				CautionText.text = "悩み"+co.Npcs.Where(e => e.Value.Trouble != string.Empty && !e.Value.Trouble.StartsWith("Advice")).Count().ToString()+"人";
			}
			else
			{
				CautionImage.enabled = false;
				CautionText.text = string.Empty;
			}
			MoneyText.text = string.Format("￥{0}万", co.Money.ToString());
		}

	}
}
