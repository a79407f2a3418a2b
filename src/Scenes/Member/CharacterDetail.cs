/*
 * Shows and edits one company NPC on a canvas that is toggled on and off rather than destroyed.
 * View stores the NPC and the calling CharacterView and fills every label through DrawUpdate, so
 * View must run before any other public method. Three popups share ChangePopUp as a backdrop: one
 * for role and superior, one for work status, and one for salary or bonus. Each popup is opened by
 * a Change method, applied by an Execute method and hidden by a Sub...Close method. Edits are
 * written straight into the NpcData and Company.Instance.Npcs, adjusting favor and leadership and
 * rebuilding Company.Instance.Hierarchy after structural changes. Leaving work status and
 * dismissal instead hand the NPC to EventParser and load the "talk" scene.
 */
using Builds.Event.Script;
using GameCore.Data;
using GameCore.Define;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util.Sounds;
using Util.Singleton;

namespace Scenes.Member
{
	public class CharacterDetail : MonoBehaviour
	{
		/// <summary>
		/// Fetched in Awake from the same GameObject; View and Close only flip its enabled flag.
		/// </summary>
		private Canvas TargetCanvas;

		public GameObject ChangePopUp;

		public GameObject RollPopup;

		public GameObject State;

		public GameObject SalaryBonusPopup;

		public RectTransform CharismaPoint;

		public RectTransform LeadershipPoint;

		public RectTransform TechnicalPoint;

		public RectTransform BsinessPoint;

		public RectTransform LovePoint;

		public RectTransform CreditPoint;

		public Text NameText;

		public Text PositionText;

		public Text SuperiorText;

		public Text StatusText;

		public Text HireYm;

		public Text WayToHire;

		public Text PassYm;

		public Text CharismaText;

		public Text LeadershipText;

		public Text TechnologyText;

		public Text SalesText;

		public Text FavorText;

		public Text CreditText;

		public Text SalaryText;

		public Text BonusText;

		public Text MoneyText;

		public Text Personality1stText;

		public Text Personality2ndText;

		public Text Personality3rdText;

		public Text Personality4thText;

		/// <summary>
		/// Set by View together with NpcView; every popup and DrawUpdate read it, so both are null
		/// until View has run.
		/// </summary>
		private NpcData Npc;

		private CharacterView NpcView;

		public Toggle NoneRadio;

		public Toggle LeaderRadio;

		public Toggle ManagerRadio;

		public Toggle DirectorRadio;

		public Dropdown SuperiorList;

		/// <summary>
		/// Role currently picked in the role popup; OnValueChangeRoll compares against it so the
		/// superior list is rebuilt only when the pick really changes.
		/// </summary>
		private RollType selectedRoll;

		public Toggle LearnRadio;

		public Toggle SalesRadio;

		public Toggle WorkRadio;

		public InputField SBInput;

		public Text SBTitleText;

		public Text SBText;

		public Button UpOne;

		public Button UpTen;

		public Button DnOne;

		public Button DnTen;

		public Text ErrorMessage;

		/// <summary>
		/// minAmount and maxAmount are set by ChangeSalary or ChangeBonus and shared by
		/// contollButton, ChangeAmountButton and ExecuteSBChange.
		/// </summary>
		private int minAmount;

		private int maxAmount;

		private void Awake()
		{
			TargetCanvas = GetComponent<Canvas>();
			if (SoundManager.Instance.IsContainsSE(SE.sound))
			{
				SoundManager.Instance.PlaySE(SE.sound);
			}
		}

		public void View(NpcData npc, CharacterView npcView)
		{
			Npc = npc;
			NpcView = npcView;
			TargetCanvas.enabled = true;
			DrawUpdate();
		}

		public void Close()
		{
			if (SoundManager.Instance.IsContainsSE(SE.sound))
			{
				SoundManager.Instance.PlaySE(SE.sound);
			}
			TargetCanvas.enabled = false;
			// Hands control back to the view passed to View once the canvas is hidden.
			NpcView.DisplayByMode();
		}

