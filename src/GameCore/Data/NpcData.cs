/*
 * Holds the game's NPC data. NpcData adds favor, pay, role, status, a superior link,
 * characteristic strings and dates to ParamBase's name, money, price, credit and four Value
 * skills. Experience changes go through the Move methods, which scale the amount by
 * characteristics of the NPC, its superior (ParrentID) or its subordinates in
 * Company.Instance.Npcs, then add it to a Value that clamps Exp and keeps its first set amount as
 * Org. generateNpc builds applicants from random draws, biased by an optional introducer. Recruit
 * derives applicant counts and rates from hiring options, and each class's ApplyNode reads the XML
 * element names its CreateNode writes.
 */
using GameCore.Define;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace GameCore.Data
{
	public class NpcData : ParamBase, IEntityID
	{
        /// <summary>
        /// Each new instance gets a fresh Guid; ApplyNode replaces it with the saved "ID"
        /// attribute, so identity survives save and load.
        /// </summary>
        public Guid ID { get; private set; } = Guid.NewGuid();
        public Value Favor = new Value();
        public float Salary;    //給与
        public float Bonus;     //ボーナス
        public RollType Roll = RollType.Member;
        public StatusType Status;
        public bool UnPayed = false;    //未払い給与
        /// <summary>
        /// Guid.Empty means no superior. Otherwise it must be a key of Company.Instance.Npcs,
        /// because the Move and SuperiorEffect methods index that dictionary directly.
        /// </summary>
        public Guid ParrentID = Guid.Empty;
        public string[] Characteristic = new string[0];
        public UnityEngine.Vector3 SeatPos;
        public Guid[] RelationalID = new Guid[0];
        public string Trouble=string.Empty;
        public Calendar HireDate = new Calendar(0);
        public string HireReason = string.Empty;
        public Calendar PassDate = new Calendar(0);
        public Calendar RetireDate = new Calendar(0);
        public string RetireReason = string.Empty;

        //移動。０の場合は変化なし
        public float MoveTechnology(float moveExp)
        {
            float move = 0;
            if (moveExp == 0) return move;
            move = moveExp;
            // Bonuses apply only to gains. Rounding up by tenths, 25 becomes 28 with this trait,
            // then 31 if the superior also qualifies. The cut below rounds down: 31 - 3 = 28.
            if (move > 0 && Characteristic.Contains("技術マニア"))
            {
                move += (int)((move + 9) / 10);
            }
            if (ParrentID != Guid.Empty && move > 0 && Company.Instance.Npcs[ParrentID].Characteristic.Contains("知恵袋"))
            {
                move += (int)((move + 9) / 10);
            }
            if (move > 0 && Characteristic.Contains("窓際族"))
            {
                move -= (int)(move / 10);
            }
            // The adjusted amount, not the requested one, is added and returned, so callers see
            // the real change after clamping by Value.
            Technology.Exp += move;
            return move;
        }

        //移動。０の場合は変化なし
        public float MoveSales(float moveExp)
        {
            float move = 0;
            if (moveExp == 0) return move;
            move = moveExp;
            // Sales, Leadership and Charisma only have the reduction; a negative or zero amount
            // passes through unchanged.
            if (move > 0 && Characteristic.Contains("窓際族"))
            {
                move -= (int)(move / 10);
            }
            Sales.Exp += move;
            return move;
        }

        //移動。０の場合は変化なし
        public float MoveLeadership(float moveExp)
        {
            float move = 0;
            if (moveExp == 0) return move;
            move = moveExp;
            if (move > 0 && Characteristic.Contains("窓際族"))
            {
                move -= (int)(move / 10);
            }
            Leadership.Exp += move;
            return move;
        }

        //移動。０の場合は変化なし
        public float MoveCharisma(float moveExp)
        {
            float move = 0;
            if (moveExp == 0) return move;
            move = moveExp;
            if (move > 0 && Characteristic.Contains("窓際族"))
            {
                move -= (int)(move / 10);
            }
            Charisma.Exp += move;
            return move;
        }

        //いすみランクかどうか
        public bool IsIsumi()
        {
            // Uses the levels from the first Exp ever set (OrgLv), so later growth does not change
            // the result.
            return (Technology.OrgLv + Sales.OrgLv < 5);
        }

        //移動。
        public float MoveFavor(float moveExp)
        {
            float move = 0;
            if (moveExp == 0) return move;
            int lv = Favor.Lv;
            float exp = Favor.Exp;
            // The count of skills on which the company's level is above this NPC's or at 15. It
            // gates how far favor may rise: with 0 no gain at all, under 3 no passing level 10,
            // under 4 no passing level 14.
            int reached = ExcelCEOParamNum();
            if (reached == 0 && moveExp > 0)
            {
                return move;
            }
            // The multiplier depends on the current level and the sign. For moveExp 2: at lv 3,
            // move is 8. At lv 7, a gain is 2*(10-7)=6 and a loss is -2*(7-4)=-6. At lv 12, a gain
            // is 2*3=6. From lv 15 up, the amount is taken as is.
            if (lv < 5)
            {
                move = moveExp * (lv + 1);
            }
            else if (lv >= 5 && lv < 10)
            {
                move = moveExp * (moveExp > 0 ? 10 - lv : lv - 4);
            }
            else if (lv >= 10 && lv < 15)
            {
                move = moveExp * (moveExp > 0 ? lv - 9 : 15 - lv);
            }
            else
            {
                move = moveExp;
            }
            // Only gains above 4 are cut, and only when the superior or a direct subordinate has
            // the trait. For example, 8 loses (8+5)/10=1 and becomes 7.
            if (move > 4)
            {
                bool cut = (ParrentID != Guid.Empty && Company.Instance.Npcs[ParrentID].Characteristic.Contains("意識高い系"));
                if (!cut)
                {
                    cut = Company.Instance.Npcs.Any(e => (e.Value.ParrentID == ID && e.Value.Characteristic.Contains("意識高い系")));
                }
                if (cut)
                {
                    move -= (int)((move + 5) / 10);
                }
            }

            // Already past the allowed level, so a gain is refused entirely and 0 is returned
            // without touching Exp. Losses still pass.
            if (move > 0 && reached < 3 && lv > 10)
            {
                return 0;
            }
            if (move > 0 && reached < 4 && lv > 14)
            {
                return 0;
            }
            Favor.Exp += move;
            // If this gain crossed the allowed level, Exp is pulled back to a fixed value and the
            // return is recomputed as the real difference from the starting Exp.
            if (reached < 3 && lv < 11)
            {
                if(Favor.Lv > 10)
                {
                    Favor.Exp = 2815;
                    move = Favor.Exp - exp;
                }
            }
            if (reached < 4 && lv < 15)
            {
                if (Favor.Lv > 14)
                {
                    Favor.Exp = 3839;
                    move = Favor.Exp - exp;
                }
            }
            // A loss from level 15 is not allowed to drop below level 15: Exp is reset to a fixed
            // value and move becomes that difference.
            if (lv == 15 && Favor.Lv < 15)
            {
                Favor.Exp = 3840;
                move = Favor.Exp - exp;
            }
            Debug.Log("MoveFavor(" + Name + "," + moveExp.ToString() + ")Lv=" + lv.ToString() + ",Move=" + move.ToString()+",Exp="+ Favor.Exp.ToString());
            return move;
        }

        //現社長と比較して、ＣＥＯ達成レベルに達してるパラメータの個数を返す
        public int ExcelCEOParamNum()
        {
            int num = 0;
            Company company = Company.Instance;
            // Each of the four skills adds at most one, so the result is in 0..4.
            if (company.Charisma.Lv>Charisma.Lv || company.Charisma.Lv == 15)
            {
                num++;
            }
            if (company.Technology.Lv > Technology.Lv || company.Technology.Lv == 15)
            {
                num++;
            }
            if (company.Sales.Lv > Sales.Lv || company.Sales.Lv == 15)
            {
                num++;
            }
            if (company.Leadership.Lv > Leadership.Lv || company.Leadership.Lv == 15)
            {
                num++;
            }
            return num;
        }

        public string getCharacteristicNames()
        {
            string result = "特性なし";
            // With no characteristics, a fixed placeholder string is returned. Otherwise the
            // entries are joined with "、" in array order.
            if (Characteristic.Length == 0) return result;
            result = Characteristic[0];
            for (int i = 1; i < Characteristic.Length; i++)
            {
                result = result + "、" + Characteristic[i];
            }
            return result;
        }

        /// <summary>
        /// Appends by allocating a one-longer copy; duplicates are not filtered, and generateNpc
        /// only treats an introducer as special while this array is empty.
        /// </summary>
        public void AddRelationalID(System.Guid applicantID)
        {
            Guid[] extended = new Guid[RelationalID.Length + 1];
            RelationalID.CopyTo(extended, 0);
            extended[RelationalID.Length] = applicantID;
            RelationalID = extended;
        }

        public override void ApplyNode(XElement element)
        {
            // The base part is read first; then the elements here are required and a missing one
            // throws on .Value, while the date and reason elements are optional and keep their
            // defaults when absent.
            base.ApplyNode(element);
            Salary = float.Parse(element.Element("Salary").Value, System.Globalization.CultureInfo.InvariantCulture);
            Bonus = float.Parse(element.Element("Bonus").Value, System.Globalization.CultureInfo.InvariantCulture);
            Favor = XNodeSelalizer.Parse<Value>(element.Element("Favor"));
            ID = Guid.Parse(element.Attribute("ID").Value);
            ParrentID = Guid.Parse(element.Element("ParrentID").Value);
            Roll = (RollType)byte.Parse(element.Element("Roll").Value);
            Status = (StatusType)byte.Parse(element.Element("Status").Value);
            UnPayed = bool.Parse(element.Element("UnPayed").Value);
            // Repeated sibling elements become arrays; zero matches give an empty array.
            Characteristic = element.Elements("Characteristic").Select(e => e.Value).ToArray();
            RelationalID = element.Elements("RelationalID").Select(e => Guid.Parse(e.Value)).ToArray();
            Trouble = element.Element("Trouble").Value;
            if (element.Element("HireDate") != null)
            {
                HireDate = XNodeSelalizer.Parse<Calendar>(element.Element("HireDate"));
            }
            if (element.Element("HireReason") != null)
            {
                HireReason = element.Element("HireReason").Value;
            }
            if (element.Element("PassDate") != null)
            {
                PassDate = XNodeSelalizer.Parse<Calendar>(element.Element("PassDate"));
            }
            if (element.Element("RetireDate") != null)
            {
                RetireDate = XNodeSelalizer.Parse<Calendar>(element.Element("RetireDate"));
            }
            if (element.Element("RetireReason") != null)
            {
                RetireReason = element.Element("RetireReason").Value;
            }
        }

        public override XElement CreateNode(string nodename)
        {
            XElement element = base.CreateNode(nodename);
            // Always writes every field, including the optional dates and reasons, with ID as an
            // attribute rather than an element, matching what ApplyNode reads.
            element.Add(
                new XElement("Salary", Salary),
                new XElement("Bonus", Bonus),
                Favor.CreateNode("Favor"),
                new XAttribute("ID", ID),
                new XElement("ParrentID", ParrentID),
                new XElement("Roll", (byte)Roll),
                new XElement("Status", (byte)Status),
                new XElement("UnPayed", UnPayed.ToString()),
                Characteristic.Select(e => new XElement("Characteristic", e)),
                RelationalID.Select(e => new XElement("RelationalID", e)),
                new XElement("Trouble", Trouble),
                HireDate.CreateNode("HireDate"),
                new XElement("HireReason",HireReason),
                PassDate.CreateNode("PassDate"),
                RetireDate.CreateNode("RetireDate"),
                new XElement("RetireReason", RetireReason)
                );
            return element;
        }


        private const int ParamPointBase = 10;
        static public string[] FIRST = new string[] { "Ｈ", "Ｙ", "Ｗ", "Ｋ", "Ａ", "Ｂ", "Ｃ", "Ｄ", "Ｅ", "Ｆ", "Ｉ", "Ｊ", "Ｍ", "Ｎ", "Ｏ", "Ｒ", "Ｓ", "Ｔ", "Ｕ" };
		static public string[] SECOND = new string[] { "山", "口", "辺", "原", "木", "場", "葉", "井", "藤", "田", "戸", "崎", "橋", "村", "川", "野", "本", "塚", "海","島", "屋", "沢", "坂", "林", "岡", "谷", "庭" };

		public static NpcData generateNpc(NpcData introducer)
		{
			NpcData npc = new NpcData();
			int first = -1;
			int second = -1;
			// An introducer with an empty RelationalID whose name starts with one of four prefixes
			// fixes both name indices to the same entry (0 to 3) and widens the skill spread
			// below.
			if (introducer != null && introducer.RelationalID.Length == 0)
			{
				if (introducer.Name.StartsWith("Ｍ本"))
				{
					first = 0;
					second = 0;
				}
				else if (introducer.Name.StartsWith("Ｆ原"))
				{
					first = 1;
					second = 1;
				}
				else if (introducer.Name.StartsWith("Ｔ橋"))
				{
					first = 2;
					second = 2;
				}
				else if (introducer.Name.StartsWith("Ｙ村"))
				{
					first = 3;
					second = 3;
				}
			}
			npc.Name = NpcData.generateName(first, second);
			// Random.Range with ints excludes the upper bound, so Money is 6 to 10.
			npc.Money = 8 + UnityEngine.Random.Range(-2, 3);
			// Four skill Exps are drawn around 1152 with spread 256. Each introducer level above 7
			// adds up to range-1 per level, and each level below 7 subtracts it.
			float[] exps = boxMullerRegularDistribution(4, 1152, 256);
			if (introducer != null)
			{
				// Random.Range(0, range) yields 0..range-1. An introducer level of 9 with range
				// 128 adds 2*[0,127] to that skill.
				int range = 128;
				if (first > -1)
				{
					range = 192;
				}
				exps[0] += (introducer.Charisma.Lv - 7) * UnityEngine.Random.Range(0, range);
                exps[1] += (introducer.Technology.Lv - 7) * UnityEngine.Random.Range(0, range);
                exps[2] += (introducer.Sales.Lv - 7) * UnityEngine.Random.Range(0, range);
                exps[3] += (introducer.Leadership.Lv - 7) * UnityEngine.Random.Range(0, range);
            }
            npc.Charisma.Exp = exps[0];
			npc.Technology.Exp = exps[1];
			npc.Sales.Exp = exps[2];
			npc.Leadership.Exp = exps[3];
			// Base favor is 1408 plus 0 to 7 steps of 16, so 1408 to 1520.
			npc.Favor.Exp = 1408 + UnityEngine.Random.Range(0, 8) * 16;
			// ParamPointBase-3 is 7, so only an introducer's favor level above 7 adds here, and
			// the addition is never negative.
			if (introducer != null && introducer.Favor.Lv > ParamPointBase-3)
			{
				npc.Favor.Exp += (introducer.Favor.Lv - 7) * UnityEngine.Random.Range(0, 128);
			}
			// New NPCs start as applicants; characteristics are only drawn when a Company instance
			// exists, otherwise the array stays empty.
			npc.Roll = RollType.Applicant;
			if (Company.Instance != null)
			{
				npc.Characteristic = Company.Instance.Charistics.RandomCharacteristics();
			}

			return npc;
		}

		//ボックス＝ミュラー法による正規分布
		private static float[] boxMullerRegularDistribution(int size, float average, float variance)
		{
			float[] results = new float[size];
			for (int i = 0; i < size; i++)
			{
				double x = UnityEngine.Random.Range(0f, 1f);
				double y = UnityEngine.Random.Range(0f, 1f);
				// x and y are uniform in [0,1]; the standard normal sample is scaled by the
				// "variance" argument as a standard deviation and truncated to an integer before
				// being stored.
				results[i] = (int)(average + Math.Sqrt(-2 * Math.Log(x)) * Math.Cos(2 * System.Math.PI * y) * variance);
			}
			return results;
		}

		//名前を生成
		private static string generateName(int first,int second)
		{
			if (first < 0)
			{
				first = UnityEngine.Random.Range(0, NpcData.FIRST.Length);
			}
			if (second < 0)
			{
				second = UnityEngine.Random.Range(0, NpcData.SECOND.Length);
			}
			// Random indices cover the full tables because Range excludes Length. The suffix from
			// the company is appended to the two-character name.
			string name = FIRST[first] + SECOND[second];
			if (Company.Instance != null)
			{
				name = name + Company.Instance.uniqNameSuffix(name);
			}
			else
			{
				name = "Ｍ美";
			}
			return name;
		}

		//希望給与額
		public float HopeSalary()
		{
			float Hope = Salary;
			int month;
			// Before PassDate is set, the wish only rises with months since hiring. At 5 months
			// with Salary 8, it becomes 10+3*2=16. From month 8 on, the floor is 20+3 per full
			// year, so 20 months gives 23.
			if (!PassDate.IsSet())
			{
				month = Company.Instance.MyCalendar.PassMonth(HireDate);
				if (month > 2)
				{
					if (month > 7)
					{
                        if (Hope < ParamPointBase*2 + month/12 * 3)
                        {
                            Hope = ParamPointBase * 2 + month / 12 * 3;
                        }
                    }
                    else if (Hope < ParamPointBase + (month - 2) * 2)
					{
                        Hope = ParamPointBase + (month - 2) * 2;
                    }
                }
                return Hope;
            }
			// After PassDate, the wish is rebuilt from the technology level. For example, level 9
			// gives 30 and level 13 gives (13-2)*4=44.
			switch (Technology.Lv)
			{
				case 4:
					Hope = ParamPointBase*2;
					break;
				case 5:
					Hope = ParamPointBase*2+1;
					break;
				case 6:
					Hope = ParamPointBase * 2 + 3;
					break;
				case 7:
					Hope = ParamPointBase * 2 + 5;
					break;
				case 8:
				case 9:
				case 10:
				case 11:
					Hope = (Technology.Lv + 1) * 3;
					break;
				default:
					Hope = (Technology.Lv - 2) * 4;
					break;
			}
			int year = Company.Instance.MyCalendar.PassYear(HireDate);
			if (year > 0)
			{
				// Long service at a low level raises the wish. For example, level 6 after 3 years
				// gives adjust 4, adding 12.
				int adjust = year + 7 - Technology.Lv;
				if (adjust > 0)
				{
					Hope += adjust * 3;
				}
			}
			if (this.Roll != RollType.Member)
			{
				// The premium doubles once per step below byte value 4 of the role. A role byte of
				// 2 runs the loop twice, giving 40; values of 4 or more leave 10.
				int premium = ParamPointBase;
				for (int i = 1; i < (5 - (byte)Roll); i++)
				{
					premium *= 2;
				}
				Hope += premium;
			}
			if (this.Status == StatusType.Work)
			{
				// While working, the wish is capped at 5 below Price.
				if (Hope > (Price - 5))
				{
					Hope = Price - 5;
				}
			}
			return Hope;
		}

		//希望ボーナス
		public float HopeBonus()
		{
			float Hope = Bonus;
			int month;
			if (!PassDate.IsSet())
			{
				month = Company.Instance.MyCalendar.PassMonth(HireDate);
				// Before PassDate, the bonus only gets a floor of 5 after two months; the current
				// Bonus is otherwise kept.
				if (month > 2 && Hope < 5)
				{
					Hope = 5;
				}
				return Hope;
			}
			// Levels 4 to 6 give (Lv+2)*5, so level 5 gives 35. Any other level gives Lv*10, so
			// level 8 gives 80.
			switch (Technology.Lv)
			{
				case 4:
				case 5:
				case 6:
					Hope = (Technology.Lv + 2) * 5;
					break;
				default:
					Hope = Technology.Lv * ParamPointBase;
					break;
			}
			int year = Company.Instance.MyCalendar.PassYear(HireDate);
			if (year > 0)
			{
				int adjust = year + 7 - Technology.Lv;
				if (adjust > 0)
				{
					Hope += adjust * 5;
				}
			}
			return Hope;
        }

		//上司効率(-1表示は上司が該当しない場合)
        public int SuperiorEffect()
        {
			int result = -1;
			if (this.Roll == RollType.Member) return result;
			// Counts direct subordinates only, via ParrentID. Leaders do not count managers
			// beneath them.
			int members = Company.Instance.Npcs.Where(e => e.Value.ParrentID == ID && e.Value.Roll == RollType.Member).Count();
			int managers = 0;
			if (this.Roll != RollType.Leader)
			{
				managers = Company.Instance.Npcs.Where(e => e.Value.ParrentID == ID && e.Value.Roll != RollType.Member).Count();
			}
			switch(this.Roll)
			{
				case RollType.Director:
					// For example, a Manager with Leadership 12, 3 non-member subordinates and 14
					// members gets 12-8-1-(19/10)=2.
					result = Leadership.Lv - 9 - managers / 2 - (members+5) / 10;
					break;
				case RollType.Manager:
					result = Leadership.Lv - 8 - managers / 2 - (members+5) / ParamPointBase;
					break;
				case RollType.Leader:
					result = Leadership.Lv - 7 - (members+5) / ParamPointBase;
					break;
			}
			// Being out of work adds 3. Negative results, including the -1 left by roles outside
			// the three cases, are floored to 0.
			if (this.Status != StatusType.Work)
			{
				result = result + 3;
			}
			if (result < 0)
			{
				result = 0;
			}
			return result;
		}

		//戦勝ボーナスを計算して加算
		public void VictoryCalc()
		{
			int v=0;
			// oldLvUp is taken before the gain only so the log can show the change in
			// Charisma.LvUp.
			int oldLvUp = Charisma.LvUp;
			// Favor level gains count 20 points each and the other three skills 10 each, with
			// bonuses at level 10 and at 15. LvUp compares against the original Exp, so these
			// reflect growth since it was first set.
			v = v + Favor.LvUp * ParamPointBase*2;
			if (Favor.Lv >= ParamPointBase)
			{
				v = v + 20;
			}
			if (Favor.Lv == 15)
			{
				v = v + 20;
			}
			v = v + Leadership.LvUp *ParamPointBase;
			if (Leadership.Lv >= ParamPointBase)
			{
				v = v + ParamPointBase;
			}
			if (Leadership.Lv == 15)
			{
				v = v + ParamPointBase;
			}
			v = v + Technology.LvUp * ParamPointBase;
			if (Technology.Lv >= ParamPointBase)
			{
				v = v + ParamPointBase;
			}
			if (Technology.Lv == 15)
			{
				v = v + ParamPointBase;
			}
			v = v + Sales.LvUp * ParamPointBase;
			if (Sales.Lv >= ParamPointBase)
			{
				v = v + ParamPointBase;
			}
			if (Sales.Lv == 15)
			{
				v = v + ParamPointBase;
			}
			v = v + Price/5;
			if (Money > 0)
			{
				v = v + (int)Money;
			}
			v = v + (int)(Salary / 5);
			v = v + (int)(Bonus / 10);
			v = v + (5- (byte)Roll)*2;
			v = v + ((byte)Status-1)*2;
			// The total goes through MoveCharisma, so the trait reduction applies and a total of 0
			// changes nothing.
			MoveCharisma(v);
			Debug.Log(Name + ":" + v.ToString() + ":" + oldLvUp.ToString() + "->" +Charisma.LvUp.ToString());
		}

	}
	public abstract class ParamBase : IXNodeSelialized
	{
		public string Name;
		public float Money;
		public int Price;
		public int Credit;
		public Value Charisma = new Value();      //カリスマ
		public Value Leadership = new Value();    //統率力
		public Value Technology = new Value();     //技術力
		public Value Sales = new Value();         //営業力

		public ParamBase()
		{

		}
		public virtual void ApplyNode(XElement element)
		{
			// Required elements; any missing one makes .Value throw. Money is parsed with the
			// invariant culture, matching how CreateNode writes floats.
			Name = element.Element("Name").Value;
			Money = float.Parse(element.Element("Money").Value, System.Globalization.CultureInfo.InvariantCulture);
			Price = int.Parse(element.Element("Price").Value);
			Charisma = XNodeSelalizer.Parse<Value>(element.Element("Charisma"));
			Leadership = XNodeSelalizer.Parse<Value>(element.Element("Leadership"));
			Technology = XNodeSelalizer.Parse<Value>(element.Element("Technology"));
			Sales = XNodeSelalizer.Parse<Value>(element.Element("Sales"));
			Credit = int.Parse(element.Element("Credit").Value);

		}
		public virtual XElement CreateNode(string nodename)
		{
			// Element names here must stay in step with ApplyNode; subclasses add to the returned
			// element.
			return new XElement(nodename,
				   new XElement("Name", this.Name),
				   new XElement("Money", this.Money),
				   new XElement("Price", this.Price),
				   Charisma.CreateNode("Charisma"),
				   Leadership.CreateNode("Leadership"),
				   Technology.CreateNode("Technology"),
				   Sales.CreateNode("Sales"),
				   new XElement("Credit", this.Credit)
				   );
		}

	}



	public class Recruit : IXNodeSelialized
	{
		public bool MyHomepage = false;         //自社サイト
		public bool OtherSite = false;          //求人サイト
		public bool EngineerCharenge = false;   //ヘッドハンティング
		public ElementaryType Elementary;       //最低学歴
		public bool ExperiencePreferred = false;//経験者優遇
		public bool MemberExtend = false;       //人件費拡張
		public Recruit()
		{

		}

		public void ApplyNode(XElement element)
		{
			// Each flag must be present and parse as a bool, as written by CreateNode with
			// ToString.
			MyHomepage = bool.Parse(element.Element("MyHomepage").Value);
			OtherSite = bool.Parse(element.Element("OtherSite").Value);
			EngineerCharenge = bool.Parse(element.Element("EngineerCharenge").Value);
			Elementary = (ElementaryType) byte.Parse(element.Element("Elementary").Value);
			ExperiencePreferred = bool.Parse(element.Element("ExperiencePreferred").Value);
			MemberExtend = bool.Parse(element.Element("MemberExtend").Value);
		}

		public XElement CreateNode(string nodename)
		{
			return new XElement(nodename,
				   new XElement("MyHomepage", MyHomepage.ToString()),
				   new XElement("OtherSite", OtherSite.ToString()),
				   new XElement("EngineerCharenge", EngineerCharenge.ToString()),
				   new XElement("Elementary", (byte)Elementary),
				   new XElement("ExperiencePreferred", ExperiencePreferred.ToString()),
				   new XElement("MemberExtend", MemberExtend.ToString())

				   );
		}

		//求人数募集数最大値の関数。
		public int MaxApplicant(int Lv)
		{
			int num = 0;
			// The case is the education byte plus 1 when experience is preferred. For Lv 7, case 1
			// gives 4, case 2 gives 2, and case 3 gives 1. Case 2 never drops below 1, and any
			// other sum gives 0.
			switch ((byte)Elementary + (ExperiencePreferred?1:0))
			{
				case 1:
					num = (Lv + 1)/2;
					break;
				case 2:
					num = (Lv + 1) / 4;
                    if (num < 1) num = 1;
                    break;
				case 3:
                    num = 1;
					break;
            }
			return num;
        }

		//採用率％の値を計算
		public int ApplicantRate(int Lv)
		{
			int num = 0;
			// Levels below 4 give 0. Otherwise, for Lv 9, cases 1, 2 and 3 give 6, 3 and 1; other
			// sums give 0.
			if (Lv < 4)
			{
				return num;
			}
			switch ((byte)Elementary + (ExperiencePreferred ? 1 : 0))
			{
				case 1:
					num = Lv - 3;
					break;
				case 2:
					num = (Lv - 3) / 2;
					break;
				case 3:
					num = (Lv - 3) / 4;
					break;
			}
			return num;
		}

		//経験値
		public int ExperienceRate(int Lv)
		{
			int num = Lv;
            if (ExperiencePreferred)
            {
                // Preferring experience doubles the rate, so Lv 5 gives 10.
                num *= 2;
            }
            return num;
        }


	}

	public class Value : IXNodeSelialized
	{
		private const float Min = 0f;
		private const float Max = 32767f;
		private float _Exp;
		private float? _Org;
		public Value()
		{

		}

		public float Exp
		{
			get
			{
				return _Exp;
			}
			set
			{
				// Exp is clamped to 0..32767, and the first value ever assigned is also recorded
				// as Org; later sets leave Org alone.
				_Exp = (value < 0) ? Min : (value > Max) ? Max : value;
				if (_Org == null)
				{
					_Org = _Exp;
				}
			}
		}

		public int Lv
		{
			get
			{
				return GlobalConfiglation.LvMath(Exp);
			}
		}

		private float Org
		{
			get
			{
				// Until Exp is first set, Org reads as -1.
				return _Org ?? -1;
			}
			set
			{
				_Org = value;
			}
		}

		public int OrgLv
		{
			get
			{
				return GlobalConfiglation.LvMath(Org);
			}
		}

		public int LvUp
		{
			get
			{
				// Current level by LvVic minus the original level by LvMath; VictoryCalc reads
				// this as growth.
				return GlobalConfiglation.LvVic(Exp) - GlobalConfiglation.LvMath(Org);
			}
		}

		public int ExpUp
		{
			get
			{
				// The difference from Org is truncated to an int before the modulo, so a negative
				// difference gives a negative result.
				return (int)(Exp - Org) % 256 / 4;
			}
		}

		public int NextLvReq
		{
			get
			{
				return (GlobalConfiglation.LvVic(Exp) + 1) * 256 - (int)Exp;
			}
		}

		public void ApplyNode(XElement element)
		{
			// Setting Exp first stores it as Org, so the next line must run afterwards to restore
			// the saved original.
			Exp = float.Parse(element.Element("Exp").Value);
			Org = float.Parse(element.Element("Org").Value);
		}

		public XElement CreateNode(string nodename)
		{
			// Both values are written with ToString and read back with float.Parse in the current
			// culture.
			return new XElement(nodename,
				   new XElement("Exp", this.Exp.ToString()),
				   new XElement("Org", this.Org.ToString())
				   );
		}

	}
}
