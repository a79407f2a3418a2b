/*
 * Builds the office scene from the company's employee data and fills the status panel around it.
 * Start first picks which top-level or troubled employees get one of the fixed desks; the rest go
 * into the company's phone list instead. It then instantiates each seated employee with its
 * floating info label and fills in budget, goal, ticket, rest-mark and hint texts. makeHint tries
 * a fixed series of checks and keeps the first message that applies. EasySwitch cycles a shared
 * index over the label names and redraws the label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameCore.Define;
using GameCore.Data;
using Util.Singleton;
using Util.Sounds;

public class NPCFactory : MonoBehaviour
{
    public GameObject NPCObject;
    public GameObject NPCInfoObject;
    public Transform ObjectDeplyTo;
    public Transform InfoDeployTo;
    public Text BudgetPlan;
	
    public GameObject HintTitle;
	public Text Hint;
    public Text ClearTarget;
    public Text TimeLimit;
    public Text EasyParam;
	public Text TicketNum;
	public Text ChargedTicketNum;
	
    public Image RestWorkMark;
    public Image MaintenanceMark;

	public ClerkInfo Cleak;
	/// <summary>
	/// Static, so the chosen label survives when the scene reloads; it must stay below the length
	/// of EasyNames.
	/// </summary>
	static public int EasyIndex;
	private string[] EasyNames={"好意度","統率力","技術力","営業力","所持金"};
	
    private void Start()
    {
        Dictionary<Guid,NpcData> npcs=Company.Instance.Npcs;
        int rateOfTroubled=100;
        int rateOfOddTroubled=100;
        // Counts every employee who is either troubled or top-level, which is the same set the
        // seating loop walks.
        int presidentNum=npcs.Where(e=>e.Value.Trouble!=string.Empty || e.Value.ParrentID==Guid.Empty).Count();//プレジデントの悩みはNPC数にしない＆ステータス検索の関係上含めたいので
        int troubledNum=npcs.Where(e=>e.Value.Trouble!=string.Empty).Count();
        
        //悩み出現の出現調整。奇数余りが１５より多かったら全員悩ます
        if( presidentNum>15 ){
            if( troubledNum>15 ){// 奇数だけで15以上いたら、すべて悩みを出し、奇数の悩みを10%に抑える
                rateOfTroubled=0;
                rateOfOddTroubled=1500/troubledNum;
            }else if(troubledNum==15){//ちょうど、奇数＋悩み＝15なら偶数すべてに悩みを出しそれ以外の出現を抑える
                rateOfTroubled=0;
            }else{// 奇数＋悩み＜１５なら、足して１５になる確率で普通に出す
                rateOfTroubled=(15-troubledNum)*100/(presidentNum-troubledNum);
            }
        }
        Debug.Log("All="+presidentNum+",Troubled="+troubledNum+",Rate="+rateOfTroubled+",TroubledRate="+rateOfOddTroubled);
        
        // Cleared first so that only employees moved in this pass end up in the phone list.
        Company.Instance.NpcTels.Clear();
        int nodeCounter=0;
        int normalCounter=0;
        int normalCounter2=0;
        int oddCounter=0;
        foreach(NpcData data in npcs.Where(e=>e.Value.ParrentID==Guid.Empty || e.Value.Trouble!=string.Empty).Select(e=>e.Value))
        {
            // A troubled employee is moved out only while fewer than troubledNum-15 have been
            // moved and the roll reaches the rate. With 20 troubled, at most 5 leave, so about 15
            // stay seated.
            if( data.Trouble!=string.Empty && rateOfOddTroubled<100 ){// 悩み社員同数の権限を持たない、掃除や営業にいる様に偶数番の座席につかす
                if( oddCounter<troubledNum-15 && UnityEngine.Random.Range(0,100)>=rateOfOddTroubled ){
                    oddCounter++;
                    Company.Instance.NpcTels.Add(data);
                    continue;
                }
            }else if( data.Trouble==string.Empty && rateOfTroubled < 100 ) {
                // The && binds tighter than the ||. A rate of 0 moves every untroubled candidate.
                // Once 15-troubledNum of them have been seated, every later one is moved.
                // Otherwise the roll decides, but only while fewer than presidentNum-15 have been
                // moved.
                if( rateOfTroubled == 0 || normalCounter2==15-troubledNum || normalCounter<presidentNum-15 && UnityEngine.Random.Range(0,100)>=rateOfTroubled ){
                    normalCounter++;
                    Company.Instance.NpcTels.Add(data);
                    continue;
                }else{
                    normalCounter2++;
                }
            }

            // The seat index counts only employees who were not moved, so desks fill in order
            // without gaps.
            data.SeatPos = npc3DPoint(nodeCounter);
            GameObject npcObject = Instantiate(NPCObject,ObjectDeplyTo);
            npcObject.transform.localPosition=data.SeatPos;
            npcObject.GetComponent<NPCInfo>().Npc=data;
            GameObject info = Instantiate(NPCInfoObject,InfoDeployTo);
            // Each label is given the employee's NPCInfo, not just the object, so it can follow
            // the instance that was just placed.
            info.GetComponent<UIFollowTarget>().targetinfo=npcObject.GetComponent<NPCInfo>();
            nodeCounter++;
        }
        
        Calendar calendar=Company.Instance.MyCalendar;
        TimeLimit.text="あと　"+calendar.TimeLimitString();
        // Monthly income is the sum of Price. Expenses are the sum of Salary, and months 7 and 12
        // add every Bonus.
        int in_money=npcs.Sum(e=>e.Value.Price);
        int out_money=(int)npcs.Sum(e=>e.Value.Salary);
        if (calendar.Month == 7 || calendar.Month == 12){
            out_money+=(int)npcs.Sum(e=>e.Value.Bonus);
        }
        BudgetPlan.text="収入"+in_money+"万円\n支出"+out_money+"万円";

        int director_num=npcs.Where(e=>e.Value.Roll==RollType.Director).Count();
        int npcNum=npcs.Count();
        ClearTarget.text = "事業部"+director_num+"/2\n社員数"+npcNum+"/100";
        
        string hint = makeHint();
        if( hint != null ){
            HintTitle.SetActive(true);
            Hint.text=hint;
        }else{
            HintTitle.SetActive(false);
            Hint.text=string.Empty;
        }
        
        easyLabel();
        TicketNum.text=calendar.Tickets+"枚";
        ChargedTicketNum.text=calendar.ChargedTickets+"枚";
        
        // RestWork 1 or 2 shows the rest mark, 3 shows the maintenance mark, and any other value
        // hides both.
        if(calendar.RestWork>0 && calendar.RestWork<3){
            RestWorkMark.enabled = true;
            MaintenanceMark.enabled = false;
        }else if(calendar.RestWork==3){
            RestWorkMark.enabled = false;
            MaintenanceMark.enabled = true;
        }else{
            RestWorkMark.enabled = false;
            MaintenanceMark.enabled = false;
        }
		Cleak.Npc=Company.Instance.Clerk;
        
        // The sound plays only when the manager holds that effect.
        if(SoundManager.Instance.IsContainsSE(SE.Write))SoundManager.Instance.PlaySE(SE.Write);
    }
	
	public void EasySwitch()
	{
		if(SoundManager.Instance.IsContainsSE(SE.Write))SoundManager.Instance.PlaySE(SE.Write);
		EasyIndex++;
		// Wraps to 0 after the last label, so with five names the index runs 0..4.
		if (EasyIndex==EasyNames.Length) {
			EasyIndex=0;
		}
        easyLabel();
	}
	
	private void easyLabel()
	{
		EasyParam.text = EasyNames[EasyIndex];
	}
	

    /// <summary>
    /// Maps a seat index to a local position. Indices 0..9 form two columns: odd indices get x 2.2
    /// and z = 5-2.6*(index/2), even ones get x -2.5 and start from 6, and rows from 3 on drop
    /// another 0.7. For example, 7 gives (2.2, 0.5, -3.5).
    /// </summary>
    private Vector3 npc3DPoint(int index){
        Vector3 pos = new Vector3();
        if( index < 10 ){
            float xpos = index % 2 != 0 ? 2.2f : -2.5f;
            float zpos = (index % 2 != 0 ? 5 : 6) - 2.6f*(index/2);
            if( (index/2) > 2 ){
                zpos -= 0.7f;
            }
            pos = new Vector3(xpos,0.5f,zpos);
        }else if( index < 15 ){
            float xpos = 5.2f;
            float zpos = 4.9f - 2.6f*(index-10);
            if( index > 12 ){
                zpos -= 0.7f;
            }
            pos = new Vector3(xpos,0.5f,zpos);
        }else{
            // Past fifteen there are no desks, so the point is random on a sphere whose integer
            // radius is 5 to 9, and it may fall below the floor.
            pos = UnityEngine.Random.onUnitSphere*UnityEngine.Random.Range(5,10);
        }
        return pos;
    }
    
    
    private string makeHint(){
        string hint=null;
        Company company=Company.Instance;
        Calendar calendar = company.MyCalendar;
        Dictionary<Guid, NpcData> npcs=Company.Instance.Npcs;
        
        if(hint==null && company.ManyTroubledStart.IsSet() ){
            // Troubled employees whose text starts with "Advice" are excluded. With 12 counted and
            // one week passed, bad_point is 5 and trouble_infact is 3, which selects the middle
            // message.
            int bad_point=npcs.Where(e=>e.Value.Trouble!=string.Empty && ! e.Value.Trouble.StartsWith("Advice")).Count()-7;
            int trouble_infact=4-calendar.PassWeek(company.ManyTroubledStart);//本当は5なのにGameUpdate()や済みの週にカウントされるため4からスタート数分引く
            
            if( bad_point > trouble_infact*2 ){
                hint="手遅れかも、できるだけ\n悩みを解決して！！";
            }else if( bad_point > trouble_infact ){
                hint="悩み放置しすぎです！\nすぐ解決にかかって！";
            }else if( bad_point == trouble_infact ){
                hint="悩み社員増えてますね\n計画的に対応しましょう";
            }
        }
        
        if(hint==null){
            // after_money adds 50 plus 150 per Credit to the cash, and cost is income minus
            // salaries. With WeekOfMonth 2 there are 3 weeks left, so the thresholds are 18 and
            // 36.
            int after_money=(int)company.Money+(50+company.Credit*150);
            int cost=npcs.Sum(e=>e.Value.Price)-(int)npcs.Sum(e=>e.Value.Salary);
            int weeksLeft=5-calendar.WeekOfMonth;
            if( after_money + cost < -(npcs.Count/2) ){
                hint="給与払えませーん！！\n何か対策を！！";
            }else if( after_money + cost < weeksLeft*6){
                hint="給与遅配近いです！\n節約！節約！";
            }else if( after_money + cost < weeksLeft*12){
                hint="今月は余裕がありません\nきちんと資金計画を";
            }
            
            // Bonuses are checked only when no salary warning fired. They are subtracted on top of
            // salaries and tested against the looser threshold.
            if( hint == null ) {
                if (calendar.Month == 7 || calendar.Month == 12){
                    cost-=(int)npcs.Sum(e=>e.Value.Bonus);
                    if( after_money + cost < weeksLeft*12){
                        hint="賞与月です\n賞与資金は大丈夫？";
                    }
                }
            }
        }
                
        if(hint==null){
            int leaderNum=npcs.Where(e=>e.Value.ParrentID==Guid.Empty).Count()/5;//部長は現在社員数/５が社長直属でいられる判定、
            int presidentMargin=npcs.Count()/30;            
            // Leadership level 11 gives (11-7)/2 = 2. The hint applies only when that value is at
            // least employees/30 and below that plus one fifth of the top-level count.
            int fixedNum=(company.Leadership.Lv-7)/2;//本部長になれる統率力は１０から２ずつ足して１１〜で５になるので統率力７引いて２で割ると本部長数が求まる
            if(fixedNum>=presidentMargin && fixedNum<leaderNum+presidentMargin){//本部長の数以上で、部長の数以下で指名できない事はない
                // Roll is tested as it stands: leadersCount counts top-level Members, and
                // membersCount counts everyone who is not a Member.
                int leadersCount=npcs.Where(e=>e.Value.ParrentID==Guid.Empty && e.Value.Roll==RollType.Member).Count();
                int membersCount=npcs.Where(e=>e.Value.Roll!=RollType.Member).Count();
                string possibleHarder=string.Empty;
                if(membersCount>0){//メンバーがいる時、部下が４人未満の上司の名前を出す
                    // Takes the first non-Member with fewer than four direct reports, in the
                    // dictionary's enumeration order.
                    List<NpcData> tmpNpc=npcs.Where(e=>e.Value.Roll!=RollType.Member && npcs.Where(f=>f.Value.ParrentID==e.Key).Count()<4)
                        .Select(e=>e.Value).ToList();
                    if(tmpNpc.Count()>0){
                        possibleHarder = tmpNpc.First().Name;
                    }
                }
                bool levelMatch = npcs.Where(e=>e.Value.Roll==RollType.Member && e.Value.Favor.Lv >=8 && e.Value.Leadership.Lv >=8).Any();
                if(leadersCount==0){
                    hint="組織が乱れちゃってます\n整理しましょう";
                }else if(possibleHarder!=string.Empty){
                    hint="社長、お忙し過ぎでは？\n"+ possibleHarder + "さん、余力ありそう";
                }else if(membersCount>0 && levelMatch){
                    hint="社長、お忙し過ぎでは？\n次のリーダー任命しましょ";
                }else if(membersCount>0){
                    hint="社長、お忙し過ぎでは？\n次のリーダー育てなきゃ";
                }else if(levelMatch){
                    hint="社長、お忙し過ぎでは？\nそろそろリーダーですよ";
                }else{
                    hint="社長、お忙し過ぎでは？\n役職者を育てましょうよ";
                }
            }
        }
        
        if(hint==null){
            Dictionary<Guid, NpcData> freeNpcs=company.FreeNpcs;
            
            // Only applicants in the free pool are considered, and one is named at random among
            // those that match.
            if( freeNpcs.Where(e=>e.Value.Roll==RollType.Applicant && e.Value.Favor.Exp<1312).Any() ){
                List<NpcData> tmpNpc=freeNpcs.Where(e=>e.Value.Roll==RollType.Applicant && e.Value.Favor.Exp<1312)
                    .Select(e=>e.Value).ToList();
                string possibleHarder=tmpNpc[UnityEngine.Random.Range(0,tmpNpc.Count())].Name;
                hint="応募面接待ちの"+ possibleHarder + "さん、\n入社の気持ち薄れてそう";
            }
        }
        
        if(hint==null){//1年目の3月以降ね
            // Applies from the third month of the first year onward. The two year-one checks below
            // cover the earlier months.
            if(calendar.YearNum>1 || calendar.Month>2 ){
                if(npcs.Where(e=>e.Value.Status==StatusType.Work && e.Value.Salary<20).Any()){
                    hint="業務に就いたのに研修\n給与のままの人がいますよ";
                }
            }
        }
        if(hint==null){
            if(calendar.Month==7 || calendar.Month==12 ){
                // Fires only in week 4 of a bonus month, for working employees with no bonus.
                if(calendar.WeekOfMonth==4){
                    if(npcs.Where(e=>e.Value.Status==StatusType.Work && e.Value.Bonus==0).Any()){
                        hint="業務に就いたのに\n賞与がゼロの人がいますよ";
                    }
                }
            }
        }

        if(hint==null && calendar.YearNum==1 && calendar.Month<3){
            if(npcs.Where(e=>e.Value.Status==StatusType.Educate && 7<=e.Value.Technology.Lv ).Any()){
                hint = "技術力7以上は営業しよう";
            }
        }
        
        if(hint==null && calendar.YearNum==1 && calendar.Month<3){
            // The earlier checks take priority, so this fires only when nothing else produced a
            // hint. If nothing applies, null is returned and Start hides the hint title.
            if(npcs.Where(e=>e.Value.Status==StatusType.Work && e.Value.Salary<e.Value.HopeSalary() ).Any()){
                hint = "業務に就いた社員は\n昇給してあげて";
            }
        }
        
        return hint;
    }
}