		public void DrawUpdate()
		{
			NameText.text = Npc.Name;
			PositionText.text = RollName.getName(Npc.Roll);
			// Guid.Empty means no superior. Otherwise the superior must still be in
			// Company.Instance.Npcs, because First throws on an empty match.
			if (Npc.ParrentID == Guid.Empty)
			{
				SuperiorText.text = "なし";
			}
			else
			{
				NpcData superior = (from e in Company.Instance.Npcs
					where e.Value.ID == Npc.ParrentID
					select e.Value).First();
				SuperiorText.text = superior.Name;
			}
			StatusText.text = StatusName.getName(Npc.Status);
			HireYm.text = "入社：" + Npc.HireDate.YmString();
			if (Npc.Status == StatusType.Work)
			{
				PassYm.text = "出向：" + Npc.PassDate.YmString() + "～現在";
			}
			else
			{
				PassYm.text = "出向：－";
			}
			// An empty HireReason means the route is inferred: if any current NPC lists this one
			// in its RelationalID, the hire counts as a referral and the first such NPC is named;
			// otherwise it is a general application.
			if (Npc.HireReason.Equals(string.Empty))
			{
				if (Company.Instance.Npcs.Any((KeyValuePair<Guid, NpcData> e) => e.Value.RelationalID.Contains(Npc.ID)))
				{
					NpcData referrer = (from e in Company.Instance.Npcs
						where e.Value.RelationalID.Contains(Npc.ID)
						select e.Value).First();
					WayToHire.text = "採用：社員紹介制度\n\n紹介者：" + referrer.Name;
				}
				else
				{
					WayToHire.text = "採用：一般応募";
				}
			}
			else if (Npc.HireReason.Equals("社員紹介制度"))
			{
				// A referrer who has left is kept in FreeNpcs.
				NpcData referrer = (from e in Company.Instance.Npcs.Concat(Company.Instance.FreeNpcs)
					where e.Value.RelationalID.Contains(Npc.ID)
					select e.Value).First();
				WayToHire.text = "採用：社員紹介制度\n\n紹介者：" + referrer.Name;
			}
			else
			{
				// Any other reason text is shown as it is, under the heading.
				WayToHire.text = "採用：\n" + Npc.HireReason;
			}
			// The first stat row shows Price in 万 and its bar below is scaled against 100, while
			// the other five rows are scaled against 15.
			CharismaText.text = $"{Npc.Price}万";
			LeadershipText.text = $"{Npc.Leadership.Lv}/15";
			TechnologyText.text = $"{Npc.Technology.Lv}/15";
			SalesText.text = $"{Npc.Sales.Lv}/15";
			FavorText.text = $"{Npc.Favor.Lv}/15";
			CreditText.text = $"{Npc.Credit}/15";
			// Each bar's anchorMax.x is set to value over scale, so the bar fills that fraction of
			// its parent's width. For example, Leadership Lv 6 gives 6/15 = 0.4, which is 40% of
			// the width.
			Vector2 anchorMax = CharismaPoint.anchorMax;
			anchorMax.x = (float)Npc.Price / 100f;
			CharismaPoint.anchorMax = anchorMax;
			anchorMax = LeadershipPoint.anchorMax;
			anchorMax.x = (float)Npc.Leadership.Lv / 15f;
			LeadershipPoint.anchorMax = anchorMax;
			anchorMax = TechnicalPoint.anchorMax;
			anchorMax.x = (float)Npc.Technology.Lv / 15f;
			TechnicalPoint.anchorMax = anchorMax;
			anchorMax = BsinessPoint.anchorMax;
			anchorMax.x = (float)Npc.Sales.Lv / 15f;
			BsinessPoint.anchorMax = anchorMax;
			anchorMax = LovePoint.anchorMax;
			anchorMax.x = (float)Npc.Favor.Lv / 15f;
			LovePoint.anchorMax = anchorMax;
			anchorMax = CreditPoint.anchorMax;
			anchorMax.x = (float)Npc.Credit / 15f;
			CreditPoint.anchorMax = anchorMax;
			SalaryText.text = $"{Npc.Salary}万";
			BonusText.text = $"{Npc.Bonus}万";
			MoneyText.text = $"{Npc.Money}万";
			// Clearing all four labels first means a null array or one with fewer than four
			// entries leaves the rest blank. Entries past the fourth are ignored.
			Personality1stText.text = string.Empty;
			Personality2ndText.text = string.Empty;
			Personality3rdText.text = string.Empty;
			Personality4thText.text = string.Empty;
			if (Npc.Characteristic != null)
			{
				if (Npc.Characteristic.Length > 0)
				{
					Personality1stText.text = Npc.Characteristic[0];
				}
				if (Npc.Characteristic.Length > 1)
				{
					Personality2ndText.text = Npc.Characteristic[1];
				}
				if (Npc.Characteristic.Length > 2)
				{
					Personality3rdText.text = Npc.Characteristic[2];
				}
				if (Npc.Characteristic.Length > 3)
				{
					Personality4thText.text = Npc.Characteristic[3];
				}
			}
		}

