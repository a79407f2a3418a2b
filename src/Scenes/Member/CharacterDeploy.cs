/*
 * Runs a staff screen: the company's NPCs, ordered by hire date, are paged through a fixed set of
 * CharacterView slots, and popups let the player change one NPC's role, superior, salary and
 * bonus, or filter the list. Start creates Views and NpcList and calls startDisp, which returns to
 * the first page and the Parameters mode. Each page change then runs setNpcList, execDisp and
 * pageControll in that order, so slots get their data before they redraw and the page buttons
 * match PageNum. The role and pay popups act on the Npc and Index fields, which this class reads
 * but never assigns, and change NpcData entries of Company.Instance.Npcs, rebuilding
 * Company.Instance.Hierarchy after a role or superior change. ExecuteSearch rebuilds NpcList from
 * every NPC each time and hands it to startDisp, so the page count and the count label follow the
 * filtered list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Util.Singleton;
using Util.Sounds;
using GameCore.Data;
using GameCore.Define;

namespace Scenes.Member

{
    /// <summary>
    /// 人材配置Main
    /// </summary>
    public class CharacterDeploy : MonoBehaviour
    {
        //表示項目モードの表示箇所
        public Text ModeLabel;
        //登録件数の表示箇所
        public Text NumberText;
        //ページ関連
        public Button Forwards;
        public Button Backwards;
        /// <summary>
        /// PageNumber and PageText work as parallel arrays: pageControll writes the label of button
        /// i into PageText[i], and ChangePage parses that label back into a page, so PageText needs
        /// at least as many entries as PageNumber.
        /// </summary>
        public Button[] PageNumber;
        public Text[] PageText;

        //隷下3名入り四角の表示箇所
        public GameObject[] CharacterInfoObject;
        /// <summary>
        /// Views[i] is the CharacterView on CharacterInfoObject[i]; Start builds the array and
        /// gives each view its slot number, and its length sets how many NPCs make up one page.
        /// </summary>
        private CharacterView[] Views;

        //社員データ群
        private List<NpcData> NpcList;
        //表示ページNo
        private int PageNum;

        //表示モード
        private DisplayMode Mode = DisplayMode.Parameters;

        //占有枠Index
        public NpcData Npc;
        /// <summary>
        /// Index is the slot of Npc within Views; ExecuteChangeRoll and ExecuteChangeSB redraw
        /// Views[Index] after editing Npc, and this class reads Npc and Index but never assigns
        /// them.
        /// </summary>
        public int Index;

        /*
         * 役職変更ポップアップ
         */
        public GameObject ChangePopUp;
        public GameObject RollPopup;
        public GameObject SalaryBonusPopup;

        public Toggle NoneRadio;
        public Toggle LeaderRadio;
        public Toggle ManagerRadio;
        public Toggle DirectorRadio;
        public Dropdown SuperiorList;
        /// <summary>
        /// selectedRoll holds the role the superior dropdown was last built for; ChangeRoll seeds
        /// it from Npc.Roll and OnValueChangeRoll compares against it, so the list is rebuilt only
        /// on a real role change.
        /// </summary>
        RollType selectedRoll;

        public InputField SalaryInput;
        public InputField BonusInput;
        public Text SalaryText;
        public Text BonusText;
        public Button UpOneSalary;
        public Button UpTenSalary;
        public Button DnOneSalary;
        public Button DnTenSalary;
        public Button UpOneBonus;
        public Button UpTenBonus;
        public Button DnOneBonus;
        public Button DnTenBonus;

        public Text ErrorMessage;
        /// <summary>
        /// minAmount and maxAmount are the salary bounds for the open pay popup, set by
        /// ChangeSalaryBonus and read by contollButton, ChangeAmountButton and ExecuteChangeSB.
        /// </summary>
        int minAmount;
        int maxAmount;


        /*
         * 検索
         */
        public GameObject SearchImage;

        /*
         * 検索条件項目
         */
        public Dropdown RollSpecify;
        public Dropdown SuperiorSpecify;
        public TMPro.TMP_InputField PriceMin;
        public TMPro.TMP_InputField PriceMax;
        public TMPro.TMP_InputField SalaryMin;
        public TMPro.TMP_InputField SalaryMax;
        public TMPro.TMP_InputField BonusMin;
        public TMPro.TMP_InputField BonusMax;

        public Toggle SalaryLesser;
        public Toggle BonusLesser;

        /// <summary>
        /// Positions map to attributes in ExecuteSearch: 0 leadership, 1 technology, 2 sales, 3
        /// favor, 4 credit; any further position matches no case and only counts toward the Any
        /// check.
        /// </summary>
        public Toggle[] ParamSpecifies;
        public TMPro.TMP_InputField LevelSupecify;
        /// <summary>
        /// DirectionScpcifies[0] alone means at least the level and [1] alone means at most; both
        /// or neither falls back to an exact match in ExecuteSearch.
        /// </summary>
        public Toggle[] DirectionScpcifies;

        //検索実施済ログ
        public GameObject SearchLogImage;
        public Text SearchLogText;

        //上長Combo
        List<NpcData> allSuperior;

        /// <summary>
        /// Views and NpcList are created only here, so every handler below depends on Start having
        /// run.
        /// </summary>
        private void Start()
        {
            // それぞれの CharacterView を取得して Index を設定する
            Views = new CharacterView[CharacterInfoObject.Length];
            // GetComponent gives no view when an object lacks CharacterView, and the Index
            // assignment then fails, so each CharacterInfoObject entry needs that component.
            for (int i = 0; i < CharacterInfoObject.Length; i++)
            {
                Views[i] = CharacterInfoObject[i].GetComponent<CharacterView>();
                Views[i].Index = i;
            }

            //全社員を入社日の昇順で参照
            NpcList = Company.Instance.Npcs.Select(e => e.Value)
                .OrderBy(e => e.HireDate.calendarValue()).ToList();

            //件数表示
            startDisp();

            // The decision sound plays only when SoundManager reports it registered, a guard
            // repeated before every PlaySE in this class.
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);
        }

        /// <summary>
        /// 画面表示
        /// </summary>
        private void startDisp()
        {
            // The label counts whichever list NpcList holds, so after ExecuteSearch it shows the
            // number of matches rather than the whole staff.
            NumberText.text = NpcList.Count().ToString() + "件";

            // Returning to page 0 keeps PageNum inside the new list; a search that shrinks the
            // list could otherwise leave it past the last page.
            PageNum = 0;
            setNpcList();

            // Each full refresh also resets the mode, so a search drops the mode chosen with
            // ChangeDisplayMode.
            Mode = DisplayMode.Parameters;
            setDisplayMode();

            // execDisp comes after setNpcList and setDisplayMode so each view draws with its new
            // NpcData and mode.
            execDisp();
            pageControll();
        }

        /*
         * 社員リストと3つの占有枠のデータ入れ替えを行う
         */
        private void setNpcList()
        {
            for (int index=0; index < Views.Length; index++)
            {
                // Position in the whole list: with 3 views and PageNum 1 the slots take entries 3,
                // 4 and 5; positions past the end leave Npc null, so with 4 NPCs only the first
                // slot of that page is filled.
                int i = PageNum * Views.Length + index;
                if (i < NpcList.Count())
                {
                    Views[index].Npc = NpcList[i];
                }
                else
                {
                    Views[index].Npc = null;
                }
            }
        }

        /*
         * 表示モードの表示を画面反映する
         */
        private void setDisplayMode()
        {
            ModeLabel.text = "表示：" + DisplayModeName.DisplayName(Mode);
            for (int i = 0; i < Views.Length; i++)
            {
                Views[i].Mode = Mode;
            }
        }

        /*
         * 各占有枠への背景・色・文字・数値を反映する
         */
        private void execDisp()
        {
            for (int i = 0; i < Views.Length; i++)
            {
                Views[i].DisplayByMode();
            }
        }

        /*
         * ページ制御UI
         */
        private void pageControll()
        {
            // count is the number of pages, which is at least 1 even for an empty list (see
            // allPage).
            int count = allPage();

            //前後の制御
            Forwards.interactable = (PageNum != 0);
            // Forwards is usable on every page but the first and Backwards on every page but the
            // last, matching ForwardPage jumping to page 0 and BackwardPage to the last page; with
            // a single page both are disabled.
            Backwards.interactable = (PageNum != count - 1);

            //番号の算出
            int frontPage = PageNum - 1;
            // frontPage is the number on the first page button, starting one below the current
            // page. With 10 pages, PageNum 0 gives -1, corrected here to 1; PageNum 5 gives 4,
            // left as is, so page 6 sits on the third button. With 3 or fewer pages neither
            // correction applies, so the start stays PageNum - 1 and numbers below 1 show as blank
            // buttons.
            if (frontPage < 1 && count > frontPage + 4)
            {
                if (count == 4)
                    frontPage = 0;
                else
                    frontPage = 1;
            }
            // Near the end the start is pulled back to count - 4: with 10 pages, PageNum 9 gives
            // 8, which becomes 6. With exactly 4 pages the start is 0 on the first two pages,
            // leaving the first button blank, and 1 on the last two.
            if (frontPage > count - 4 && count > 3)
            {
                if (count == 4)
                    frontPage = 1;
                else
                    frontPage = count - 4;
            }
            //表示
            for (int i = 0; i < PageNumber.Length; i++)
            {
                // Numbers below 1 or above count get a blank, disabled button, which keeps empty
                // labels away from ChangePage's int.Parse.
                if (frontPage < 1 || frontPage > count)
                {
                    PageNumber[i].interactable = false;
                    PageText[i].text = string.Empty;
                }
                else if (frontPage == PageNum + 1)
                {
                    // The current page (PageNum is zero-based, hence + 1) shows its number but
                    // cannot be pressed.
                    PageNumber[i].interactable = false;
                    PageText[i].text = frontPage.ToString();
                }
                else
                {
                    PageNumber[i].interactable = true;
                    PageText[i].text = frontPage.ToString();
                }
                frontPage++;
            }
        }

        /*
         * 最終ページ取得
         */
        private int allPage()
        {
            // Integer division rounds down: 7 NPCs over 3 views gives 6 / 3 + 1 = 3 pages, 6 NPCs
            // gives 5 / 3 + 1 = 2, and an empty list gives -1 / 3 + 1 = 1 because C# truncates
            // toward zero.
            return (NpcList.Count() - 1) / Views.Length + 1;
        }


        /*
         * ページ送りボタン押下時処理
         */
        public void ForwardPage()
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);
            // ForwardPage always jumps to the first page rather than one page on.
            PageNum = 0;
            setNpcList();
            execDisp();
            pageControll();
        }
        public void BackwardPage()
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);
            // BackwardPage always jumps to the last page.
            PageNum = allPage() - 1;
            setNpcList();
            execDisp();
            pageControll();
        }
        public void ChangePage(int index)
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);
            // The page comes from the number pageControll wrote on the pressed button's label,
            // turned back to zero-based; index is the button's position in PageText.
            PageNum = int.Parse(PageText[index].text) - 1;
            setNpcList();
            execDisp();
            pageControll();
        }

        /*
         * 表示切替処理
         */
        public void ChangeDisplayMode()
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);

            // 支払い項目で最初に戻す
            if (Mode == DisplayMode.Payment)
                Mode = DisplayMode.Parameters;
            else
                Mode++;

            // Mode cycles by incrementing the enum and wraps to Parameters after Payment; the same
            // NPCs stay on the page, so the page buttons need no update.
            setDisplayMode();
            execDisp();
        }

        /*
         * 役職変更押下
         * ロールに応じたUIの表示
         */
        public void ChangeRoll()
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);

            // ChangePopUp and RollPopup open together, and SubRollClose closes both.
            ChangePopUp.SetActive(true);
            RollPopup.SetActive(true);

            //役職トグル
            switch (Npc.Roll)
            {
                // Only the toggle for the current role is ticked; a role outside these four leaves
                // the toggles as they were.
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
            // Higher roles need favor levels 8, 9 and 10, but the NPC's present role stays
            // selectable even below its threshold. Disabled toggles stay so until SubRollClose
            // turns them back on.
            if (Npc.Favor.Lv < 8 && Npc.Roll != RollType.Leader) LeaderRadio.interactable = false;
            if (Npc.Favor.Lv < 9 && Npc.Roll != RollType.Manager) ManagerRadio.interactable = false;
            if (Npc.Favor.Lv < 10 && Npc.Roll != RollType.Director) DirectorRadio.interactable = false;
            
            // Seeding selectedRoll first makes setSuperiorList build candidates for the current
            // role.
            selectedRoll = Npc.Roll;
            setSuperiorList();
        }

        /*
         * 上長リストの作成
         */
        private void setSuperiorList()
        {
            // Option 0 is always the no-superior entry, so dropdown index 0 means none and the
            // first candidate sits at 1.
            List<string> superior = new List<string> { "なし" };
            int value = 0;

            var npcsList = Company.Instance.Npcs;

            IEnumerable<NpcData> cands = null;
            int lmax = 0;
            switch (selectedRoll)
            {
                //メンバーなら上長は役職者
                case RollType.Member:
                    // Members may report to any NPC holding a role; lmax stays 0, so these
                    // candidates are limited by member count below.
                    cands = npcsList.Where(e => e.Value.Roll != RollType.Member).Select(e => e.Value);
                    break;
                //リーダーなら上長はマネージャか無し
                case RollType.Leader:
                    cands = npcsList.Where(e => e.Value.Roll == RollType.Manager).Select(e => e.Value);
                    // Leaders report to managers, each taking up to 4 leaders.
                    lmax = 4;
                    break;
                case RollType.Manager:
                    cands = npcsList.Where(e => e.Value.Roll == RollType.Director).Select(e => e.Value);
                    // Managers report to directors, each taking up to 2 managers.
                    lmax = 2;
                    break;
                default:
                    // Directors and any other role get no candidates, so only the no-superior
                    // entry is offered.
                    cands = new List<NpcData>();
                    break;
            }

            // cand_cnt is 1 plus the number of other candidates listed so far, which equals the
            // index the current superior gets when added: if B is listed and then the current
            // superior A, cand_cnt is 2 and A lands at index 2.
            int cand_cnt = 1;

            // cntOfMembers counts Members reporting to the candidate and cntOfSelected counts
            // reports holding selectedRoll; both use the stored Roll and ParrentID, so they show
            // the state before this popup is confirmed.
            foreach( var cand in cands )
            {
                //自身を除外
                if (Npc.ID == cand.ID) continue;

                //選択社員のカウント用
                int cntOfMembers = npcsList.Where(e => e.Value.Roll == RollType.Member && e.Value.ParrentID == cand.ID).Count();
                //自身の昇進後の役職カウント用
                int cntOfSelected = npcsList.Where(e => e.Value.Roll == selectedRoll && e.Value.ParrentID == cand.ID).Count();

                //選択可能判定
                if (Npc.ParrentID == cand.ID)
                {
                    // The current superior is always listed and preselected, even when already
                    // full, so the existing link can be kept.
                    value = cand_cnt;
                    superior.Add(cand.Name);
                }
                else if (lmax == 0 && cntOfMembers < 9)
                {
                    // Member case: a role holder is offered while fewer than 9 Members report to
                    // it.
                    cand_cnt++;
                    superior.Add(cand.Name);
                }
                else if (lmax > 0 && cntOfSelected < lmax)
                {
                    // Leader and Manager cases: a candidate is offered while its reports in the
                    // selected role number fewer than lmax, so a manager with 4 leaders is left
                    // out.
                    cand_cnt++;
                    superior.Add(cand.Name);
                }
            }
            SuperiorList.ClearOptions();
            SuperiorList.AddOptions(superior);
            // value points at the current superior, or stays 0 (none) when the NPC's superior is
            // not among the candidates.
            SuperiorList.value = value;
        }

        public void OnValueChangeRoll()
        {
            RollType roll = SelectedRoll();
            // Returning when the ticked role is unchanged keeps the current dropdown choice
            // instead of rebuilding and resetting it.
            if (roll == selectedRoll) return;
            selectedRoll = roll;
            setSuperiorList();
        }

        /*
         * ロールトグルで選択されたロールを返す
         */
        private RollType SelectedRoll()
        {
            RollType selected = RollType.Undefined;
            // With none of the first three toggles ticked the result falls through to Director, so
            // Undefined is never returned.
            if (NoneRadio.isOn) selected = RollType.Member;
            else if (LeaderRadio.isOn) selected = RollType.Leader;
            else if (ManagerRadio.isOn) selected = RollType.Manager;
            else selected = RollType.Director;
            return selected;
        }

        /*
         * 閉じるボタン
         */
        public void SubRollClose()
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);
            // Turns back on the toggles ChangeRoll may have disabled, so the next opening starts
            // with all of them enabled.
            if (!LeaderRadio.interactable) LeaderRadio.interactable = true;
            if (!ManagerRadio.interactable) ManagerRadio.interactable = true;
            if (!DirectorRadio.interactable) DirectorRadio.interactable = true;

            RollPopup.SetActive(false);
            ChangePopUp.SetActive(false);
        }

        /*
         * 確定ボタン
         */
        public void ExecuteChangeRoll()
        {
            // Applies the role first, then the superior, then rebuilds the hierarchy and redraws
            // the affected slots.
            RollType upd = SelectedRoll();
            
            //負の場合は降格なので部下の解除込み、正の場合は昇進
            int diff =  (byte)Npc.Roll - (byte)upd;
            // diff is the old role's byte value minus the new one's, so its sign and size follow
            // the RollType numbering; going from a value of 2 to 0 gives diff 2.
            if (diff != 0)
            {
                if (diff > 0)
                {
                    // A positive diff adds 5 favor per step: diff 2 adds 10.
                    Npc.MoveFavor(5f * diff);
                }
                else
                {
                    // A negative diff costs 30 per step: diff -1 moves favor by -30.
                    Npc.MoveFavor(30f * diff);
                    if (upd == RollType.Member)
                    {
                        //メンバーへ降格する場合、部下は付かないルール
                        foreach (var item in Company.Instance.Npcs.Where(e => e.Value.ParrentID == Npc.ID).Select(e => e.Value))
                        {
                            // Every direct report is detached and loses 5 favor.
                            item.ParrentID = Guid.Empty;
                            item.MoveFavor(-5f);
                        }
                    }
                    else
                    {
                        //降格する場合、部下のうち下位役職は付かないルール
                        foreach (var item in Company.Instance.Npcs.Where(e => e.Value.ParrentID == Npc.ID && e.Value.Roll <= upd).Select(e => e.Value))
                        {
                            // Only reports whose role value is at most the new role's are
                            // detached, each losing 5 favor; reports with a higher value keep the
                            // link.
                            item.ParrentID = Guid.Empty;
                            item.MoveFavor(-5f);
                        }
                    }
                }
                // The new role is stored only when it differs, and the leadership branches below
                // read this updated Roll.
                Npc.Roll = upd;
            }

            //上長変更
            bool isTermChange = false;
            //上長guid取得・上長（なし）は空
            Guid superiorGuid = Guid.Empty;
            // parentGuid keeps the old superior for the comparisons and the redraw check after
            // ParrentID is overwritten.
            Guid parentGuid = Npc.ParrentID;
            string superiorName = SuperiorList.captionText.text;
            // The superior is found by display name: when two NPCs share the chosen name, First
            // takes whichever the dictionary yields first, and a name matching no NPC makes First
            // throw.
            if (superiorName != "なし") superiorGuid = Company.Instance.Npcs
            .Where(e => e.Value.Name == superiorName).Select(e => e.Key).First();

            // isTermChange records a superior change for the hierarchy rebuild below.
            if (superiorGuid != parentGuid)
            {
                isTermChange = true;
                if (parentGuid != Guid.Empty)
                {
                    //役職の変更が無く、新しい上長と関係性が無い場合は減額
                    if (diff == 0 && (superiorGuid == Guid.Empty || !Company.Instance.Npcs[superiorGuid].RelationalID.Contains(Npc.ID)))
                    {
                        // Leaving a superior with no role change and no relation to the new one
                        // costs 10 favor plus 5 per favor level above 11: level 13 costs 10 + 2 *
                        // 5 = 20.
                        float dif_favor = 10f;
                        if (Npc.Favor.Lv > 11) dif_favor += ( Npc.Favor.Lv - 11) * 5;
                        Npc.MoveFavor(-dif_favor);
                    }
                }
                Npc.ParrentID = superiorGuid;
                // Gaining a report raises the new superior's leadership by 10, or 50 for a Leader
                // and 90 for a Manager, only while the NPC's favor level, read after the favor
                // moves above, is under 15.
                if (superiorGuid != Guid.Empty && Npc.Favor.Lv < 15)
                {
                    float difLeadership = 10f;
                    if (Npc.Roll == RollType.Leader) difLeadership += 40f;
                    else if (Npc.Roll == RollType.Manager) difLeadership += 80f;
                    Company.Instance.Npcs[superiorGuid].MoveLeadership(difLeadership);
                }
            }
            else if (diff > 0 && superiorGuid != Guid.Empty)
            {
                //上長が自身の担当になった時は増額
                float difLeadership =  Npc.Roll != RollType.Leader ? 80f : 
                    40f;
                // Same superior but a positive diff: the superior gains 40 leadership when the NPC
                // is now a Leader, otherwise 80.
                Company.Instance.Npcs[superiorGuid].MoveLeadership(difLeadership);
            }

            if (diff != 0 || isTermChange)
            {
                // The hierarchy is rebuilt from the whole Npcs dictionary only when a role or
                // superior changed.
                Company.Instance.Hierarchy = HierarchyIndex.Parse(Company.Instance.Npcs);
            }

            /*
             * Viewの反映は移動した人間と上長の変更に絞る
             * ロールの降格があった場合は、部下への影響があるため全て再描画する
             */
            if (diff != 0 || parentGuid != Npc.ParrentID)
            {
                // parentGuid != Npc.ParrentID is the same test as isTermChange, so the edited slot
                // is redrawn on any role or superior change.
                Views[Index].DisplayByMode();
            }
            if (diff < 0)
            {
                // A negative diff may have detached reports shown in other slots, so every other
                // slot is redrawn too.
                for (int i = 0; i < Views.Length; i++)
                {
                    if (i == Index) continue;
                    Views[i].DisplayByMode();
                }
            }
            // SubRollClose also plays the decision sound and turns the role toggles back on.
            SubRollClose();
        }

        /*
         * 給与・賞与の変更ポップアップ
         */
        public void ChangeSalaryBonus()
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);

            // ChangePopUp and SalaryBonusPopup open together, and SubSBClose closes both.
            ChangePopUp.SetActive(true);
            SalaryBonusPopup.SetActive(true);

            // The inputs start from the stored values, and the error text is cleared on each
            // opening.
            SalaryInput.text = Npc.Salary.ToString();
            BonusInput.text = Npc.Bonus.ToString();
            ErrorMessage.text = string.Empty;
            //給与変更の最低・最高額の設定・下限10・上限255
            minAmount = 10;
            // The salary may drop at most 10 and rise at most 20, within 10 to 255: salary 50
            // gives 40 to 70, salary 15 gives 10 to 35, and salary 240 gives 230 to 255.
            if (Npc.Salary - 10f > minAmount)
            {
                // The cast truncates, so salary 50.7 gives a minimum of 40.
                minAmount = (int)Npc.Salary - 10;
            }
            maxAmount = 255;
            if (Npc.Salary + 20f < maxAmount)
            {
                maxAmount = (int)Npc.Salary + 20;
            }
            //ボタン制御
            contollButton();
        }

        /*
         * 増減ボタンの制御
         */
        private void contollButton()
        {
            //給与の上下ボタン制御
            int.TryParse(SalaryInput.text, out int amount);
            // Text that is not a whole number counts as 0; each button pair is disabled once the
            // value reaches its bound, so with bounds 40 to 70 a value of 40 disables only the
            // down buttons.
            if (amount <= minAmount)
            {
                DnOneSalary.interactable = false;
                DnTenSalary.interactable = false;
            }
            else
            {
                DnOneSalary.interactable = true;
                DnTenSalary.interactable = true;
            }
            if (amount >= maxAmount)
            {
                UpOneSalary.interactable = false;
                UpTenSalary.interactable = false;
            }
            else
            {
                UpOneSalary.interactable = true;
                UpTenSalary.interactable = true;
            }

            //賞与の上下ボタン制御
            int.TryParse(BonusInput.text, out amount);
            // The bonus range is fixed at 0 to 255 whatever the current bonus is.
            if (amount <= 0)
            {
                DnOneBonus.interactable = false;
                DnTenBonus.interactable = false;
            }
            else
            {
                DnOneBonus.interactable = true;
                DnTenBonus.interactable = true;
            }
            if (amount >= 255)
            {
                UpOneBonus.interactable = false;
                UpTenBonus.interactable = false;
            }
            else
            {
                UpOneBonus.interactable = true;
                UpTenBonus.interactable = true;
            }
        }

        /*
         * 増減ボタンの押下処理
         */
        public void ChangeAmountButton(int dif)
        {
            bool isBonus = false;
            // One int carries both fields: a value above 255 is read as 1000 plus a bonus step, so
            // 1010 adds 10 to the bonus and 990 subtracts 10, while salary steps pass as they are.
            if (dif > 255)
            {
                dif -= 1000;
                isBonus = true;
            }

            // A field that does not parse starts from 0.
            int.TryParse(SalaryInput.text, out int init);
            if (isBonus)
            {
                int.TryParse(BonusInput.text, out init);
            }
            int tmp = init + dif;
            // FlugError stays true when nothing was clamped; false means the value was clamped and
            // the range message is shown.
            bool FlugError = true;

            if (!isBonus)
            {
                // Salary is clamped to the bounds from ChangeSalaryBonus: with 40 to 70, 65 plus
                // 10 becomes 70 and raises the message.
                if (tmp < minAmount)
                {
                    tmp = minAmount;
                    FlugError = false;
                }
                if (tmp > maxAmount)
                {
                    tmp = maxAmount;
                    FlugError = false;
                }
                SalaryInput.text = tmp.ToString();
            }
            else
            {
                // The bonus is clamped to 0 to 255.
                if (tmp < 0)
                {
                    tmp = 0;
                    FlugError = false;
                }
                if (tmp > 255)
                {
                    tmp = 255;
                    FlugError = false;
                }
                BonusInput.text = tmp.ToString();
            }

            // The buttons are refreshed from the value just written.
            contollButton();

            if (FlugError)
                ErrorMessage.text = string.Empty;
            else
                ErrorMessage.text = "変更可能範囲を超えましたので、範囲内の値に変更しました";
        }

        /*
         * 閉じるボタン
         */
        public void SubSBClose()
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);
            SalaryBonusPopup.SetActive(false);
            ChangePopUp.SetActive(false);
        }

        /*
         * 確定ボタン
         */
        public void ExecuteChangeSB()
        {
            // The confirmed values are read from SalaryText and BonusText, not from the input
            // fields; a text that is not a whole number counts as 0.
            float Salary_new = int.TryParse(SalaryText.text, out int salaryTyped) ? salaryTyped : 0;
            float Bonus_new = int.TryParse(BonusText.text, out int bonusTyped) ? bonusTyped : 0;
            // The old values come from Npc, so an unchanged pair closes the popup with no favor
            // change.
            float Salary_old = Npc.Salary;
            float Bonus_old = Npc.Bonus;

            //データ変更が無い場合
            if (Salary_new == Salary_old && Bonus_new == Bonus_old)
            {
                SubSBClose();
                return;
            }

            //変更可能範囲の補正
            bool FlugError = true;
            // Out-of-range values are clamped, written into the input fields, and the method
            // returns without saving, so the player has to confirm again.
            if (Salary_new < minAmount)
            {
                Salary_new = minAmount;
                FlugError = false;
            }
            if (Salary_new > maxAmount)
            {
                Salary_new = maxAmount;
                FlugError = false;
            }
            if (!FlugError)
                SalaryInput.text = Salary_new.ToString();
            bool FlugErrorBonus = true;
            if (Bonus_new < 0)
            {
                Bonus_new = 0;
                FlugErrorBonus = false;
            }
            if (Bonus_new > 255)
            {
                Bonus_new = 255;
                FlugErrorBonus = false;
            }
            if (!FlugErrorBonus)
                BonusInput.text = Bonus_new.ToString();

            if (FlugError == false || FlugErrorBonus == false)
            {
                contollButton();
                ErrorMessage.text = "変更可能範囲を超えましたので、範囲内の値に変更しました";
                return;
            }

            //再チェック
            if (Salary_new < 10f) Salary_new = 10f;
            else if (Salary_new > 255f) Salary_new = 255f;
            // A salary move is held to 20 up or 10 down from the old value: old 50 and new 75
            // becomes 70.
            if (Salary_new - Salary_old > 20f) Salary_new = Salary_old + 20f;
            else if (Salary_new - Salary_old < -10f) Salary_new = Salary_old + -10f;

            // Salary_dif and Bonus_dif drive the favor change below.
            float Salary_dif = Salary_new - Salary_old;
            if (Bonus_new < 0) Bonus_new = 0;
            else if (Bonus_new > 255) Bonus_new = 255;
            float Bonus_dif = Bonus_new - Bonus_old;

            //好意度変更メソッドに渡す変更値
            float changevalue = 0;

            //給与の変更処理
            if (Salary_dif != 0)
            {
                Npc.Salary = Salary_new;
                if (Salary_dif > 0)
                {
                    // A raise gives 2 favor, or 7 when it exceeds 5: a raise of 8 gives 7, a raise
                    // of 5 gives 2.
                    changevalue = 2f;
                    if (Salary_dif > 5f) changevalue += 5f;
                }
                else
                {
                    // A cut gives -10 plus twice the cut: a cut of 4 gives -10 - 8 = -18.
                    changevalue = -10f + Salary_dif * 2;
                }
            }

            //賞与の変更処理
            if (Bonus_dif != 0)
            {
                Npc.Bonus = Bonus_new;
                if (Bonus_dif > 0)
                {
                    // A bonus raise adds 2, or 7 when it exceeds 10, on top of the salary figure:
                    // salary +8 and bonus +12 give 7 + 7 = 14.
                    changevalue += 2f;
                    if (Bonus_dif > 10f) changevalue += 5f;
                }
                else
                {
                    // Any bonus cut costs 10 on top of the salary effect computed above it.
                    changevalue -= 10f;
                }
            }

            // A single favor call carries the combined salary and bonus effect.
            Npc.MoveFavor(changevalue);
            // Only the edited slot is redrawn, since pay changes touch no other NPC.
            Views[Index].DisplayByMode();
            SubSBClose();
        }

        /*
         * 検索
         */
        public void OpenSearch()
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);
            // The log panel is hidden while the search panel is open; ExecuteSearch shows it again
            // when conditions were set.
            SearchImage.SetActive(true);
            SearchLogImage.SetActive(false);

            // The superior options are rebuilt on each opening, so they follow role changes made
            // since the last one.
            setAllSuperior();
        }

        //上長候補作成
        private void setAllSuperior()
        {
            // Index 0 means no superior filter and 1 means no superior; entries from index 2
            // follow allSuperior, which ExecuteSearch reads at value - 2.
            List<string> listStrings = new List<string> { "-選択なし-", "上長なし" };

            var npcsList = Company.Instance.Npcs;

            // allSuperior holds every NPC with a role in hire-date order and has to match the
            // option order built here.
            allSuperior = npcsList.Where(e => e.Value.Roll != RollType.Member).Select(e => e.Value)
                .OrderBy(e => e.HireDate.calendarValue()).ToList();

            foreach (var item in allSuperior)
            {
                // Each label is the name followed by the role name; the search log copies the
                // caption as shown.
                listStrings.Add(item.Name + RollName.getName(item.Roll));
            }

            SuperiorSpecify.ClearOptions();
            SuperiorSpecify.AddOptions(listStrings);
        }

        public void ClearSearch()
        {
            //リストの選択をクリア
            RollSpecify.value = 0;
            // Only the panel's inputs are reset; NpcList and the shown page keep the last search
            // until ExecuteSearch runs.
            SuperiorSpecify.value = 0;

            PriceMin.text = string.Empty;
            PriceMax.text = string.Empty;
            SalaryMin.text = string.Empty;
            SalaryMax.text = string.Empty;
            BonusMin.text = string.Empty;
            BonusMax.text = string.Empty;

            SalaryLesser.isOn = false;
            BonusLesser.isOn = false;

            //チェックボックスの選択をクリア
            for (int i = 0; i < ParamSpecifies.Length; i++)
            {
                ParamSpecifies[i].isOn = false;
            }
            LevelSupecify.text = string.Empty;
            for (int i = 0; i < DirectionScpcifies.Length; i++)
            {
                DirectionScpcifies[i].isOn = false;
            }
        }

        public void CloseSearch()
        {
            if (SoundManager.Instance.IsContainsSE(SE.Decision))
                SoundManager.Instance.PlaySE(SE.Decision);
            SearchImage.SetActive(false);
        }

        public void ExecuteSearch()
        {
            // hasCondition decides whether the log panel is shown at the end.
            bool hasCondition = false;
            string search_log = string.Empty;

            // Each search starts from every NPC in hire-date order, not from the current NpcList,
            // so searches do not stack, and a search with no condition restores the full list.
            var npc = Company.Instance.Npcs.Select(e => e.Value)
                .OrderBy(e => e.HireDate.calendarValue()).ToList();


            //ロールの指定があるか確認
            if (RollSpecify.value > 0)
            {
                hasCondition = true;
                search_log += "役職：";
                // RollSpecify options 1 to 5 mean no role, any role, Leader, Manager and Director;
                // any other value filters nothing but still adds the label prefix.
                switch (RollSpecify.value)
                {
                    case 1:
                        npc = npc.Where(e => e.Roll == RollType.Member).ToList();
                        search_log += "なし";
                        break;
                    case 2:
                        npc = npc.Where(e => e.Roll != RollType.Member).ToList();
                        search_log += "あり";
                        break;
                    case 3:
                        npc = npc.Where(e => e.Roll == RollType.Leader).ToList();
                        search_log += RollName.getName(RollType.Leader);
                        break;
                    case 4:
                        npc = npc.Where(e => e.Roll == RollType.Manager).ToList();
                        search_log += RollName.getName(RollType.Manager);
                        break;
                    case 5:
                        npc = npc.Where(e => e.Roll == RollType.Director).ToList();
                        search_log += RollName.getName(RollType.Director);
                        break;
                }
            }

            //上長の指定があるか確認
            if (SuperiorSpecify.value > 0)
            {
                hasCondition = true;
                // Log parts are joined with ＞ in the order the conditions are checked.
                if (search_log != string.Empty) search_log += "＞";
                search_log += "上長：";
                if (SuperiorSpecify.value == 1)
                {
                    npc = npc.Where(e => e.ParrentID == Guid.Empty).ToList();
                    search_log += "なし";
                }
                else
                {
                    // value - 2 skips the two fixed options; allSuperior is the list built at
                    // OpenSearch, so its order matches the dropdown.
                    npc = npc.Where(e => e.ParrentID == allSuperior[SuperiorSpecify.value - 2].ID).ToList();
                    search_log += SuperiorSpecify.captionText.text;
                }
            }

            //単価・給与・賞与の上限下限があるか確認
            string change_log = string.Empty;
            // Non-empty bound texts go through int.Parse, which throws FormatException on text
            // that is not a whole number.
            if (PriceMin.text != string.Empty)
            {
                int target_int = int.Parse(PriceMin.text);
                hasCondition = true;
                npc = npc.Where(e => e.Price >= target_int).ToList();
                // The log part reads 単価10~ for a minimum alone, 単価~20 for a maximum alone, and
                // 単価10~20 for both; salary and bonus follow the same pattern.
                change_log += "単価" + target_int.ToString() + "~";
            }
            if (PriceMax.text != string.Empty)
            {
                int target_int = int.Parse(PriceMax.text);
                hasCondition = true;
                npc = npc.Where(e => e.Price <= target_int).ToList();
                if (change_log == string.Empty) change_log += "単価~";
                change_log += target_int.ToString();
            }
            if (change_log != string.Empty)
            {
                if (search_log != string.Empty) search_log += "＞";
                search_log += change_log;
            }
            
            change_log = string.Empty;
            if (SalaryMin.text != string.Empty)
            {
                int target_int = int.Parse(SalaryMin.text);
                hasCondition = true;
                npc = npc.Where(e => e.Salary >= target_int).ToList();
                change_log += "給与" + target_int.ToString() + "~";
            }
            if (SalaryMax.text != string.Empty)
            {
                int target_int = int.Parse(SalaryMax.text);
                hasCondition = true;
                npc = npc.Where(e => e.Salary <= target_int).ToList();
                if (change_log == string.Empty) change_log += "給与~";
                change_log += target_int.ToString();
            }
            if (change_log != string.Empty)
            {
                if (search_log != string.Empty) search_log += "＞";
                search_log += change_log;
            }

            change_log = string.Empty;
            if (BonusMin.text != string.Empty)
            {
                int target_int = int.Parse(BonusMin.text);
                hasCondition = true;
                npc = npc.Where(e => e.Bonus >= target_int).ToList();
                change_log += "賞与" + target_int.ToString() + "~";
            }
            if (BonusMax.text != string.Empty)
            {
                int target_int = int.Parse(BonusMax.text);
                hasCondition = true;
                npc = npc.Where(e => e.Bonus <= target_int).ToList();
                if (change_log == string.Empty) change_log += "賞与~";
                change_log += target_int.ToString();
            }
            if (change_log != string.Empty)
            {
                if (search_log != string.Empty) search_log += "＞";
                search_log += change_log;
            }

            //給与・賞与の不満
            change_log = string.Empty;
            if (SalaryLesser.isOn)
            {
                hasCondition = true;
                // Keeps working staff paid under 20 or below HopeSalary().
                npc = npc.Where(e => e.Status == StatusType.Work && (e.Salary < 20f 
                    || e.Salary < e.HopeSalary())).ToList();
                change_log = "給与不満";
            }
            if (BonusLesser.isOn)
            {
                hasCondition = true;
                // Bonus complaints are working staff with a bonus of exactly 0; with both toggles
                // on, an NPC has to meet both tests.
                npc = npc.Where(e => e.Status == StatusType.Work && e.Bonus == 0).ToList();
                if (change_log != string.Empty) change_log += "・";
                change_log += "賞与不満";
            }
            if (change_log != string.Empty)
            {
                if (search_log != string.Empty) search_log += "＞";
                // With both toggles on, the part reads 給与不満・賞与不満あり.
                search_log += change_log + "あり";
            }

            //評価値の断定
            if (ParamSpecifies.Any(e => e.isOn) && LevelSupecify.text != string.Empty)
            {
                // The attribute filter applies only when at least one attribute is ticked and a
                // level is typed; otherwise both inputs are ignored.
                hasCondition = true;
                string films_log = string.Empty;
                // The level goes through int.Parse, so text that is not a whole number throws.
                int lv = int.Parse(LevelSupecify.text);
                int direction = 0;
                string direction_log = string.Empty;
                // direction is 0 for exact, 1 for at least and 2 for at most; ticking both or
                // neither gives 0.
                if (DirectionScpcifies[0].isOn && !DirectionScpcifies[1].isOn)
                {
                    direction = 1;
                    direction_log = "以上";
                }
                if (!DirectionScpcifies[0].isOn && DirectionScpcifies[1].isOn)
                {
                    direction = 2;
                    direction_log = "以下";
                }
                    // Each ticked attribute narrows the list in turn, so leadership and sales with
                    // at least 5 keep only NPCs at level 5 or more in both.
                    for (int i = 0; i < ParamSpecifies.Length; i++)
                {
                    if (ParamSpecifies[i].isOn)
                    {
                        switch (i)
                        {
                            //統率力
                            case 0:
                                switch (direction)
                                {
                                    case 0:
                                        npc = npc.Where(e => e.Leadership.Lv == lv).ToList();
                                        break;
                                    case 1:
                                        npc = npc.Where(e => e.Leadership.Lv >= lv).ToList();
                                        break;
                                    case 2:
                                        npc = npc.Where(e => e.Leadership.Lv <= lv).ToList();
                                        break;
                                }
                                // Leadership is checked first in the loop, so assigning rather
                                // than appending loses nothing.
                                films_log = "統率力";
                                break;
                            //技術力
                            case 1:
                                switch (direction)
                                {
                                    case 0:
                                        npc = npc.Where(e => e.Technology.Lv == lv).ToList();
                                        break;
                                    case 1:
                                        npc = npc.Where(e => e.Technology.Lv >= lv).ToList();
                                        break;
                                    case 2:
                                        npc = npc.Where(e => e.Technology.Lv <= lv).ToList();
                                        break;
                                }
                                if (films_log != string.Empty) films_log += "・";
                                films_log += "技術力";
                                break;
                            //営業力
                            case 2:
                                switch (direction)
                                {
                                    case 0:
                                        npc = npc.Where(e => e.Sales.Lv == lv).ToList();
                                        break;
                                    case 1:
                                        npc = npc.Where(e => e.Sales.Lv >= lv).ToList();
                                        break;
                                    case 2:
                                        npc = npc.Where(e => e.Sales.Lv <= lv).ToList();
                                        break;
                                }
                                if (films_log != string.Empty) films_log += "・";
                                films_log += "営業力";
                                break;
                            //好意度
                            case 3:
                                switch (direction)
                                {
                                    case 0:
                                        npc = npc.Where(e => e.Favor.Lv == lv).ToList();
                                        break;
                                    case 1:
                                        npc = npc.Where(e => e.Favor.Lv >= lv).ToList();
                                        break;
                                    case 2:
                                        npc = npc.Where(e => e.Favor.Lv <= lv).ToList();
                                        break;
                                }
                                if (films_log != string.Empty) films_log += "・";
                                films_log += "好意度";
                                break;
                            //与信
                            case 4:
                                switch (direction)
                                {
                                    case 0:
                                        // Credit is compared directly rather than through a Lv
                                        // member.
                                        npc = npc.Where(e => e.Credit == lv).ToList();
                                        break;
                                    case 1:
                                        npc = npc.Where(e => e.Credit >= lv).ToList();
                                        break;
                                    case 2:
                                        npc = npc.Where(e => e.Credit <= lv).ToList();
                                        break;
                                }
                                if (films_log != string.Empty) films_log += "・";
                                films_log += "与信";
                                break;
                        }
                    }
                }
                if (search_log != string.Empty) search_log += "＞";
                search_log += films_log + "　" + LevelSupecify.text + direction_log;
            }

            //指定終了・反映処理
            CloseSearch();

            if (hasCondition)
            {
                // The log panel appears only when some condition was applied.
                SearchLogImage.SetActive(true);
                SearchLogText.text = search_log;
            }
            else
            {
                SearchLogImage.SetActive(false);
            }

            // The filtered list replaces NpcList, and startDisp returns to page 0 and the
            // Parameters mode with the new count.
            NpcList = npc;
            startDisp();
        }

    }

}
