/*
 * Holds the whole game state of the player's company as one static instance: employed staff in
 * Npcs, generated candidates and dismissed staff in FreeNpcs, the calendar, recruiting options and
 * a queue of pending events, all read from and written to XML. EventExit drives each turn: it
 * applies the result string of a finished event, may advance the calendar, runs WeekEndNpcThinking
 * on a week change and MonthEnd on a month change, and both of those append to EventQueItems.
 * EventQueExecute then pops the next still-valid item into EventParser's static Npc and Applicant,
 * which the following EventExit call edits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Builds.Event.Script;
using GameCore.Define;
using UnityEngine;

namespace GameCore.Data
{
    /// <summary>
    /// ApplyNode and CreateNode each call the base version first, so the base's own values travel
    /// in the same element as the ones handled here.
    /// </summary>
    public class Company : ParamBase, IXNodeSelialized
    {
        public List<NpcData> NpcTels = new List<NpcData>();

        /// <summary>
        /// Backing store for Instance; save writes this object, not the receiver, so saving does
        /// nothing until Instance is assigned.
        /// </summary>
        private static Company instance;

        public string CompanyName;
        public Calendar MyCalendar;
        public NpcData Clerk;
        /// <summary>
        /// Employed staff keyed by NpcData.ID; Hierarchy is rebuilt from it after every load, hire
        /// and dismissal, and nearly every weekly and monthly rule iterates it.
        /// </summary>
        public Dictionary<Guid, NpcData> Npcs;
        /// <summary>
        /// Set when MonthEnd cannot pay every salary; the next day advance in EventExit calls
        /// SalaryLate to settle UnPayed staff, and while it is set MonthEnd skips bonuses.
        /// </summary>
        public bool IsPayLate;
        public HierarchyIndex[] Hierarchy;
        /// <summary>
        /// Candidates created by recruiting and dismissed staff with Roll Retiree, keyed by ID;
        /// queued applicant events resolve their IDs here, and EventQueExecute looks up names here
        /// for dropped items.
        /// </summary>
        public Dictionary<Guid, NpcData> FreeNpcs;
        /// <summary>
        /// Start of the current stretch with eight or more troubled staff; IsSet and Clear mark it
        /// active or not, and a stretch lasting past a month ends the game with status 2.
        /// </summary>
        public Calendar ManyTroubledStart = new Calendar(0);
        public Recruit MyRecruit;
        public int OfficialMemberScale;
        public int OfficialSalesAmount;
        /// <summary>
        /// Pending events in order: MonthEnd and WeekEndNpcThinking append, EventExit trims it to a
        /// weekly cap, and EventQueExecute removes from index 0.
        /// </summary>
        public List<EventQueItem> EventQueItems;
        public int QuizJava;
        public int QuizInfra;
        /// <summary>
        /// Counts ordinary event exits since the last day advance; EventExit compares it with a
        /// leadership-based threshold and resets it to 0 after each advance.
        /// </summary>
        public int NumEvent;
        public GameCore.Data.Characteristic.Characteristics Charistics;
        /// <summary>
        /// 0 while playing; EventExit sets 1 when the year-end victory check passes, 2 when
        /// troubled staff persist, 3 when no staff remain and 4 when year 11 is reached.
        /// </summary>
        public int GameEndStatus;
        public bool IsbnMode;
        /// <summary>
        /// Written to XML only when positive, so loading a save without the element leaves it at 0.
        /// </summary>
        public int SlotNo;
        public bool LeaderBoardable = false;
        /// <summary>
        /// Set by EventQueExecute when it hands an event to EventParser and cleared at the start of
        /// the next EventExit.
        /// </summary>
        public bool isQueueExecute = false;

        public static Company Instance
        {
            get
            {
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        public void save()
        {
            // Without an assigned Instance there is nothing to write.
            if (instance == null) return;

            // The save goes to a fixed file name under Unity's persistentDataPath, so each call
            // overwrites the same file.
            FileInfo fileInfo = new System.IO.FileInfo(System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, GlobalConfiglation.SaveXmlFile));
            XNodeSelalizer.WriteTo(instance, fileInfo);
        }

        /// <summary>
        /// Searches each root of Hierarchy in turn and returns the first subtree node holding
        /// npc.ID, or null when no tree contains it.
        /// </summary>
        public HierarchyIndex GetHierarchyByNpc(NpcData npc)
        {
            HierarchyIndex hr = null;
            foreach (var h1 in Hierarchy)
            {
                hr = h1.GetHierarchyInSubTree(npc.ID);
                if (hr != null) break;
            }
            return hr;
        }


        /// <summary>
        /// Most optional elements keep their current value when absent, while MyCalendar, IsPayLate
        /// and MyRecruit are read with no presence check and must exist; a missing Clerk is
        /// replaced by a freshly generated NpcData.
        /// </summary>
        public override void ApplyNode(System.Xml.Linq.XElement element)
        {
            base.ApplyNode(element);
            if(element.Element("CompanyName") != null)
            {
                CompanyName = element.Element("CompanyName").Value;
            }
            MyCalendar = XNodeSelalizer.Parse<Calendar>(element.Element("MyCalendar"));
            if(element.Element("Clerk") != null)
            {
                Clerk = XNodeSelalizer.Parse<NpcData>(element.Element("Clerk"));
            } else {
                Clerk = NpcData.generateNpc(null);
            }
            // bool.Parse needs the text True or False, matching what CreateNode writes for a bool.
            IsPayLate = bool.Parse(element.Element("IsPayLate").Value);
            if(element.Element("NumEvent") != null)
            {
                NumEvent = int.Parse(element.Element("NumEvent").Value);
            }

            // Each repeated Npcs element is one NpcData; ToDictionary throws if two share an ID.
            // Hierarchy is rebuilt right after so it matches the loaded staff.
            this.Npcs = element.Elements("Npcs").Select(XNodeSelalizer.Parse<NpcData>).ToDictionary(e => e.ID, e => e);
            this.Hierarchy = HierarchyIndex.Parse(this.Npcs);
            this.FreeNpcs = element.Elements("FreeNpcs").Select(XNodeSelalizer.Parse<NpcData>).ToDictionary(e => e.ID, e => e);
            this.MyRecruit = XNodeSelalizer.Parse<Recruit>(element.Element("MyRecruit"));
            if(element.Element("OfficialMemberScale") != null)
            {
                OfficialMemberScale = int.Parse(element.Element("OfficialMemberScale").Value);
            }
            if(element.Element("OfficialSalesAmount") != null)
            {
                OfficialSalesAmount = int.Parse(element.Element("OfficialSalesAmount").Value);
            }
            // Items load in document order, which is the order CreateNode wrote them, so the queue
            // front is the same after a save and load.
            EventQueItems = element.Elements("EventQueItems").Select(XNodeSelalizer.Parse<EventQueItem>).ToList();
            if(element.Element("QuizJava") != null)
            {
                QuizJava = int.Parse(element.Element("QuizJava").Value);
            }
            if(element.Element("QuizInfra") != null)
            {
                QuizInfra = int.Parse(element.Element("QuizInfra").Value);
            }
            if(element.Element("ManyTroubledStart") != null)
            {
                // Without the element the field keeps its initial Calendar(0).
                ManyTroubledStart = XNodeSelalizer.Parse<Calendar>(element.Element("ManyTroubledStart"));
            }
            if(element.Element("GameEndStatus") != null)
            {
                this.GameEndStatus = int.Parse(element.Element("GameEndStatus").Value);
            }
            if(element.Element("IsbnMode") != null)
            {
                this.IsbnMode = bool.Parse(element.Element("IsbnMode").Value);
            }
            if(element.Element("SlotNo") != null)
            {
                this.SlotNo = int.Parse(element.Element("SlotNo").Value);
            }
        }

        /// <summary>
        /// Mirror of ApplyNode: each collection becomes repeated sibling elements sharing one name,
        /// which ApplyNode reads back with Elements(name).
        /// </summary>
        public override System.Xml.Linq.XElement CreateNode(string nodename)
        {
            var res = base.CreateNode(nodename);
            res.Add(new System.Xml.Linq.XElement("CompanyName", this.CompanyName)
                  , this.MyCalendar.CreateNode("MyCalendar")
                  , this.Clerk.CreateNode("Clerk")
                  , new System.Xml.Linq.XElement("IsPayLate", this.IsPayLate)
                  , new System.Xml.Linq.XElement("NumEvent", this.NumEvent)
                  , this.Npcs.Select(e => e.Value.CreateNode("Npcs"))
                  , this.FreeNpcs.Select(e => e.Value.CreateNode("FreeNpcs"))
                  , this.MyRecruit.CreateNode("MyRecruit")
                  , new System.Xml.Linq.XElement("OfficialMemberScale", this.OfficialMemberScale)
                  , new System.Xml.Linq.XElement("OfficialSalesAmount", this.OfficialSalesAmount)
                  , this.EventQueItems.Select(e => e.CreateNode("EventQueItems"))
                  , new System.Xml.Linq.XElement("QuizJava", this.QuizJava)
                  , new System.Xml.Linq.XElement("QuizInfra", this.QuizInfra)
                  , this.ManyTroubledStart.CreateNode("ManyTroubledStart")
                  , new System.Xml.Linq.XElement("GameEndStatus", this.GameEndStatus)
                , new System.Xml.Linq.XElement("IsbnMode", this.IsbnMode));
            // SlotNo 0 or less is left out; ApplyNode then leaves the field at its default.
            if(this.SlotNo > 0)
            {
                res.Add(new System.Xml.Linq.XElement("SlotNo", this.SlotNo));
            }
            return res;
        }

        // 日付更新 MainScreenでやってた
        public string DayEnd()
        {
            // Returns the fixed result "World" and changes no state.
            return "World";
        }

        // イベント画面の終了時処理
        public string EventExit(string ret)
        {
            // Applies the result string of the event that just ended, runs the day, week and month
            // logic, and returns what the caller acts on next: "GameEnd", "talk" when
            // EventQueExecute loaded another event, or "World". Result codes use a two-character
            // prefix, with ret[2] as an operator and the number from index 3 on.
            try
            {
                // Price change on EventParser.Npc: with Price 30, "単価+5" gives 35 and "単価-5" gives
                // 25; any other third character sets the number outright, so "単価=40" gives 40.
                if (ret.StartsWith("単価"))
                {
                    // 報酬単価を変更
                    var npc = Builds.Event.Script.EventParser.Npc;
                    int p = int.Parse(ret.Substring(3));
                    switch(ret[2])
                    {
                    case '+':
                        p = npc.Price + p;
                        break;
                    case '-':
                        p = npc.Price - p;
                        break;
                    default:
                        break;
                    }
                    npc.Status = StatusType.Work;
                    npc.Price = p;
                    // PassDate restarts here, so passMonth in WeekEndNpcThinking counts from this
                    // contract.
                    npc.PassDate.CopyFromAnother(MyCalendar);
                }
                else if (ret.StartsWith("採用"))
                {
                    // 採用する
                    var npc = Builds.Event.Script.EventParser.Applicant;
                    // Hires EventParser.Applicant: "採用,30,10" gives salary 30 and bonus 10, with
                    // missing fields defaulting to 10 and 0. Dictionary.Add throws if the ID is
                    // already employed.
                    npc.HireDate.CopyFromAnother(MyCalendar);
                    string[] args = ret.Split(',');
                    float s = 10;
                    float b = 0;
                    if(args.Length > 1) {s = int.Parse(args[1]);}
                    if(args.Length > 2) {b = int.Parse(args[2]);}
                    npc.Roll = RollType.Member;
                    npc.Status = StatusType.Educate;
                    npc.Salary = s;
                    npc.Bonus = b;
                    FreeNpcs.Remove(npc.ID);
                    Npcs.Add(npc.ID, npc);
                    // The company gains 5 Leadership exp per hire, and Hierarchy is rebuilt
                    // because GetHierarchyByNpc and the officer logic read it.
                    Leadership.Exp += 5;
                    Hierarchy = HierarchyIndex.Parse(Npcs);
                }
                else if (ret.StartsWith("解雇"))
                {
                    // 解雇する
                    var retire = Builds.Event.Script.EventParser.Npc;
                    // Dismisses EventParser.Npc: pay stops and an optional reason follows the
                    // first comma, as in "解雇,reason".
                    retire.RetireDate.CopyFromAnother(MyCalendar);
                    retire.Salary = 0;
                    retire.Bonus = 0;
                    string[] args = ret.Split(',');
                    if(args.Length > 1)
                    {
                        retire.RetireReason = args[1];
                    }
                    // Direct reports of a dismissed officer get an empty ParrentID and become
                    // roots; each five roots add one to chiefs in the day-advance rule, which can
                    // shorten the week.
                    if(retire.Roll != RollType.Member)
                    {
                        // 所属メンバーを解放
                        foreach(var npc in Npcs.Where(e => e.Value.ParrentID == retire.ID).Select(e => e.Value))
                        {
                            npc.ParrentID = Guid.Empty;
                        }
                    }
                    retire.Roll = RollType.Retiree;
                    retire.Status = StatusType.Wait;
                    Npcs.Remove(retire.ID);
                    // Dismissed staff stay in FreeNpcs, so EventQueExecute can still name them
                    // when it drops their queued events.
                    FreeNpcs.Add(retire.ID, retire);
                    Hierarchy = HierarchyIndex.Parse(Npcs);
                }
                else if (ret.StartsWith("給与"))
                {
                    // 給与を設定
                    var npc = Builds.Event.Script.EventParser.Npc;
                    // With Salary 20, "給与+5" gives 25, "給与-5" gives 15 and "給与=30" gives 30; any
                    // other operator character adds.
                    float s = int.Parse(ret.Substring(3));
                    if(ret[2] == '-') s *= -1;
                    if(ret[2] == '=')
                        npc.Salary = s;
                    else
                        npc.Salary += s;
                }
                else if (ret.StartsWith("賞与"))
                {
                    // 賞与を設定
                    var npc = Builds.Event.Script.EventParser.Npc;
                    // Same operator rules as salary, applied to Bonus.
                    float b = int.Parse(ret.Substring(3));
                    if(ret[2] == '-') b *= -1;
                    if(ret[2] == '=')
                        npc.Bonus = b;
                    else
                        npc.Bonus += b;
                }
                else if (ret.Equals("JavaCorrect"))
                {
                    QuizJava++;
                }
                else if (ret.Equals("InfraCorrect"))
                {
                    QuizInfra++;
                }
                else if (ret.Equals("終了"))
                {
                    // Ends the contract: Price becomes 0 and the NPC goes back to Sales status.
                    var npc = Builds.Event.Script.EventParser.Npc;
                    npc.Price = 0;
                    npc.Status = StatusType.Sales;
                }
                // Collects the return value; once it holds "GameEnd", later checks leave it alone
                // and the queue is not run.
                var strGameEnd=string.Empty;


    #region "週末処理"
    // Number of days to advance; 0 keeps the same day, and skip results never advance.
    int toEnd = 0;
    // レジューム
    if(this.isQueueExecute)
    {
        this.isQueueExecute = false;
    }
    if (ret.StartsWith("skip"))
    {
        if (ret.StartsWith("skip:休出="))
        {
            // 週休設定
            int skipnum = int.Parse(ret.Substring(8,1));
            this.MyCalendar.RestWork = skipnum;
            // 休出分のチケットを消費する
            if(skipnum != 3)
            {
                while(skipnum > 0)
                {
                    if(this.MyCalendar.Tickets > 0)
                    {
                        this.MyCalendar.Tickets--;
                    }
                    else
                    {
                        this.MyCalendar.ChargedTickets--;
                    }
                    skipnum--;
                }
                // The spent tickets are saved at once.
                this.save();
            }
        }
    } else if ("toWEnd".Equals(ret)) {
        // 週末直前まで送り
        toEnd = 5;
    } else {

        // イベント回数を増やす
        this.NumEvent++;

        // chiefs grows by one per 30 staff and one per 5 rootless staff, lev by one per two
        // Leadership levels above 7. Example: 60 staff with 10 roots gives chiefs 2+2 = 4, and
        // Leadership 11 gives lev 2.
        int npcs = this.Npcs.Count / 30;
        var chiefs = npcs + this.Npcs.Where(e => e.Value.ParrentID == Guid.Empty).Count() / 5;
        int lev = (this.Leadership.Lv - 7) / 2;

        // With those numbers the threshold (2-4+2)/2 is 0, so the day advances at once by
        // (4-2+1)/2+1 = 2 days. With lev 4 and chiefs 1 the threshold is 2 events and the advance
        // is 1 day.
        if(this.NumEvent >= (lev - chiefs + 2)/2)
        {
            if(chiefs > lev)
            {
                toEnd = (chiefs - lev + 1)/2+1;
            }
            else
            {
                toEnd = 1;
            }
        }
    }
    // Before days pass, late pay is settled and every employee with non-Advice trouble loses 2
    // favor.
    if (toEnd > 0)
    {
        // 入社員が給与を受け取っていない場合は、受け取る
        if (this.IsPayLate == true)
        {
            this.SalaryLate();
        }
        // メンタルに不具合がある人の信頼度を下げる(アドバイス以外)
        foreach (var e1 in this.Npcs.Where(e => e.Value.Trouble != string.Empty && !e.Value.Trouble.StartsWith("Advice")).Select(e => e.Value))
        {
            e1.MoveFavor(-2);
        }

        // 週終了させる
        int rc = 0;
        // Stops at the first nonzero result of nextDay, so an advance of several days halts on
        // that day and the UpWeek, UpMonth and UpYear bits tested below come from it.
        while (rc == 0 && toEnd > 0)
        {
            rc = this.MyCalendar.nextDay();
            toEnd--;
        }
        // 週末実行する
        if ((rc & (int)GameDefines.Define.NextDayEvent.UpWeek) != 0)
        {
            // 週末スクリプトに影響するNpc行動を事前実行する
            this.WeekEndNpcThinking();

            // Month work runs only inside a week change and year work only inside a month change.
            // MonthEnd returns empty, so only the year checks can set the result here.
            if ((rc & (int)GameDefines.Define.NextDayEvent.UpMonth) != 0)
            {
                // 月末処理（給料日）を実行する
                strGameEnd = this.MonthEnd(rc);
                if ((rc & (int)GameDefines.Define.NextDayEvent.UpYear) != 0)
                {
                    // チェックポイントの通過処理をする
                    if (this.Npcs.Count >= 100 && this.Npcs.Where(e => e.Value.Roll == RollType.Director).Count() >= 2 && this.Money >= 0)
                    {
                        // Victory at a year change needs at least 100 staff, at least two
                        // directors and non-negative Money; VictoryCalc runs on every employee
                        // first.
                        foreach (var newbie in this.Npcs.Select(e => e.Value))
                        {
                            newbie.VictoryCalc();
                        }
                        this.GameEndStatus = 1;
                        strGameEnd = "GameEnd"; // 渡した時にGameEndを返すようにしておく
                    }
                    else if (this.MyCalendar.YearNum == 11)
                    {
                        this.GameEndStatus = 4;
                        strGameEnd = "GameEnd";
                    }
                }
            }
        }

        // 週末イベントの上限を計算する
        int npcs = this.Npcs.Count / 30;
        // The same chiefs and lev as above, recomputed after the week's changes, set the queue cap
        // for the coming period.
        var chiefs = npcs + this.Npcs.Where(e => e.Value.ParrentID == Guid.Empty).Count() / 5;
        int lev = (this.Leadership.Lv - 7) / 2;

        // Equal values give term 5. More chiefs: div = (chiefs-lev+1)/2+1 and term is 5/div
        // rounded up, so chiefs 4 and lev 2 give div 2 and term 3. Fewer chiefs: w =
        // (lev-chiefs+2)/2 and term = 4w+1, so lev 4 and chiefs 1 give 9.
        int term = 5;
        if(chiefs > lev)
        {
            int div = (chiefs - lev + 1)/2+1;
            term = 5 / div;
            if(5 % div != 0)
            {
                term++;
            }
        }
        else if(chiefs < lev)
        {
            int w = (lev - chiefs + 2)/2;
            term = w * 4 + 1;
        }
        // Trims the queue to term-1 items. Each index is dropped with reduceRate percent chance
        // and forced once the indices left equal the drops still owed. Example: 6 items and term 3
        // drop 4 at 66 percent; if the first two are kept, indices 2 to 5 all go.
        if(this.EventQueItems.Count > term-1)
        {
            List<int> counts = new List<int>();
            int reduce = (this.EventQueItems.Count - term + 1);
            int reduceRate = reduce * 100 / this.EventQueItems.Count;
            for(int i = 0; i < this.EventQueItems.Count; i++)
            {
                if(reduce == 0) break;
                if(this.EventQueItems.Count - i == reduce || reduceRate > UnityEngine.Random.Range(0, 100))
                {
                    counts.Add(i);
                    reduce--;
                }
            }
            // Removal runs from the highest index down so earlier removals do not shift indices
            // still pending.
            for(int i = counts.Count - 1; i >= 0 ; i--)
            {
                this.EventQueItems.RemoveAt(counts[i]);
            }
        }

        // チームが崩壊してたら終了

        if (this.Npcs.Count == 0 && strGameEnd == string.Empty)
        {
            // No staff left gives status 3, unless an earlier check in this call already ended the
            // game.
            this.GameEndStatus = 3;
            strGameEnd = "GameEnd"; //  渡した時にGameEndを返すようにしておく
        }

        // トラブルを抱えた社員が多い状態が続いたら終了
        if ( this.Npcs.Where(e => e.Value.Trouble != string.Empty && !e.Value.Trouble.StartsWith("Advice")).Count() >= 8)
        {
            // 前回から今までの連続時間をチェック
            if (this.ManyTroubledStart.IsSet())
            {
                // Eight or more staff with non-Advice trouble start the timer on first sight; once
                // PassMonth counts a month since then, the game ends with status 2. Dropping below
                // eight clears the timer.
                if (this.MyCalendar.PassMonth(this.ManyTroubledStart) > 0 && strGameEnd == string.Empty )
                {
                    this.GameEndStatus = 2;
                    strGameEnd = "GameEnd"; //  渡した時にGameEndを返すようにしておく
                }
            }
            else
            {
                this.ManyTroubledStart.CopyFromAnother(MyCalendar);
            }
        }
        else if(this.ManyTroubledStart.IsSet())
        {
            this.ManyTroubledStart.Clear();
        }

        // The event counter restarts for the next period and the advanced state is saved.
        this.NumEvent = 0;
        this.save();
    }
    // With no game end, the next valid queued event is started; an empty queue or only stale items
    // fall back to "World".
    if (strGameEnd == string.Empty )
    {
        if (this.EventQueItems.Count > 0)
        {
            strGameEnd = this.EventQueExecute();
        }
        if(strGameEnd == string.Empty )
        {
            strGameEnd = "World";
        }
    }

    // Troubles are re-checked only when control returns to "World", not after "talk" or "GameEnd".
    if (strGameEnd == "World")
    {
        this.CheckTroubleCondition();
    }

    return strGameEnd;
    #endregion
            }
            catch(Exception ex)
            {
                // Any failure is logged, written to a holeError log file under persistentDataPath
                // named with the current date and time to the second, and then thrown again to the
                // caller.
                Debug.Log(ex.StackTrace);
                // ファイルに出力しておく
                var dt = DateTime.Now;
                var name = dt.ToString("yyyyMMdd-HHmmss");
                var holeFile = new FileInfo(System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "holeError-" + name +".log"));

                var fs = holeFile.OpenWrite();
                var sw = new StreamWriter(fs);
                sw.WriteLine(ex.ToString());
                sw.Flush();
                sw.Close();
                fs.Close();
                throw ex;
            }
        }


        // トラブル解消条件をチェックする
        public void CheckTroubleCondition()
        {
            // Any WorkEnd trouble is cleared once the NPC no longer has Work status.
            foreach(var npc in this.Npcs.Where(e => e.Value.Trouble.StartsWith("WorkEnd")).Select(e => e.Value))
            {
                if(npc.Status != GameCore.Define.StatusType.Work)
                {
                    npc.Trouble = string.Empty;
                }
            }
            foreach(var npc in this.Npcs.Where(e => e.Value.Trouble.Equals("WorkEnd06")).Select(e => e.Value))
            {
                // WorkEnd06 clears once the price reaches (Technology.Lv+3)*5, which is 40 at
                // level 5.
                if(npc.Price >= (npc.Technology.Lv + 3) * 5 )
                {
                    npc.Trouble = string.Empty;
                }
            }
            foreach(var npc in this.Npcs.Where(e => e.Value.Trouble.Equals("金欠社員")).Select(e => e.Value))
            {
                // 金欠社員 clears once the NPC's own Money is no longer negative.
                if(npc.Money >= 0)
                {
                    npc.Trouble = string.Empty;
                }
            }
        }

        /// <summary>
        /// Runs at a month change: books revenue, updates the official scales and Credit, pays
        /// salaries, pays bonuses on SetIncome months, applies referrals and officer mentoring,
        /// creates applicants, then adjusts Charisma or Credit by the balance. Its only return is
        /// empty.
        /// </summary>
        private string MonthEnd(int rc)
        {
            // 未払い中判定
            bool isUnpaiding = this.Money < 0;

            #region "給与支払い"
            // 社員の単価を積算する
            // 世渡り上手は単価の1.1倍
            int MemberSalary = this.Npcs.Where(e => e.Value.Status == GameCore.Define.StatusType.Work && !e.Value.Characteristic.Contains("世渡り上手")).Select(e => e.Value.Price).Sum();
            // Revenue is the Price of each working employee; 世渡り上手 staff count Price*11/10 in
            // integer math, so 45 becomes 49.
            MemberSalary += this.Npcs.Where(e => e.Value.Status == GameCore.Define.StatusType.Work && e.Value.Characteristic.Contains("世渡り上手")).Select(e => e.Value.Price*11/10).Sum();
            // 売上加算
            this.Money += MemberSalary;

            // 売上規模を計算
            int budget = 0;
            // Sales scale counts how many times MemberSalary/200 divides by 3 before reaching 0:
            // 1800 gives 9, 3, 1, so 3. Each new step above the recorded scale adds one Credit; a
            // lower month changes neither value.
            for(int band = MemberSalary/200; band > 0; band /= 3)
            {
                budget++;
            }
            if(budget > this.OfficialSalesAmount)
            {
                this.Credit += (budget - this.OfficialSalesAmount);
                this.OfficialSalesAmount = budget;
            }
            // 社員規模を計算
            budget = 0;
            int memberCount = this.Npcs.Count;
            // Member scale uses staff/10 halved: 45 staff gives 4, 2, 1, so 3, again adding Credit
            // only on growth.
            for(int band = memberCount/10; band > 0; band /= 2)
            {
                budget++;
            }
            if(budget > this.OfficialMemberScale)
            {
                // 規模拡大が必要
                this.Credit += (budget - this.OfficialMemberScale);
                this.OfficialMemberScale = budget;
            }


            // 給料の合計を計算
            float SalaryTotal = this.Npcs.Select(e=>e.Value).Sum(e => e.Salary);

            // 支払い可能な下限
            var limit = -(50 + this.Credit * (float)150);
            // The balance may go down to -(50+150*Credit); with Credit 2 and Money 100, up to 450
            // can be paid. If the total fits, everyone is paid and gains 1 favor, or 2 plus the
            // excess when salary meets HopeSalary.
            if( SalaryTotal <= this.Money - limit)
            {
                // 支払い可能なら支払う
                this.Money -= SalaryTotal;
                foreach(var npc in this.Npcs.Select(e=>e.Value))
                {
                    npc.Money += npc.Salary;
                    float favor = 1;
                    if (npc.Salary >= npc.HopeSalary())
                    {
                        favor += 1 + (npc.Salary - npc.HopeSalary());
                    }
                    npc.MoveFavor(favor);
                }
            }
            else
            {
                // 支払いできないので未払いを継続する
                this.IsPayLate = true;
                // Otherwise staff are paid one by one in dictionary order while the balance stays
                // at or above limit; the rest are marked UnPayed, lose 255 favor exp and wait for
                // SalaryLate.
                foreach(var npc in this.Npcs.Select(e=>e.Value))
                {
                    if (this.Money - npc.Salary >= limit)
                    {
                        npc.Money += npc.Salary;
                        float favor = 1;
                        if (npc.Salary >= npc.HopeSalary())
                        {
                            favor += 1 + (npc.Salary - npc.HopeSalary());
                        }
                        npc.MoveFavor(favor);
                        this.Money -= npc.Salary;
                    }
                    else
                    {
                        npc.UnPayed = true;
                        npc.Favor.Exp -= 255;
                    }
                }
            }
            #endregion

            #region "ボーナス判定"
            // Bonuses are paid only on SetIncome months and only when no salary was left unpaid
            // this month.
            if ((rc & (int)GameDefines.Define.NextDayEvent.SetIncome) != 0 && !this.IsPayLate)
            {
                // 賞与の合計を計算
                float bonusTotal = this.Npcs.Select(e=>e.Value).Sum(e => e.Bonus);

                // 支払い可能な割合
                float rate = (this.Money - limit)/bonusTotal;
                // rate is the share of the total bonus the balance can cover down to limit, capped
                // at 1 so nobody gets more than their Bonus.
                if(rate > 1)
                {
                    /// 上限を超えてるので1以下に設定する
                    rate = 1;
                }
                float Accumulated = 0;
                foreach(var npc in this.Npcs.Where(e=> e.Value.Bonus > 0).Select(e=>e.Value))
                {
                    // Example: Bonus 30, rate 1, HopeBonus 25 gives paid 30, w = 5+10 = 15,
                    // Technology +15 and favor 2+3+30 = 35. Amounts are truncated, and Money is
                    // charged once with their sum afterwards.
                    int paid = (int)(npc.Bonus * rate);
                    if(paid > 0)
                    {
                        Accumulated += paid;
                        npc.Money += paid;
                        int sp = 2;
                        if(rate == 1)
                        {
                            // 満額支払いの場合は満足度アップ
                            sp += 3;
                        }
                        float hb = npc.HopeBonus();
                        if(hb <= paid)
                        {
                            // 希望額以上なら成長させる
                            int w = (int)(paid - hb) + 10;
                            npc.MoveTechnology(w);
                            sp += w * 2;
                        }
                        npc.MoveFavor(sp);
                    }
                }
                this.Money -= Accumulated;

                // ボーナス未獲得者の不平度を高くしておく
                foreach(var npc in this.Npcs.Where(e=> e.Value.Status == GameCore.Define.StatusType.Work && e.Value.Bonus == 0).Select(e=>e.Value))
                {
                    // Working staff with no bonus and no trouble get 給与不満03.
                    if(npc.Trouble == string.Empty)
                    {
                        npc.Trouble = "給与不満03";
                    }
                }
            }
            #endregion

            #region "昇進判定"
            foreach(var npc in this.Npcs.Select(e=>e.Value))
            {
                // Referral needs Sales and Favor at level 8 or more. Example: Sales 9 and
                // Leadership 10 give 20+20+5 = 45; slots are Sales/4+1 = 3, so one earlier
                // referral gives 45*2/3 = 30. Without MemberExtend any positive chance becomes 1
                // percent.
                if(npc.Sales.Lv >= 8 && npc.Favor.Lv >= 8)
                {
                    // 社員紹介制度
                    // 営業は8以上、信頼度8以上が対象
                    int gain = 20 + (npc.Sales.Lv - 7) * 10;
                    gain += (npc.Leadership.Lv - npc.Sales.Lv) * 5;
                    // 100%は確率を超えている
                    if(gain > 100) gain = 100;
                    // 紹介済みの人数で補正する
                    gain = gain * (npc.Sales.Lv / 4 + 1 - npc.RelationalID.Length) / (npc.Sales.Lv / 4 + 1);
                    // 紹介制度の延長が無ければ確率を下げる
                    if(gain > 0 && this.MyRecruit.MemberExtend == false)
                    {
                        gain = 1;
                    }
                    // A success creates a candidate from this NPC, queues Applicant01 with both
                    // IDs and records the candidate in RelationalID, which lowers later chances.
                    if(gain > 0 && gain > UnityEngine.Random.Range(0, 100))
                    {
                        // 入社希望者の出現
                        var recruit = NpcData.generateNpc(npc);
                        recruit.HireReason = "社員紹介制度";
                        FreeNpcs.Add(recruit.ID, recruit);
                        // キューに転職イベントをキューイングする
                        var ei = new EventQueItem();
                        ei.EventName = "Applicant01";
                        ei.NpcGuid = npc.ID;
                        ei.ApplicantGuid = recruit.ID;
                        EventQueItems.Add(ei);
                        npc.AddRelationalID(recruit.ID);
                    }
                }

                // Directors, managers and leaders mentor their direct reports with fx = Favor.Lv +
                // (byte)Roll - 9 + 3*SuperiorEffect, raised by half for members in the officer's
                // RelationalID.
                if(npc.Roll == RollType.Director || npc.Roll == RollType.Manager || npc.Roll == RollType.Leader)
                {
                    // 所属社員の信頼度、スキルを上昇させる
                    int fx = npc.Favor.Lv + (byte)npc.Roll - 9 + npc.SuperiorEffect() * 3;

                    foreach(var member in this.Npcs.Where(e => e.Value.ParrentID == npc.ID).Select(e => e.Value))
                    {
                        int ex = fx;
                        if(npc.RelationalID.Contains(member.ID))
                        {
                            /// 親族であれば、メンバー向け補正が入る
                            ex =(int)(ex * 1.5f);
                        }
                        member.MoveFavor(ex);
                        // Each skill gain is ex/2 times (officer level-6)/2, plus the level gap
                        // when the officer is higher. Example: ex 6, officer Technology 10, member
                        // 7 gives 3*2+3 = 9. Officer levels 5 to 7 make the first term 0 and lower
                        // levels make it negative.
                        int skill = ex / 2 * ((npc.Technology.Lv - 6) / 2);
                        if(npc.Technology.Lv > member.Technology.Lv)
                        {
                            skill += (npc.Technology.Lv - member.Technology.Lv);
                        }
                        member.MoveTechnology(skill);
                        skill = ex / 2 * ((npc.Sales.Lv - 6) / 2);
                        if(npc.Sales.Lv > member.Sales.Lv)
                        {
                            skill += (npc.Sales.Lv - member.Sales.Lv);
                        }
                        member.MoveSales(skill);
                        skill = ex / 2 * ((npc.Leadership.Lv - 6) / 2);
                        if(npc.Leadership.Lv > member.Leadership.Lv)
                        {
                            skill += (npc.Leadership.Lv - member.Leadership.Lv);
                        }
                        member.MoveLeadership(skill);
                    }
                }
            }
            #endregion
            #region "入社希望者募集イベント"
            // The homepage chance starts from ApplicantRate at the company's Charisma level, plus
            // 5 with OtherSite and 10 with EngineerCharenge, and creates one Applicant02
            // candidate.
            if(this.MyRecruit.MyHomepage)
            {
                // 自社ホームページ
                // いつでも自社では募集しているので、以下の設定を条件に出現するようにしておく
                int rate = this.MyRecruit.ApplicantRate(this.Charisma.Lv);
                if(this.MyRecruit.OtherSite)
                {
                    rate += 5;
                }
                if(this.MyRecruit.EngineerCharenge)
                {
                    rate += 10;
                }
                if(UnityEngine.Random.Range(0, 100) < rate)
                {
                    // 入社希望者の出現
                    var recruit = NpcData.generateNpc(null);
                    recruit.HireReason = "自社ホームページ";
                    FreeNpcs.Add(recruit.ID, recruit);
                    var ei = new EventQueItem();
                    ei.EventName = "Applicant02";
                    ei.NpcGuid = Guid.Empty;
                    ei.ApplicantGuid = recruit.ID;
                    EventQueItems.Add(ei);
                }
            }

            // エンジニアチャレンジ募集イベント
            if(MyRecruit.EngineerCharenge)
            {
                // 資金が足りなければ、エンジニアチャレンジは終了する
                if(200 <= Money + 50 + Credit * 150)
                {
                    // 応募者の上限は・・・ 16人
                    if(this.FreeNpcs.Where(e => e.Value.Roll == RollType.Applicant).Count() < 16)
                    {
                        // Each month of EngineerCharenge costs 200 and is allowed only if the
                        // balance stays at or above -(50+150*Credit) afterwards and fewer than 16
                        // applicants wait.
                        this.Money -= 200;
                        // 実績持ち
                        int rcCnt = 0;
                        // An experienced candidate gets large skill exp boosts, five times the
                        // starting Money and an Applicant03 event.
                        if(UnityEngine.Random.Range(0, 100) < MyRecruit.ExperienceRate(this.Charisma.Lv))
                        {
                            var recruit = NpcData.generateNpc(null);
                            // スキルが高い設定
                            recruit.Charisma.Exp += 768;
                            recruit.Technology.Exp += 1024;
                            recruit.Sales.Exp += 1024;
                            recruit.Leadership.Exp += 768;
                            recruit.Money *= 5;
                            recruit.HireReason = "エンジニアチャレンジ";
                            FreeNpcs.Add(recruit.ID, recruit);
                            var ei = new EventQueItem();
                            ei.EventName = "Applicant03";
                            ei.NpcGuid = Guid.Empty;
                            ei.ApplicantGuid = recruit.ID;
                            EventQueItems.Add(ei);
                            rcCnt += 100;
                        }
                        // Ordinary candidates number 1 to MaxApplicant, since the int form of
                        // Random.Range leaves out its upper bound. rcCnt only feeds the log line,
                        // with an experienced candidate counted as 100.
                        for(int c = UnityEngine.Random.Range(0, MyRecruit.MaxApplicant(this.Charisma.Lv))+1, i = 0; i < c ; i++)
                        {
                            // 通常候補
                            var recruit = NpcData.generateNpc(null);
                            //スキルが高い設定
                            recruit.Technology.Exp += 512;
                            recruit.Sales.Exp += 512;
                            recruit.Money *= 5;
                            recruit.HireReason = "エンジニアチャレンジ";
                            FreeNpcs.Add(recruit.ID, recruit);
                            var ei = new EventQueItem();
                            ei.EventName = "Applicant04";
                            ei.NpcGuid = Guid.Empty;
                            ei.ApplicantGuid = recruit.ID;
                            EventQueItems.Add(ei);
                            rcCnt++;
                        }
                        Debug.Log("エンジニアチャレンジ="+rcCnt.ToString() + " カリスマ=" + this.Charisma.Lv.ToString());
                    }
                    else
                    {
                        // The 16-applicant cap and a lack of funds both turn EngineerCharenge off
                        // rather than waiting.
                        this.MyRecruit.EngineerCharenge = false;
                    }
                }
                else
                {
                    this.MyRecruit.EngineerCharenge = false;
                }
            }
            #endregion

            /// 赤字ならカリスマを上げ、赤字から回復したら信用を上げる
            if(this.Money < 0) {
                // A negative balance raises company Charisma exp: Money -200 gives
                // (200+100)/150*2+1 = 5.
                this.Charisma.Exp += ((-(int)this.Money + 100)/150) * 2 + 1;
            } else if (isUnpaiding) {
                    // 未払い停止の回復処理
                this.Money -= 5+this.Credit * 15;
                // Recovering from a month-start deficit costs 5+15*Credit and raises Credit by
                // one, up to 11.
                if(this.Credit < 11)
                {
                    this.Credit++;
                }
            }
            return string.Empty;
        }

        // イベントキューを実行する(条件付き)
        public string EventQueExecute()
        {
            // Returns "talk" after loading the next valid item into EventParser, or empty when the
            // queue runs out first.
            EventQueItem exeItem = null;
            string log = null;
            bool alive = false;
            // Pops items from the front until one still applies. Events whose NPC or applicant has
            // left, orders for working staff, work endings for non-working staff and officer events
            // for plain members are dropped and logged.
            while(!alive && this.EventQueItems.Count() > 0)
            {
                // Items leave the queue even when they are dropped, so a stale item is not seen
                // again.
                exeItem = this.EventQueItems[0];
                this.EventQueItems.RemoveAt(0);
                log="EventQue." + exeItem.EventName;
                if(exeItem.NpcGuid != Guid.Empty && !(this.Npcs.Any(e => e.Key == exeItem.NpcGuid)))
                {
                    // The NPC is no longer employed, so its name for the log comes from FreeNpcs,
                    // where EventExit keeps dismissed staff.
                    log += ":Npc=" + this.FreeNpcs[exeItem.NpcGuid].Name + ":解雇キャンセル";
                }
                else if(exeItem.ApplicantGuid != Guid.Empty && !this.FreeNpcs.ContainsKey(exeItem.ApplicantGuid))
                {
                    log += ":App=" + exeItem.ApplicantGuid + ":辞退キャンセル";
                }
                else if(exeItem.EventName.StartsWith("Order") && exeItem.NpcGuid != Guid.Empty && this.Npcs[exeItem.NpcGuid].Status == StatusType.Work)
                {
                    log += ":Npc=" + this.Npcs[exeItem.NpcGuid].Name + ":業務中引合キャンセル";
                }
                else if(exeItem.EventName.StartsWith("WorkEnd") && exeItem.NpcGuid != Guid.Empty && this.Npcs[exeItem.NpcGuid].Status != StatusType.Work)
                {
                    log += ":Npc=" + this.Npcs[exeItem.NpcGuid].Name + ":非業務終了キャンセル";
                }
                else if(exeItem.EventName.StartsWith("Officer") && exeItem.NpcGuid != Guid.Empty && this.Npcs[exeItem.NpcGuid].Roll == RollType.Member)
                {
                    log += ":Npc=" + this.Npcs[exeItem.NpcGuid].Name + ":役職解除キャンセル";
                }
                else
                {
                    alive = true;
                }
                if(!alive)
                {
                    Debug.Log(log);
                }
            }
            if(!alive) return string.Empty;

            // リソースをロードしてイベントで使うリソースをセットしておく
            var resScr = Resources.Load(exeItem.EventName) as TextAsset;
            // The script is the Resources TextAsset whose name matches EventName exactly, such as
            // OrderLv07-03.
            EventParser.EventDefined = resScr;
            // Npc, ThirdPartyName and Applicant are each overwritten in both branches, with null
            // or empty when unused, so nothing carries over from the previous event.
            if (exeItem.NpcGuid != Guid.Empty)
            {
                EventParser.Npc = this.Npcs[exeItem.NpcGuid];
                log += ":Npc=" + EventParser.Npc.Name;
            }
            else
            {
                EventParser.Npc = null;
                log += ":Npc=null";
            }
            if(exeItem.ThirdParty != string.Empty)
            {
                EventParser.ThirdPartyName = exeItem.ThirdParty;
                log += ":Tp=" + exeItem.ThirdParty;
            }
            else
            {
                EventParser.ThirdPartyName = string.Empty;
                log += ":Tp=none";
            }
            if (exeItem.ApplicantGuid != Guid.Empty)
            {
                EventParser.Applicant = this.FreeNpcs[exeItem.ApplicantGuid];
                log += ":App=" + EventParser.Applicant.Name;
            }
            else
            {
                EventParser.Applicant = null;
                log += ":App=none";
            }
            Debug.Log(log);
            // EventExit clears this flag when the event reports back.
            isQueueExecute = true;
            return "talk";
        }

        // 週末限定のNpc想定シーケンス処理
        private void WeekEndNpcThinking()
        {
            // 全入社員のイベント起動
            foreach(var npc in this.Npcs.Select(e=>e.Value))
            {
                // 入社員の生活費を計算する
                float total = (int)((npc.Bonus / 6 + npc.Salary) / 4 +UnityEngine.Random.Range(-2, 3));

                // Weekly per-NPC step run before any month work: living costs, shortage and
                // resignation troubles, training, new orders and contract ends, then officer
                // advice and applicant upkeep. Living cost is (Bonus/6+Salary)/4 plus -2 to 2,
                // truncated: Salary 24, Bonus 30 and +1 give 8. 大量消費個人 adds half again a quarter
                // of the time.
                if(npc.Characteristic.Contains("大量消費個人") && UnityEngine.Random.Range(0, 4) == 1)
                {
                    total = (int)(total * 1.5f);
                }

                // 入社員の生活費を差し引く
                npc.Money -= total;
                {
                    // 借入の下限
                    float limit = -(50 + npc.Credit * 150);
                    // Money cannot fall below the NPC's own floor of -(50+150*Credit).
                    if(npc.Money < limit)
                    {
                        npc.Money = limit;
                    }
                    /// 第2週以降は信頼度に応じた下限を下回ると金欠扱い
                    if(this.MyCalendar.WeekOfMonth > 1)
                    {
                        // From week 2 the shortage line follows favor: floor -50 and Favor 8 give
                        // -(int)(50*4/11) = -18, and Favor below 4 makes the line positive. Week 4
                        // also adds this week's cost.
                        limit = -(int)(-limit * (npc.Favor.Lv - 4) / 11f);
                        // 第4週は生活費分を見込む
                        if(MyCalendar.WeekOfMonth == 4)
                        {
                            limit += total;
                        }
                        if(npc.Money <= limit)
                        {
                            npc.Trouble = "金欠社員";
                        }
                    }
                    
                }

                // 信頼度が4以下なら退職を思う
                if(npc.Favor.Lv < 4 || (npc.Favor.Lv == 4 && UnityEngine.Random.Range(0, 2) < 1))
                {
                    // Low favor replaces any current trouble with a resignation request; Favor 4
                    // does so half the time.
                    npc.Trouble="退社願い01";
                }
                // 種別によっては退社願いが出る
                else if(npc.Characteristic.Contains("メンタル弱め") && UnityEngine.Random.Range(0, 2000) == 0
                        || !npc.Characteristic.Contains("メンタル弱め") && UnityEngine.Random.Range(0, 10000) == 0)
                {
                    // Otherwise a rare random request: 1 in 2000 for メンタル弱め, 1 in 10000 for
                    // others.
                    npc.Trouble="退社願い02";
                }
                // Working staff paid under 20 with no trouble get 給与不満01 half the time.
                if(npc.Trouble == string.Empty && npc.Status == GameCore.Define.StatusType.Work && npc.Salary < 20 && UnityEngine.Random.Range(0, 2) < 1)
                {
                    // 給与が低い場合には不満を持つ
                    npc.Trouble="給与不満01";
                }
                if(npc.Trouble == string.Empty)
                {
                    int diff = (int)(npc.HopeSalary() - npc.Salary);
                    // The chance in percent equals the shortfall from HopeSalary, so 15 below
                    // gives 15 percent.
                    if(diff > 0 && UnityEngine.Random.Range(0, 100) < diff)
                    {
                        // 希望給与を下回っていると不満を持つ
                        npc.Trouble="給与不満02";
                    }
                }

                // 所属での自己研鑚処理
                int exp;
                // Training by status: Educate gives 100 Technology exp, 10 at level 7 and above,
                // and at level 2 or less trades exp for Charisma, so level 1 gives 50 Technology
                // and 24 Charisma.
                switch(npc.Status) {
                    case GameCore.Define.StatusType.Educate:
                    // 勉強してますアピール
                        exp = 100;
                        if(npc.Technology.Lv >= 7)
                        {
                            exp = 10;
                        }
                        else if(npc.Technology.Lv <= 2) {
                            exp -= (3 - npc.Technology.Lv) * 25;
                            npc.MoveCharisma((3 - npc.Technology.Lv) * 12);
                        }
                        npc.MoveTechnology(exp);
                        break;

                    case GameCore.Define.StatusType.Sales:
                        // 引合を取っては見るが、おおよそ失敗する
                        exp = 200;
                        // Sales works the same with 200 Sales exp; level 1 gives 100 Sales and 50
                        // Leadership.
                        if(npc.Sales.Lv >= 7)
                        {
                            exp = 10;
                        }
                        else if(npc.Sales.Lv <= 2) {
                            exp -= (3 - npc.Sales.Lv) * 50;
                            npc.MoveLeadership((3 - npc.Sales.Lv) * 25);
                        }
                        npc.MoveSales(exp);
                        
                        break;
                    case GameCore.Define.StatusType.Work:
                        // マスタはスキルが上がり難い
                        int techDefault = 4;
                        int salesDefault = 5;
                        // Working staff gain 4 Technology and 5 Sales exp, less (level-6)/2 above
                        // level 7, so Technology 10 gains 2.
                        if(npc.Technology.Lv > 7)
                        {
                            techDefault -= (npc.Technology.Lv - 6)/2;
                        }
                        if(npc.Sales.Lv > 7)
                        {
                            salesDefault -= (npc.Sales.Lv - 6)/2;
                        }
                        npc.MoveTechnology(techDefault);
                        npc.MoveSales(salesDefault);
                        break;
                }

                // その上で案件発生判定必要であれば案件が発生したと判断する
                /// 所属の営業案件
                if(npc.Status == StatusType.Sales)
                {
                    // For Sales status there is no order below Technology 4; otherwise 50 plus 10
                    // per point Sales exceeds Technology and 5 per point the company's Sales
                    // exceeds it. Example: Sales 6, Technology 5, company Sales 7 gives 50+10+10 =
                    // 70.
                    int rate = 50;
                    if(npc.Technology.Lv < 4)
                    {
                        rate = 0;
                    }
                    else
                    {
                        rate += (npc.Sales.Lv - npc.Technology.Lv) * 10;
                        rate += (Instance.Sales.Lv - npc.Technology.Lv) * 5;
                    }
                    if(rate > 0 && UnityEngine.Random.Range(0, 100) < rate)
                    {
                        int kind = 1;
                        // 難易度毎のphase決め
                        rate = UnityEngine.Random.Range(0, 100);
                        // One roll sets the kind: under 2 gives 5 (Technology above 5), under 10
                        // gives 3 (above 4), under 18 gives 2 (below 15), under 20 gives 4 (below
                        // 14), else 1; a roll failing its level test falls through to the next
                        // rule.
                        if(rate < 2 && npc.Technology.Lv > 5) {
                            kind = 5;
                        } else if(rate < 10 && npc.Technology.Lv > 4) {
                            kind = 3;
                        } else if(rate < 18 && npc.Technology.Lv < 15) {
                            kind = 2;
                        } else if(rate < 20 && npc.Technology.Lv < 14) {
                            kind = 4;
                        }

                        var ei = new EventQueItem();
                        // The name is OrderLv, two-digit Technology, a dash and the two-digit
                        // kind, such as OrderLv07-03.
                        ei.EventName = string.Format("OrderLv{0:00}-{1:00}", npc.Technology.Lv, kind);
                        ei.NpcGuid = npc.ID;
                        ei.ThirdParty = "営業先顧客";
                        EventQueItems.Add(ei);
                    }
                }
                else if(npc.Status == StatusType.Educate && npc.Technology.Lv >= 4 && UnityEngine.Random.Range(0, 100) < npc.Technology.Lv)
                {
                    // アピール目的で営業の案件を持ってくる
                    var ei = new EventQueItem();
                    // Educate staff at Technology 4 or more bring an order with chance equal to
                    // their level in percent, always kind 06.
                    ei.EventName = string.Format("OrderLv{0:00}-06", npc.Technology.Lv);
                    ei.NpcGuid = npc.ID;
                    ei.ThirdParty = "営業先顧客";
                    EventQueItems.Add(ei);
                }
                // 業務終了処理
                else if (npc.Status == StatusType.Work) {
                    bool workEndDecided = false;
                    // 月単位の確率事象を１週間分に変化させる
                    var passMonth = this.MyCalendar.PassMonth(npc.PassDate);
                    // Weekly contract-end chance in percent. Below price 50 it is
                    // -940+8*(passMonth+Price/5*12), so Price 45 after 10 months gives -940+8*118
                    // = 4. From 50 it is 30+8*(passMonth-(Price-45)/5*12), so Price 50 after 12
                    // months gives 30.
                    int ending = -940 + (passMonth + npc.Price / 5 * 12) * 8;
                    // 高単価なら50万以上で計算式を変える
                    if(npc.Price >= 50)
                    {
                        ending = 30 + (passMonth - (npc.Price - 45) / 5 * 12) * 8;
                    }
                    if(ending > 0 && ending > UnityEngine.Random.Range(0, 100))
                    {
                        // The end fires in the week of month matching PassDate, or 20 percent of
                        // the time otherwise; WorkEnd04 replaces WorkEnd01 30 percent of the time
                        // when Technology exceeds Price/5-3.
                        if(this.MyCalendar.WeekOfMonth == npc.PassDate.WeekOfMonth || UnityEngine.Random.Range(0, 100) < 20)
                        {
                            // 契約満了のイベントを入れる
                            workEndDecided = true;
                            var ei = new EventQueItem();
                            ei.EventName = "WorkEnd01";
                            ei.NpcGuid = npc.ID;
                            ei.ThirdParty = "営業先顧客";
                            if(npc.Technology.Lv > npc.Price / 5 - 3  && UnityEngine.Random.Range(0, 100) < 30)
                            {
                                // スキルが単価に見合う場合は30%で別パターンにする
                                ei.EventName = "WorkEnd04";
                            }

                            EventQueItems.Add(ei);
                        }
                    }
                    /// 単価がスキルより高い場合の契約終了判定
                    if(!workEndDecided && passMonth > 0)
                    {
                        // 単価とスキルの差
                        int w = npc.Price - ((npc.Technology.Lv + 3) * 5);
                        // w is the price above (Technology+3)*5. The chance per thousand is
                        // ((w/5)*4 + 1 or 2 by remainder + 1 for メンタル弱め)*10, less Sales above 7,
                        // times passMonth up to 3 and then 7-passMonth, at least 1. Example: w 10
                        // after 2 months gives 90*2 = 180.
                        if(w < 0) w = 0;
                        // メンタル弱めは確率を上げる
                        bool sp = npc.Characteristic.Contains("メンタル弱め");
                        ending = ((w / 5 * 4) + (w % 5 <= 0 ? 1 : 2) + (sp ? 1 : 0)) * 10;
                        if(npc.Sales.Lv > 7)
                        {
                            ending -= npc.Sales.Lv - 7;
                        }
                        // 経過月に応じて確率増大
                        int bonus = (passMonth < 4 ? passMonth : 7 - passMonth);
                        if(w == 0 || bonus < 1) bonus = 1;
                        ending *= bonus;

                        // A hit queues WorkEnd03 with 50 percent for メンタル弱め or 5 percent
                        // otherwise, else WorkEnd02 when Sales does not exceed Technology, else
                        // sets trouble WorkEnd05 if the NPC has none.
                        if(ending > 0 && UnityEngine.Random.Range(0, 1000) < ending)
                        {
                            // 契約切れイベントを入れる
                            workEndDecided = true;

                            // メンタル弱めは50%
                            if((sp && UnityEngine.Random.Range(0, 100) < 50)
                                || (!sp && UnityEngine.Random.Range(0, 100) < 5))
                            {
                                var ei = new EventQueItem();
                                ei.EventName = "WorkEnd03";
                                ei.NpcGuid = npc.ID;
                                ei.ThirdParty = "営業先顧客";

                                EventQueItems.Add(ei);
                            }
                            else if(npc.Sales.Lv <= npc.Technology.Lv)
                            {
                                // 営業力がスキル以下の場合
                                var ei = new EventQueItem();
                                ei.EventName = "WorkEnd02";
                                ei.NpcGuid = npc.ID;
                                ei.ThirdParty = "営業先顧客";
                                EventQueItems.Add(ei);
                            }
                            else if(npc.Trouble == string.Empty)
                            {
                                npc.Trouble = "WorkEnd05";
                            }

                        }
                    }
                    /// 単価がスキルより低いまま4か月を超えると不満を持つ
                    if(!workEndDecided && passMonth > 4 && npc.Trouble == string.Empty)
                    {
                        // After 4 months underpriced, w is the shortfall to (Technology+3)*5; per
                        // thousand ((w/5)*2 + 1 or 2)*10, less Sales above 7, times passMonth/5,
                        // so months 5 to 9 count once. Example: w 10 after 6 months gives 50. A
                        // hit sets trouble WorkEnd06 instead of queuing an event.
                        int w = (npc.Technology.Lv + 3) * 5 - npc.Price;
                        if(w < 0) w = 0;
                        ending = ((w / 5 * 2) + (w % 5 <= 0 ? 1 : 2)) * 10;
                        if(npc.Sales.Lv > 7)
                        {
                            ending -= npc.Sales.Lv - 7;
                        }
                        // 経過月に応じて確率増大
                        ending *= (passMonth/5);

                        if(ending > 0 && UnityEngine.Random.Range(0, 1000) < ending)
                        {
                            workEndDecided = true;
                            npc.Trouble = "WorkEnd06";
                        }
                    }
                }
            }

            // 役職者の相談処理
            foreach(var officer in this.Npcs.Where(e => e.Value.Roll != RollType.Member).Select(e => e.Value))
            {
                // 所属なしなら何もしない
                HierarchyIndex hr = GetHierarchyByNpc(officer);
                // Officers without direct reports are skipped; this relies on Hierarchy holding a
                // node for every officer.
                if(hr.NumberDirect() == 0)
                {
                    continue;
                }
                // advice is a budget: SuperiorEffect, plus 1 for 意識高い系; zero means no consultation
                // and no help.
                int advice = officer.SuperiorEffect();
                if(officer.Characteristic.Contains("意識高い系"))
                {
                    ++advice;
                }

                if(advice == 0) // 受ける方に問題ありの場合は
                {
                    continue;
                }
                // 相談したいイベントを発行する
                if(advice * 100 / 12 / 4 > UnityEngine.Random.Range(0, 100))
                {
                    // 1-3 相談内容
                    int partNo = 2;
                    // The chance in percent is advice*100/12/4, so advice 3 gives 6. The topic is
                    // weighted by each skill's gap to 16: Leadership 10, Technology 14, Sales 12
                    // give weights 6, 2, 4, so rolls 0-5 pick 1, 6-7 pick 2 and 8-11 pick 3.
                    int rand = UnityEngine.Random.Range(0, 16 - officer.Leadership.Lv + (16 - officer.Technology.Lv) + (16 - officer.Sales.Lv));
                    if(rand < (16 - officer.Leadership.Lv )){
                        partNo = 1;
                    }
                    else if(rand < (16 - officer.Leadership.Lv + (16 - officer.Technology.Lv))){
                        partNo = 2;
                    }
                    else {
                        partNo = 3;
                    }

                    // 1-2
                    int seeNo = 1;
                    if(officer.Roll != RollType.Leader && UnityEngine.Random.Range(0, 2) == 0) /// リーダーは売上相談か否かを判定しない
                    {
                        seeNo = 2;
                    }

                    var ei = new EventQueItem();
                    ei.EventName = string.Format("Officer{0:00}-{1:00}", partNo, seeNo);
                    ei.NpcGuid = officer.ID;
                    ei.ThirdParty = string.Empty;
                    EventQueItems.Add(ei);
                    // Queuing a consultation spends one advice point.
                    advice -= 1;
                }

                // Only officers with no trouble of their own help members, and only while budget
                // remains.
                if(officer.Trouble != string.Empty)
                {
                    continue;
                }

                if(advice <= 0)
                {
                    continue;
                }

                {
                    var fi = from e in this.Npcs where e.Value.ParrentID == officer.ID && e.Value.Trouble != string.Empty
                         select e.Value;
                    foreach(var member in fi.ToList())
                    {
                        // Once an officer helps, their Trouble becomes an Advice code, so for the
                        // rest of this loop they can settle only that same kind of problem. For
                        // 金欠社員 the officer needs more than 10 Money, hands over 10 and spends 1
                        // point.
                        if(member.Trouble.Equals("金欠社員"))
                        {
                            // 財務的なフォロー
                            if(officer.Trouble.Equals(string.Empty) || officer.Trouble.Equals("Advice01"))
                            {
                                if(officer.Money > 10)
                                {
                                    officer.Trouble = "Advice01";
                                    member.Trouble = string.Empty;
                                    advice -= 1;
                                    officer.Money -= 10;
                                    member.Money += 10;
                                    member.MoveFavor(4);
                                    officer.MoveCharisma(3);
                                }
                            }
                        }
                        if(member.Trouble.Equals("WorkEnd06"))
                        {
                            // 単価がスキル相応なら解決のアドバイス
                            if(officer.Trouble.Equals(string.Empty) || officer.Trouble.Equals("Advice02"))
                            {
                                // WorkEnd06 is settled when the member's price is at most 5 below
                                // (Technology+3)*5, costing 2 points.
                                int w = (member.Technology.Lv + 3) * 5 - member.Price;
                                if(w <= 5)
                                {
                                    officer.Trouble = "Advice02";
                                    member.Trouble = string.Empty;
                                    advice -= 2;
                                    member.MoveFavor(4);
                                    officer.MoveCharisma(8);
                                }
                            }
                        }
                        if(member.Trouble.Equals("WorkEnd05"))
                        {
                            if(officer.Trouble.Equals(string.Empty) || officer.Trouble.Equals("Advice03"))
                            {
                                // 単価がスキル相応なら解決のアドバイス
                                int w = (member.Technology.Lv + 3) * 5 - member.Price;
                                // WorkEnd05 is settled when the price is at most 5 above that
                                // level; the officer pays 2, the member gains Technology, and it
                                // costs 2 points.
                                if(w >= -5)
                                {
                                    officer.Trouble = "Advice03";
                                    member.Trouble = string.Empty;
                                    advice -= 2;
                                    officer.Money -= 2;
                                    member.MoveTechnology(5);
                                    member.MoveFavor(4);
                                    officer.MoveCharisma(8);
                                }
                            }
                        }
                        if(advice <= 0)
                        {
                            break;
                        }
                    }
                }
            }

            /// 募集イベント
            {
                // IDs are gathered first so applicants can leave FreeNpcs without it changing
                // while it is enumerated. Each applicant loses 32 favor exp a week and withdraws
                // below Favor level 5.
                List<Guid> guids = new List<Guid>();
                // 応募者の信頼度を下げ、低くなったら辞退させる
                {
                    var fi = from e in this.FreeNpcs where e.Value.Roll == RollType.Applicant
                             select e.Value;
                    foreach(var npc in fi.ToList())
                    {
                        npc.MoveFavor(-32);
                        guids.Add(npc.ID);
                    }
                    foreach(var guid in guids)
                    {
                        var npc = this.FreeNpcs[guid];
                        if(npc.Favor.Lv < 5)
                        {
                            FreeNpcs.Remove(npc.ID);
                        }
                    }
                }
                // 募集サイトイベント
                if(this.MyRecruit.OtherSite)
                {
                    // The job site costs 20 a week under the same floor and 16-applicant cap as
                    // EngineerCharenge, and turns off when either fails.
                    if(20 <= Money + 50 + Credit * 150)
                    {
                        // 応募者の上限は・・・ 16人
                        if(this.FreeNpcs.Where(e => e.Value.Roll == RollType.Applicant).Count() < 16)
                        {
                            this.Money -= 20;
                            int rcCnt = 0;
                            // 実績持ち
                            if(UnityEngine.Random.Range(0, 100) < MyRecruit.ExperienceRate(this.Charisma.Lv))
                            {
                                var recruit = NpcData.generateNpc(null);
                                //スキルが高い設定
                                recruit.Charisma.Exp += 768;
                                recruit.Technology.Exp += 768;
                                recruit.Sales.Exp += 768;
                                recruit.Leadership.Exp += 768;
                                recruit.Money *= 4;
                                recruit.HireReason = "求人サイト";
                                FreeNpcs.Add(recruit.ID, recruit);
                                var ei = new EventQueItem();
                                ei.EventName = "Applicant03";
                                ei.NpcGuid = Guid.Empty;
                                ei.ApplicantGuid = recruit.ID;
                                EventQueItems.Add(ei);
                                rcCnt += 10;
                            }
                            // Up to MaxApplicant-1 ordinary tries, each kept with 50 percent
                            // chance, so a week can yield none.
                            for(int c = UnityEngine.Random.Range(0, MyRecruit.MaxApplicant(this.Charisma.Lv)), i = 0; i < c; i++)
                            {
                                if(UnityEngine.Random.Range(0, 100) >= 50)
                                {
                                    continue;
                                }
                                // 通常候補
                                var recruit = NpcData.generateNpc(null);
                                recruit.HireReason = "求人サイト";
                                FreeNpcs.Add(recruit.ID, recruit);
                                var ei = new EventQueItem();
                                ei.EventName = "Applicant02";
                                ei.NpcGuid = Guid.Empty;
                                ei.ApplicantGuid = recruit.ID;
                                EventQueItems.Add(ei);
                                rcCnt++;
                            }
                            Debug.Log("求人サイト="+ rcCnt.ToString() + " カリスマ=" + this.Charisma.Lv.ToString());
                        }
                        else
                        {
                            this.MyRecruit.OtherSite = false;
                        }
                    }
                    else
                    {
                        this.MyRecruit.OtherSite = false;
                    }
                }
            }
        }

        // 給与支払処理をする
        private void SalaryLate()
        {
            // The flag is cleared first and set again if anyone stays unpaid, so IsPayLate ends
            // true only while debts remain. UnPayed staff are paid in dictionary order while the
            // balance stays at or above -(50+150*Credit).
            this.IsPayLate = false;

            // 未払いの社員に給与を支払う
            foreach(var npc in this.Npcs.Where(e => e.Value.UnPayed).Select(e => e.Value))
            {
                if(npc.Salary <= this.Money + 50 + this.Credit * 150)
                {
                    this.Money -= npc.Salary;
                    npc.Money += npc.Salary;
                    npc.UnPayed = false;
                }
                else
                {
                    // 給与を支払えないので、信頼度を下げておく
                    npc.Favor.Exp -= 255;
                    this.IsPayLate = true;
                }
            }
        }

        // 名前重複防止処理(同じ名前だったら接尾辞を付ける)
        public string uniqNameSuffix(string name)
        {
            // Returns a suffix for a new NPC called name: empty when no employed or free NPC's
            // name starts with it and it differs from the company Name. Otherwise the greatest
            // matching name across both collections decides the suffix.
            string ret = string.Empty;
            if(this.Npcs.Any(e => e.Value.Name.StartsWith(name)) || this.FreeNpcs.Any(e => e.Value.Name.StartsWith(name)))
            {
                NpcData t1 = null;
                if(this.Npcs.Any(e => e.Value.Name.StartsWith(name)))
                {
                    t1 = (from e in this.Npcs where e.Value.Name.StartsWith(name) select e.Value)
                                    .OrderBy(e => e.Name).Last();
                }
                NpcData t2 = null;
                if(this.FreeNpcs.Any(e => e.Value.Name.StartsWith(name)))
                {
                    t2 = (from e in this.FreeNpcs where e.Value.Name.StartsWith(name) select e.Value)
                                    .OrderBy(e => e.Name).Last();
                }
                NpcData npc = null;
                if(t2 == null)
                {
                    npc = t1;
                }
                else if(t1 == null)
                {
                    npc = t2;
                }
                else if(t1.Name.CompareTo(t2.Name) > 0)
                {
                    npc = t1;
                }
                else
                {
                    npc = t2;
                }

                // A three-character match returns its third character plus one, so a last
                // character B gives C; the increment changes only the array. A two-character match
                // gets A appended to that NPC's own name and the newcomer gets B. Other lengths
                // return empty.
                var words = npc.Name.ToArray();
                switch(words.Length){
                case 3: // sdd
                    words[2]++;
                    ret = words[2].ToString();
                    break;
                case 2: // sd
                    ret = "B";
                    npc.Name += "A";
                    break;
                default:
                    break;
                }
            }
            else if(this.Name == name)
            {
                // A name equal to the company Name gets B.
                ret = "B";
            }
            return ret;
        }
    }
}