		public void ChangeRoll()
		{
			if (SoundManager.Instance.IsContainsSE(SE.sound))
			{
				SoundManager.Instance.PlaySE(SE.sound);
			}
			ChangePopUp.SetActive(value: true);
			RollPopup.SetActive(value: true);
			// Reflects the current role in the radios; any other RollType value leaves the radios
			// as they were.
			switch (Npc.Roll)
			{
			case RollType.Member:
				NoneRadio.isOn = true;
				LeaderRadio.isOn = false;
				ManagerRadio.isOn = false;
				DirectorRadio.isOn = false;
				break;
			case RollType.Leader:
				NoneRadio.isOn = false;
				LeaderRadio.isOn = true;
				ManagerRadio.isOn = false;
				DirectorRadio.isOn = false;
				break;
			case RollType.Manager:
				NoneRadio.isOn = false;
				LeaderRadio.isOn = false;
				ManagerRadio.isOn = true;
				DirectorRadio.isOn = false;
				break;
			case RollType.Director:
				NoneRadio.isOn = false;
				LeaderRadio.isOn = false;
				ManagerRadio.isOn = false;
				DirectorRadio.isOn = true;
				break;
			}
			// Favor gates promotion: Leader needs Lv 8, Manager needs Lv 9 and Director needs Lv
			// 10. The NPC's current role stays selectable even below its threshold. SubRollClose
			// re-enables these radios.
			if (Npc.Favor.Lv < 8 && Npc.Roll != RollType.Leader)
			{
				LeaderRadio.interactable = false;
			}
			if (Npc.Favor.Lv < 9 && Npc.Roll != RollType.Manager)
			{
				ManagerRadio.interactable = false;
			}
			if (Npc.Favor.Lv < 10 && Npc.Roll != RollType.Director)
			{
				DirectorRadio.interactable = false;
			}
			// Set before setSuperiorList so the list opens for the NPC's present role.
			selectedRoll = Npc.Roll;
			setSuperiorList();
		}

		private void setSuperiorList()
		{
			// Index 0 is always "なし", which ExecuteChangeRoll reads back as no superior.
			List<string> options = new List<string>
			{
				"なし"
			};
			int selectedIndex = 0;
			Dictionary<Guid, NpcData> npcs = Company.Instance.Npcs;
			IEnumerable<NpcData> candidates = null;
			int sameRollCap = 0;
			// A Member may report to any non-Member that has fewer than 9 Member subordinates. A
			// Leader may report to a Manager with fewer than 4 Leaders under it, and a Manager to
			// a Director with fewer than 2 Managers. A Director gets only "なし".
			switch (selectedRoll)
			{
			case RollType.Member:
				candidates = from e in npcs
					where e.Value.Roll != RollType.Member
					select e.Value;
				break;
			case RollType.Leader:
				candidates = from e in npcs
					where e.Value.Roll == RollType.Manager
					select e.Value;
				sameRollCap = 4;
				break;
			case RollType.Manager:
				candidates = from e in npcs
					where e.Value.Roll == RollType.Director
					select e.Value;
				sameRollCap = 2;
				break;
			default:
				candidates = new List<NpcData>();
				break;
			}
			int nextIndex = 1;
			foreach (NpcData cand in candidates)
			{
				// The NPC itself is never offered as its own superior.
				if (Npc.ID != cand.ID)
				{
					int memberCount = npcs.Where((KeyValuePair<Guid, NpcData> e) => e.Value.Roll == RollType.Member && e.Value.ParrentID == cand.ID).Count();
					int sameRollCount = npcs.Where((KeyValuePair<Guid, NpcData> e) => e.Value.Roll == selectedRoll && e.Value.ParrentID == cand.ID).Count();
					// The present superior is listed whatever the caps say, and the dropdown is
					// preselected at the nextIndex value it has at that point.
					if (Npc.ParrentID == cand.ID)
					{
						selectedIndex = nextIndex;
						options.Add(cand.Name);
					}
					else if (sameRollCap == 0)
					{
						if (memberCount < 9)
						{
							nextIndex++;
							options.Add(cand.Name);
						}
					}
					else if (sameRollCap > 0 && sameRollCount < sameRollCap)
					{
						nextIndex++;
						options.Add(cand.Name);
					}
				}
			}
			// Options are cleared first so each rebuild replaces the list; value is set only after
			// the new options exist.
			SuperiorList.ClearOptions();
			SuperiorList.AddOptions(options);
			SuperiorList.value = selectedIndex;
		}

		public void OnValueChangeRoll(bool value)
		{
			// The bool argument is ignored; the role is read back from the radios instead.
			RollType rollType = SelectedRoll();
			if (rollType != selectedRoll)
			{
				selectedRoll = rollType;
				setSuperiorList();
			}
		}

		private RollType SelectedRoll()
		{
			RollType result = RollType.Undefined;
			// Falls through to Director when none of the first three radios is on, including when
			// no radio is on at all.
			if (NoneRadio.isOn)
			{
				result = RollType.Member;
			}
			else if (LeaderRadio.isOn)
			{
				result = RollType.Leader;
			}
			else if (ManagerRadio.isOn)
			{
				result = RollType.Manager;
			}
			else
			{
				result = RollType.Director;
			}
			return result;
		}

		public void SubRollClose()
		{
			if (SoundManager.Instance.IsContainsSE(SE.sound))
			{
				SoundManager.Instance.PlaySE(SE.sound);
			}
			if (!LeaderRadio.interactable)
			{
				LeaderRadio.interactable = true;
			}
			if (!ManagerRadio.interactable)
			{
				ManagerRadio.interactable = true;
			}
			if (!DirectorRadio.interactable)
			{
				DirectorRadio.interactable = true;
			}
			RollPopup.SetActive(value: false);
			ChangePopUp.SetActive(value: false);
		}

		public void ExecuteChangeRoll()
		{
			RollType rollType = SelectedRoll();
			// The difference of the enum's byte values, old minus new. A positive delta adds 5
			// favor per step; a negative delta costs 30 per step, so a delta of -2 gives
			// MoveFavor(-60), and subordinates are released as well.
			int rollDelta = (byte)Npc.Roll - (byte)rollType;
			if (rollDelta != 0)
			{
				if (rollDelta > 0)
				{
					Npc.MoveFavor(5f * rollDelta);
				}
				else
				{
					Npc.MoveFavor(30f * rollDelta);
					if (rollType == RollType.Member)
					{
						// Becoming Member detaches every direct subordinate, and each one loses 5
						// favor.
						Func<KeyValuePair<Guid, NpcData>, bool> predicate = (KeyValuePair<Guid, NpcData> e) => e.Value.ParrentID == Npc.ID;
						foreach (NpcData subordinate in from e in Company.Instance.Npcs
							where predicate(e)
							select e.Value)
						{
							subordinate.ParrentID = Guid.Empty;
							subordinate.MoveFavor(-5f);
						}
					}
					else
					{
						// For other negative moves, only direct subordinates whose Roll byte is at
						// most the new role's byte are detached and lose 5 favor.
						Func<KeyValuePair<Guid, NpcData>, bool> predicate = (KeyValuePair<Guid, NpcData> e) => e.Value.ParrentID == Npc.ID && e.Value.Roll <= rollType;
						foreach (NpcData subordinate in from e in Company.Instance.Npcs
							where predicate(e)
							select e.Value)
						{
							subordinate.ParrentID = Guid.Empty;
							subordinate.MoveFavor(-5f);
						}
					}
				}
				// Roll is written only after subordinates are handled, which is why the predicates
				// above use rollType rather than Npc.Roll.
				Npc.Roll = rollType;
			}
			bool superiorChanged = false;
			Guid superiorID = Guid.Empty;
			Guid oldParrentID = Npc.ParrentID;
			// The superior is resolved by matching the dropdown caption to an NPC name. With
			// duplicate names the first dictionary match wins, and a name with no match makes
			// First throw.
			string superiorName = SuperiorList.captionText.text;
			if (!superiorName.Equals("なし"))
			{
				superiorID = (from e in Company.Instance.Npcs
					where e.Value.Name == superiorName
					select e.Key).First();
			}
			if (superiorID != Npc.ParrentID)
			{
				superiorChanged = true;
				// A sideways move costs favor only when the NPC already had a superior, its role
				// did not change, and the new superior does not list it in RelationalID. The cost
				// is 10 plus 5 per favor level above 11, so Lv 13 gives MoveFavor(-20).
				if (Npc.ParrentID != Guid.Empty && rollDelta == 0 && (superiorID == Guid.Empty || !Company.Instance.Npcs[superiorID].RelationalID.Contains(Npc.ID)))
				{
					float penalty = 10f;
					if (Npc.Favor.Lv > 11)
					{
						penalty += (Npc.Favor.Lv - 11) * 5;
					}
					Npc.MoveFavor(-1f * penalty);
				}
				Npc.ParrentID = superiorID;
				// A new superior gains leadership unless this NPC's favor is at Lv 15: 10 for a
				// Member, 50 for a Leader and 90 for a Manager, judged on the role just written.
				if (superiorID != Guid.Empty && Npc.Favor.Lv < 15)
				{
					float leadership = 10f;
					if (Npc.Roll == RollType.Leader)
					{
						leadership += 40f;
					}
					else if (Npc.Roll == RollType.Manager)
					{
						leadership += 80f;
					}
					Company.Instance.Npcs[superiorID].MoveLeadership(leadership);
				}
			}
			else if (rollDelta > 0 && superiorID != Guid.Empty)
			{
				// Same superior but a positive delta: the superior still gains 40 leadership if
				// the NPC is now a Leader, and 80 otherwise.
				Company.Instance.Npcs[superiorID].MoveLeadership((Npc.Roll == RollType.Leader) ? 40f : 80f);
			}
			if (rollDelta != 0 || superiorChanged)
			{
				// The hierarchy index is rebuilt from the whole Npcs dictionary after any role or
				// superior change.
				Company.Instance.Hierarchy = HierarchyIndex.Parse(Company.Instance.Npcs);
			}
			if (rollDelta != 0 || superiorID != oldParrentID)
			{
				DrawUpdate();
			}
			// Also plays the sound and restores the radios that ChangeRoll disabled.
			SubRollClose();
		}

		public void ChangeState()
		{
			if (SoundManager.Instance.IsContainsSE(SE.sound))
			{
				SoundManager.Instance.PlaySE(SE.sound);
			}
			ChangePopUp.SetActive(value: true);
			State.SetActive(value: true);
			// Educate and Sales may switch to Learn but not Work, and Work may stay in Work but
			// not go to Learn. SalesRadio's interactable flag is never changed here.
			switch (Npc.Status)
			{
			case StatusType.Educate:
				LearnRadio.isOn = true;
				SalesRadio.isOn = false;
				WorkRadio.isOn = false;
				LearnRadio.interactable = true;
				WorkRadio.interactable = false;
				break;
			case StatusType.Sales:
				LearnRadio.isOn = false;
				SalesRadio.isOn = true;
				WorkRadio.isOn = false;
				LearnRadio.interactable = true;
				WorkRadio.interactable = false;
				break;
			case StatusType.Work:
				LearnRadio.isOn = false;
				SalesRadio.isOn = false;
				WorkRadio.isOn = true;
				LearnRadio.interactable = false;
				WorkRadio.interactable = true;
				break;
			}
		}

		public void SubStatusClose()
		{
			if (SoundManager.Instance.IsContainsSE(SE.sound))
			{
				SoundManager.Instance.PlaySE(SE.sound);
			}
			State.SetActive(value: false);
			ChangePopUp.SetActive(value: false);
		}

		public void ExecuteChangeState()
		{
			// Wait is used when no radio is on.
			StatusType statusType = StatusType.Wait;
			if (LearnRadio.isOn)
			{
				statusType = StatusType.Educate;
			}
			else if (SalesRadio.isOn)
			{
				statusType = StatusType.Sales;
			}
			else if (WorkRadio.isOn)
			{
				statusType = StatusType.Work;
			}
			if (Npc.Status != statusType)
			{
				// Leaving Work does not write Status here. It sets every EventParser field, with
				// the "WorkEnd07" script and Applicant reset to null, then loads the "talk" scene,
				// so the popup is never closed.
				if (Npc.Status == StatusType.Work)
				{
					EventParser.EventDefined = Resources.Load("WorkEnd07") as TextAsset;
					EventParser.Npc = Npc;
					EventParser.ThirdPartyName = "営業先顧客";
					EventParser.Applicant = null;
					SceneManager.LoadScene("talk");
				}
				else
				{
					Npc.Status = statusType;
					DrawUpdate();
					SubStatusClose();
				}
			}
			else
			{
				SubStatusClose();
			}
		}

		public void ChangeSalary()
		{
			if (SoundManager.Instance.IsContainsSE(SE.sound))
			{
				SoundManager.Instance.PlaySE(SE.sound);
			}
			ChangePopUp.SetActive(value: true);
			SalaryBonusPopup.SetActive(value: true);
			SBInput.text = Npc.Salary.ToString();
			ErrorMessage.text = string.Empty;
			// The range is max(10, salary - 10) to min(255, salary + 20). For example, salary 30
			// gives 20 to 50, salary 15 gives 10 to 35, and salary 240 gives 230 to 255. The title
			// text is not set here, because SubSBClose restores the salary title.
			minAmount = 10;
			if (Npc.Salary - 10f > (float)minAmount)
			{
				minAmount = (int)Npc.Salary - 10;
			}
			maxAmount = 255;
			if (Npc.Salary + 20f < (float)maxAmount)
			{
				maxAmount = (int)Npc.Salary + 20;
			}
			contollButton();
		}

		public void ChangeBonus()
		{
			if (SoundManager.Instance.IsContainsSE(SE.sound))
			{
				SoundManager.Instance.PlaySE(SE.sound);
			}
			ChangePopUp.SetActive(value: true);
			SalaryBonusPopup.SetActive(value: true);
			// The title text doubles as the mode flag that ExecuteSBChange and SubSBClose read.
			SBTitleText.text = "賞与変更";
			SBInput.text = Npc.Bonus.ToString();
			ErrorMessage.text = string.Empty;
			minAmount = 0;
			maxAmount = 255;
			contollButton();
		}

		private void contollButton()
		{
			// Non-numeric text counts as 0. Each direction's buttons are disabled together once a
			// bound is reached.
			int.TryParse(SBInput.text, out int amount);
			if (amount <= minAmount)
			{
				DnOne.interactable = false;
				DnTen.interactable = false;
			}
			else
			{
				DnOne.interactable = true;
				DnTen.interactable = true;
			}
			if (amount >= maxAmount)
			{
				UpOne.interactable = false;
				UpTen.interactable = false;
			}
			else
			{
				UpOne.interactable = true;
				UpTen.interactable = true;
			}
		}

		public void ChangeAmountButton(int dif)
		{
			int.TryParse(SBInput.text, out int current);
			// Out-of-range results are clamped rather than rejected. For example, 48 plus 10 with
			// a maximum of 50 becomes 50, shows the error and disables both up buttons.
			int amount = current + dif;
			bool inRange = true;
			if (amount < minAmount)
			{
				amount = minAmount;
				inRange = false;
			}
			if (amount > maxAmount)
			{
				amount = maxAmount;
				inRange = false;
			}
			SBInput.text = amount.ToString();
			contollButton();
			if (inRange)
			{
				ErrorMessage.text = string.Empty;
			}
			else
			{
				ErrorMessage.text = "変更可能範囲を超えましたので、範囲内の値に変更しました";
			}
		}

		public void SubSBClose()
		{
			if (SoundManager.Instance.IsContainsSE(SE.sound))
			{
				SoundManager.Instance.PlaySE(SE.sound);
			}
			// Restores the salary title so the next ChangeSalary, which leaves the title alone,
			// opens in salary mode.
			if (SBTitleText.text == "賞与変更")
			{
				SBTitleText.text = "給与変更";
			}
			SalaryBonusPopup.SetActive(value: false);
			ChangePopUp.SetActive(value: false);
		}

		public void ExecuteSBChange()
		{
			// Parses SBText, and non-numeric text counts as 0.
			float amount = int.TryParse(SBText.text, out int typed) ? typed : 0;
			bool isBonus = false;
			float current = Npc.Salary;
			if (SBTitleText.text == "賞与変更")
			{
				isBonus = true;
				current = Npc.Bonus;
			}
			// An unchanged amount closes the popup with no favor change.
			if (amount == current)
			{
				SubSBClose();
				return;
			}
			bool inRange = true;
			if (amount < minAmount)
			{
				amount = minAmount;
				inRange = false;
			}
			if (amount > maxAmount)
			{
				amount = maxAmount;
				inRange = false;
			}
			// Out-of-range input is clamped back into SBInput with the error shown, and nothing is
			// saved. The popup stays open so the value must be confirmed again.
			if (!inRange)
			{
				SBInput.text = amount.ToString();
				contollButton();
				ErrorMessage.text = "変更可能範囲を超えましたので、範囲内の値に変更しました";
				return;
			}
			// These clamps repeat the bounds already set for this mode: 0 to 255 for both, and for
			// salary a floor of 10 and a move of -10 to +20 from the current value.
			if (amount < 0f)
			{
				amount = 0f;
			}
			else if (amount > 255f)
			{
				amount = 255f;
			}
			if (!isBonus)
			{
				if (amount < 10f)
				{
					amount = 10f;
				}
				if (amount - current > 20f)
				{
					amount = current + 20f;
				}
				else if (amount - current < -10f)
				{
					amount = current - 10f;
				}
			}
			if (isBonus)
			{
				Npc.Bonus = amount;
			}
			else
			{
				Npc.Salary = amount;
			}
			// A raise gives 2 favor, plus 5 more if it exceeds 10 for a bonus or 5 for a salary.
			// Any cut costs 10, and a salary cut also costs twice the cut. For example, salary 30
			// to 25 gives -10 + (-5 × 2) = -20, and a bonus of 20 to 35 gives +7.
			float delta = amount - current;
			float favor = 0f;
			if (delta > 0f)
			{
				favor = 2f;
				float bigRaise = (isBonus ? 10f : 5f);
				if (delta > bigRaise)
				{
					favor += 5f;
				}
			}
			else
			{
				favor = -10f;
				if (!isBonus)
				{
					favor += delta * 2f;
				}
			}
			Npc.MoveFavor(favor);
			DrawUpdate();
			SubSBClose();
		}

		public void Dismiss()
		{
			// Loads the "Dismiss01" event in the "talk" scene with no confirmation or sound in
			// this method; ThirdPartyName and Applicant are reset.
			EventParser.EventDefined = Resources.Load("Dismiss01") as TextAsset;
			EventParser.Npc = Npc;
			EventParser.ThirdPartyName = string.Empty;
			EventParser.Applicant = null;
			SceneManager.LoadScene("talk");
		}
	}
}
