/*
 * Runs a line-based event script loaded from a TextAsset. Start splits the asset into lines, shows
 * names, and creates an enumerator over the lines. Each Iteration call walks lines until it
 * reaches one the caller must act on, leaving the kind in CurrentCommand and the text in Aug.
 * Conditions, formulas and placeholders read shared state: the static Npc, Applicant and
 * ThirdPartyName, the Company singleton, and VarMap. The static setters (ChatAndQuiz, TutorialSet,
 * ClerkSet) must fill EventDefined and the context before a parser's Start runs. LabelTo and
 * ExectMenu move the enumerator, and ExectAction applies money or experience changes.
 */
namespace Builds.Event.Script
{
    using Script;
    using System.Collections;    
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Util.Singleton;
    using GameCore.Data;
    using GameCore.Define;
    using Util.Sounds;

    public class EventParser : MonoBehaviour
    {
        /// <summary>
        /// Enumerator over CommandStrings that Iteration advances; LabelTo replaces it with a fresh
        /// one to jump, so the position lives only here.
        /// </summary>
        private IEnumerator CommandIterator;
        /// <summary>
        /// Script variables keyed by their full name including the prefix, e.g. "F.count". The
        /// stored type follows the prefix: bool for B., float for F., string for S. Any other
        /// prefix stores null.
        /// </summary>
        private Dictionary<string, object> VarMap = new Dictionary<string, object>();
        /// <summary>
        /// Pending menu entries, each split on the first '&gt;' into [text, label]. An entry
        /// without '&gt;' has one element, so its text and label are the same string.
        /// </summary>
        private List<string[]> Selects = new List<string[]>();
        
        /// <summary>
        /// Both CR and LF are separators, and Start drops empty entries, so CRLF line endings do
        /// not produce blank lines.
        /// </summary>
        private static readonly char[] LineSeparator =
        {
                                                           '\r', '\n' 
        };

        /// <summary>
        /// Script asset that Start reads; it must be assigned before this component starts, since
        /// the instance keeps no reference of its own.
        /// </summary>
        public static TextAsset EventDefined;
        /// <summary>
        /// Event context shared by the static setters and the instance: used for the displayed
        /// name, ${npc.*}/${applicant.*} substitution, conditions and stat changes. Being static,
        /// the values outlive the scene load that starts the talk.
        /// </summary>
        public static NpcData Npc { get; set; } = null;
        public static string ThirdPartyName { get; set; } = string.Empty;
        public static NpcData Applicant { get; set; } = null;

        /// <summary>
        /// One element per non-empty script line, with each literal two-character sequence \n
        /// turned into a real newline.
        /// </summary>
        public string[] CommandStrings;
        public Commands CurrentCommand;
        /// <summary>
        /// Text after the first ':' of the current line. ifAnalizer and ConvertMessage rewrite it
        /// before the caller reads it through GetAug.
        /// </summary>
        public string Aug;
        public GameObject CeoCharacter;
        public GameObject NpcCharacter;

        private static readonly char[] Delimiter = { ':' };

        /// <summary>
        /// Start of every placeholder; ConvertMessage returns at once when Aug lacks it.
        /// </summary>
        private static readonly string VarPrefix = "${";

        // 変数比較用の文字列
        private static readonly string[] CompareExprs = {
                                                   "==", "!=", ">=",
                                                    "<=", ">", "<"
                                               };

        // 論理比較用の文字列
        private static readonly string BoolNpcHasChara = @"${npc.HasCharacteristic(";
        /// <summary>
        /// Matched as whole tokens by ana2Bool. The HasCharacteristic prefix above is matched with
        /// StartsWith, because it carries an argument.
        /// </summary>
        private static readonly string BoolAppHasCharas = @"${applicant.HasCharacteristics}";
        private static readonly string BoolNpcIsIzumi = "${npc.IsIzumi}";

        // 変数設定用の文字列
        private static readonly string[] FloatVars = {
                                                          "${random}", "${npc.Price}", // 0,1
                                                          "${npc.Technology}", "${npc.Sales}", "${npc.Charisma}",  // 2,3,4
                                                          "${npc.Favor}", "${npc.Status}", "${npc.Roll}", // 5,6,7
                                                          "${npc.Salary}", "${npc.HopeSalary}", "${npc.ContMonth}", // 8,9,10
                                                          "${npc.DirectStaffs}", "${npc.HierarchyStaffs}", "${npc.Money}",  // 11,12,13
                                                          "${RestWork}", "${TickettNum}", "${DayOfWeek}", "${Charisma}"  // 14,15,16,17
                                                     };
        /// <summary>
        /// Counts TutorialSet calls, cycling 1 to 5. It is static so it carries over between
        /// events; the first call after start loads Tutorial01.
        /// </summary>
        private static int TutorialNo = 0;

        /// <summary>
        /// Kind of the line Iteration stopped on. None is only the initial value. Label is set but
        /// Iteration does not stop on it.
        /// </summary>
        public enum Commands
        {
            None,
            NPC,
            CEO,
            Select,
            SelectWait,
            Action,
            Exit,
            Label,
            Goto,
            STT
        }

        /// <summary>
        /// Returns the enum name, e.g. "NPC" or "SelectWait", for callers that compare strings.
        /// </summary>
        public string GetCommand()
        {
            return CurrentCommand.ToString();
        }

        public string GetAug()
        {
            return Aug;
        }

        // -----------------------------------------------------------------
        /// <summary>
        /// スタート
        /// </summary>
        // -----------------------------------------------------------------
        private void Start()
        {
            // イベントテキストを改行文字で区切って配列化
            CommandStrings = EventDefined.text.Split(LineSeparator, System.StringSplitOptions.RemoveEmptyEntries).Select(e => e.Replace("\\n", System.Environment.NewLine)).ToArray();
            CommandIterator = CommandStrings.GetEnumerator();

            // Name priority for the other character: ThirdPartyName, then Npc, then Applicant. If
            // none is set, the NPC character's name is left unchanged.
            CeoCharacter.GetComponent<DynamicCharacter>().UpdateName(Company.Instance.Name);
            if (ThirdPartyName != string.Empty)
            {
                NpcCharacter.GetComponent<DynamicCharacter>().UpdateName(ThirdPartyName);
            }
            else if (Npc != null)
            {
                NpcCharacter.GetComponent<DynamicCharacter>().UpdateName(Npc.Name);
            }
            else if (Applicant != null)
            {
                NpcCharacter.GetComponent<DynamicCharacter>().UpdateName(Applicant.Name);
            }
        }

        /// <summary>
        /// Returns true when it stops on a line the caller must handle, and false when the script
        /// is exhausted. Example: "npc:Hi ${Name}" sets CurrentCommand to NPC and Aug to "Hi " plus
        /// the company name. name, set, label and unknown keywords are handled here and scanning
        /// continues. The keyword match is case-insensitive.
        /// </summary>
        public bool Iteration()
        {
            while (CommandIterator.MoveNext())
            {
                string command = (string)CommandIterator.Current;

                // Lines without a ':' are skipped entirely, so plain text lines act as comments.
                if (!command.Contains(Delimiter[0]))
                {
                    continue;
                }

                // The split limit of 2 keeps any further colons inside the message text.
                string[] cmds = command.Split(Delimiter, 2);
                Aug = cmds.Last();

                // Form "if:cond:cmd:text". ifAnalizer splits Aug "cond:cmd:text" into three parts.
                // When cond holds, the line is dispatched as "cmd:text"; otherwise it is skipped.
                // Example: with F.x = 5, "if:${F.x}>=3:npc:Great" behaves like "npc:Great".
                if (cmds.First().ToLower().Equals("if"))
                {
                    string replace = ifAnalizer();
                    if (replace == null)
                    {
                        continue;
                    }
                    cmds[0] = replace;
                }

                switch (cmds.First().ToLower())
                {
                    case "name":
                        ConvertMessage();
                        NpcCharacter.GetComponent<DynamicCharacter>().UpdateName(Aug);
                        continue;
                    case "set": // 変数の代入処理
                        variableSetter();
                        continue;
                    case "stt":
                        CurrentCommand = Commands.STT;
                        ConvertMessage();
                        return true;
                    case "npc":
                        CurrentCommand = Commands.NPC;
                        ConvertMessage();
                        return true;
                    case "ceo":
                        CurrentCommand = Commands.CEO;
                        ConvertMessage();
                        return true;
                    case "select":
                        CurrentCommand = Commands.Select;
                        ConvertMessage();
                        return true;
                    // selectwait and goto skip ConvertMessage, so for goto Aug stays the raw label
                    // name the caller passes to LabelTo.
                    case "selectwait":
                        CurrentCommand = Commands.SelectWait;
                        return true;
                    case "action":
                        CurrentCommand = Commands.Action;
                        ConvertMessage();
                        return true;
                    case "goto":
                        CurrentCommand = Commands.Goto;
                        return true;
                    case "exit":
                        CurrentCommand = Commands.Exit;
                        ConvertMessage();
                        return true;
                    // Label lines met in sequence are passed over; they only matter as LabelTo
                    // targets.
                    case "label":
                        CurrentCommand = Commands.Label;
                        continue;
                    case "@":
                        continue;
                    default:
                        continue;
                }
            }
            return false;
        }

        /// <summary>
        /// Restarts from the top and scans for a line exactly equal to "Label:" plus the text. The
        /// match is case-sensitive and whole-line, unlike Iteration's keyword match. On a match the
        /// enumerator rests on the label, so the next Iteration reads the line after it. With no
        /// match the enumerator ends, and the next Iteration returns false.
        /// </summary>
        public void LabelTo(string Labeltext)
        {
            CommandIterator = CommandStrings.GetEnumerator();
            while (CommandIterator.MoveNext() && (string)CommandIterator.Current != string.Format("Label:{0}", Labeltext))
            {
            }
        }

        /// <summary>
        /// Example: "Yes&gt;LabelYes" is stored as ["Yes", "LabelYes"].
        /// </summary>
        public void AddMenu(string menu)
        {
            Selects.Add(menu.Split(new char[]{'>'}, 2));
        }

        /// <summary>
        /// Returns the display text of entry seqNum. An index past the end returns an empty string,
        /// so a caller can read entries until it gets one.
        /// </summary>
        public string ReadMenu(int seqNum)
        {
            if (Selects.Count() <= seqNum)
            {
                return string.Empty;
            }

            return Selects[seqNum].First();
        }

        /// <summary>
        /// Jumps to the chosen entry's label before clearing, since the label is read from Selects.
        /// Clearing lets the next select block start with an empty list.
        /// </summary>
        public void ExectMenu(int seqNum)
        {
            LabelTo(Selects[seqNum].Last());
            Selects.Clear();
        }

        /// <summary>
        /// Action format is "kind&gt;TTT[stat]op number", where TTT is a three-character target and
        /// op is +, - or =. Example: "経験値&gt;CEO営業力+10" gives target CEO, stat 営業力, op +, val 10,
        /// and adds 10 to comp.Sales.Exp. Example: "所持金&gt;NPC-500" reads no stat and adds -500 to
        /// the NPC's money.
        /// </summary>
        public void ExectAction(string action)
        {
            string tempMsg;
            float orgVal = -1;
            float updVal = -1;

            string[] cmds = action.Split(new char[] { '>' }, 2);
            // An イベント action returns here with no effect and no log.
            if (cmds[0] == "イベント")
            {
                return;
            }

            // Only CEO, NPC, DIR and TRE change anything. Any other target just logs with the -1
            // placeholders.
            string target = cmds[1].Substring(0, 3).ToUpper();
            cmds[1] = cmds[1].Substring(3);


            string stat = string.Empty;
            if (cmds[0] == "経験値")
            {
                // Only 経験値 actions carry a stat name, read up to the first '+', '-' or '='. For
                // other kinds stat stays empty, so only 所持金 matches later.
                for (int i = 0; cmds[1].Substring(i, 1) != "+" && cmds[1].Substring(i, 1) != "-" && cmds[1].Substring(i, 1) != "="; i++)
                {
                    stat += cmds[1].Substring(i, 1);
                }
                cmds[1] = cmds[1].Substring(stat.Length);
            }
            string expr = cmds[1].Substring(0, 1);
            // The number after the operator is negated for '-', so both '+' and '-' add val, while
            // '=' assigns it directly.
            float val = float.Parse(cmds[1].Substring(1));
            if (expr == "-")
            {
                val *= -1;
            }

            // Log prefix; the values before and after the change are appended once the target is
            // processed.
            tempMsg = cmds[0] + ":" + target + ":" + stat + ":" + expr + ":" + val.ToString() + "->";

            Company comp = Company.Instance;

            // The CEO path writes Exp fields directly. The NPC path instead goes through Move*
            // methods with a delta.
            if (target == "CEO")
            {
                // 所持金 or 能力値変更
                if (cmds[0] == "所持金")
                {
                    orgVal = comp.Money;
                    if (expr == "=")
                    {
                        comp.Money = val;
                    }
                    else
                    {
                        comp.Money += val;
                    }
                    updVal = comp.Money;
                }
                else if (stat == "カリスマ")
                {
                    orgVal = comp.Charisma.Exp;
                    if (expr == "=")
                    {
                        comp.Charisma.Exp = val;
                    }
                    else
                    {
                        comp.Charisma.Exp += val;
                    }
                    updVal = comp.Charisma.Exp;
                }
                else if (stat == "営業力")
                {
                    orgVal = comp.Sales.Exp;
                    if (expr == "=")
                    {
                        comp.Sales.Exp = val;
                    }
                    else
                    {
                        comp.Sales.Exp += val;
                    }
                    updVal = comp.Sales.Exp;
                }
                else if (stat == "統率力")
                {
                    orgVal = comp.Leadership.Exp;
                    if (expr == "=")
                    {
                        comp.Leadership.Exp = val;
                    }
                    else
                    {
                        comp.Leadership.Exp += val;
                    }
                    updVal = comp.Leadership.Exp;
                }
                else if (stat == "技術力")
                {
                    orgVal = comp.Technology.Exp;
                    if (expr == "=")
                    {
                        comp.Technology.Exp = val;
                    }
                    else
                    {
                        comp.Technology.Exp += val;
                    }
                    updVal = comp.Technology.Exp;
                }
                
            }

            if (target == "NPC")
            {
                // An NPC target falls back to Applicant when no Npc is set; with neither, nothing
                // changes.
                NpcData npc = Npc;
                if (npc == null && Applicant != null)
                {
                    npc = Applicant;
                }

                if (npc != null)
                {
                    npcEffect(npc, cmds[0], stat, expr, val, out orgVal, out updVal, null);
                }
            }

            // DIR affects each direct subordinate of Npc in the company hierarchy. TRE also passes
            // each subordinate's own participants, so npcEffect recurses through the whole
            // subtree. The logged values come from the last NPC processed.
            if (target == "DIR" || target == "TRE")
            {
                if (Npc != null)
                {
                    HierarchyIndex directs = comp.GetHierarchyByNpc(Npc);

                    foreach(HierarchyIndex d in directs.Participant)
                    {
                        List<HierarchyIndex> participants = null;
                        if (target == "TRE")
                        {
                            participants = d.Participant;
                        }

                        npcEffect(d.Npc, cmds[0], stat, expr, val, out orgVal, out updVal, participants);
                    }
                }
            }


            Debug.Log(tempMsg + orgVal.ToString() + "/" + updVal.ToString());
        }

        /// <summary>
        /// Applies one money or stat change to npc, then recurses into participant, each child with
        /// its own Participant list. Stats change through Move* by a delta, so '=' becomes val -
        /// org: Sales.Exp 30 with "=50" calls MoveSales(20). The out values are overwritten by each
        /// recursive call. Favor can be changed only here, not on the CEO.
        /// </summary>
        private void npcEffect(NpcData npc, string cmd, string stat, string expr, float val, out float org, out float upd, List<HierarchyIndex> participant)
        {
            // Out parameters must be assigned; they stay 0 when neither money nor a known stat
            // matches.
            org = upd = 0;

            // 所持金 or 能力値変更
            if (cmd == "所持金")
            {
                org = npc.Money;
                if (expr == "=")
                {
                    npc.Money = val;
                }
                else
                {
                    npc.Money += val;
                }
                upd = npc.Money;
            }
            else if (stat == "カリスマ")
            {
                org = npc.Charisma.Exp;
                if (expr == "=")
                {
                    npc.MoveCharisma(val - org);
                }
                else
                {
                    npc.MoveCharisma(val);
                }
                upd = npc.Charisma.Exp;
            }
            else if (stat == "営業力")
            {
                org = npc.Sales.Exp;
                if (expr == "=")
                {
                    npc.MoveSales(val - org);
                }
                else
                {
                    npc.MoveSales(val);
                }
                upd = npc.Sales.Exp;
            }
            else if (stat == "統率力")
            {
                org = npc.Leadership.Exp;
                if (expr == "=")
                {
                    npc.MoveLeadership(val - org);
                }
                else
                {
                    npc.MoveLeadership(val);
                }
                upd = npc.Leadership.Exp;
            }
            else if (stat == "技術力")
            {
                org = npc.Technology.Exp;
                if (expr == "=")
                {
                    npc.MoveTechnology(val - org);
                }
                else
                {
                    npc.MoveTechnology(val);
                }
                upd = npc.Technology.Exp;
            }
            else if (stat == "好意度")
            {
                org = npc.Favor.Exp;

                if (expr == "=")
                {
                    npc.MoveFavor(val - org);
                }
                else
                {
                    npc.MoveFavor(val);
                }
                upd = npc.Favor.Exp;
            }

            if (participant != null)
            {
                foreach (var d in participant)
                {
                    npcEffect(d.Npc, cmd, stat, expr, val, out org, out upd, d.Participant);
                }
            }
        }

        // -----------------------------------------------------------------
        /// <summary>
        /// Exitコマンドに対応した戻り値を返す
        /// </summary>
        /// <param name="ret">シーン名</param>
        // -----------------------------------------------------------------
        public string ExitEvent(string ret)
        {
            // Tutorial returns are resolved here: TutorialEnd goes to World, and any other
            // Tutorial* goes to TutorialWorld. All other values are mapped by Company.EventExit.
            // When the result is GameEnd, the normal BGM is stopped if it is playing.
            string sceneName = string.Empty;

            if (ret.StartsWith("Tutorial"))
            {
                if (ret.Equals("TutorialEnd"))
                {
                    sceneName = "World";
                }
                else
                {
                    sceneName = "TutorialWorld";
                }
            }
            else
            {
                sceneName = Company.Instance.EventExit(ret);
            }

            if (sceneName == "GameEnd")
            {
                if (SoundManager.Instance.IsPlayBGM(BGM.NOMAL_BGM))
                {
                    SoundManager.Instance.StopBGM(BGM.NOMAL_BGM);
                }
            }
            return sceneName;
        }

        /// <summary>
        /// Replaces placeholders in Aug in place, in this order: global names, npc fields,
        /// applicant fields, then F. and S. variables. Placeholders with no source stay as literal
        /// text, and B. variables are never substituted. Example: with VarMap["F.count"] = 3,
        /// "${F.count}" becomes "3".
        /// </summary>
        private void ConvertMessage()
        {
            if (!Aug.Contains(VarPrefix))
            {
                return;
            }

            Aug = Aug.Replace("${Name}", Company.Instance.Name).Replace("${thirdParty}", ThirdPartyName);

            // npc placeholders are filled only when Npc is set. In an applicant event with no
            // referrer, ${npc.*} stays literal.
            if (Npc != null && Aug.Contains(VarPrefix + "npc."))
            {
                Aug = Aug.Replace("${npc.Name}", Npc.Name).Replace("${npc.Technology}", Npc.Technology.Lv.ToString()).Replace("${npc.Sales}", Npc.Sales.Lv.ToString()).Replace("${npc.Salary}", Npc.Salary.ToString()).Replace("${npc.Price}", Npc.Price.ToString()).Replace("${npc.RollName}", RollName.getName(Npc.Roll)).Replace("${npc.ContMonth}", Company.Instance.MyCalendar.PassMonth(Npc.PassDate).ToString()).Replace("${npc.PassDate}", Npc.PassDate.MessageString()).Replace("${npc.Characteristics}", Npc.getCharacteristicNames());
            }
            if (Applicant != null && Aug.Contains(VarPrefix + "applicant."))
            {
                Aug = Aug.Replace("${applicant.Name}", Applicant.Name).Replace("${applicant.Money}", Applicant.Money.ToString()).Replace("${applicant.Sales}", Applicant.Sales.Lv.ToString()).Replace("${applicant.Technology}", Applicant.Technology.Lv.ToString()).Replace("${applicant.Leadership}", Applicant.Leadership.Lv.ToString()).Replace("${applicant.Characteristics}", Applicant.getCharacteristicNames());
            }

            if (Aug.Contains(VarPrefix + "F."))
            {
                foreach (var v in VarMap.Where(e => e.Key.StartsWith("F.")))
                {
                    // The tripled brace in the interpolated string emits one literal '}', giving
                    // e.g. "${F.count}".
                    string varStr = $"{VarPrefix}{v.Key}}}";
                    if (Aug.Contains(varStr))
                    {
                        Aug = Aug.Replace(varStr, v.Value.ToString());
                    }
                }
            }

            if (Aug.Contains(VarPrefix + "S."))
            {
                foreach (var v in VarMap.Where(e => e.Key.StartsWith("S.")))
                {
                    string varStr = $"{VarPrefix}{v.Key}}}";
                    if (Aug.Contains(varStr))
                    {
                        Aug = Aug.Replace(varStr, (string)v.Value);
                    }
                }
            }
        }

        // -----------------------------------------------------------------
        /// <summary>
        /// if文の処理
        /// </summary>
        /// <returns>条件が満たされていれば文字列を戻す</returns>
        // -----------------------------------------------------------------
        private string ifAnalizer()
        {
            // Returns the command keyword when the condition holds and null otherwise. Aug is
            // rewritten only in the true case.
            string ret = null;
            // if文を解析
            string[] parts = Aug.Split(Delimiter, 3);
            // 条件を判定
            bool ifAugmentary = oneCondition(parts[0]);

            if (ifAugmentary)
            {
                ret = parts[1];
                Aug = parts[2];
            }

            return ret;
        }

        // -----------------------------------------------------------------
        /// <summary>
        /// 変数に値を代入する
        /// </summary>
        // -----------------------------------------------------------------
        private void variableSetter()
        {
            // 変数名と代入する処理部分で区切る
            string[] parts = Aug.Split(new char[] { '=' }, 2);

            // 変数格納用
            object value = null;
            // The first two characters of the name pick the type. Example: "F.gold=${npc.Money}*2"
            // stores the evaluated float under "F.gold". Nothing is trimmed, so spaces around '='
            // become part of the key or value.
            switch (parts[0].Substring(0, 2))
            {
                case "B.":// ブール型
                    {
                        value = oneCondition(parts[1]);
                        break;
                    }
                case "F.":// 浮動小数型
                    {
                        value = anaFormula(parts[1]);
                        break;
                    }
                case "S.":// 文字列
                    {
                        value = parts[1];
                        break;
                    }
                default: // それ以外の変数名は認めない
                    break;
            }

            // Setting an existing name overwrites it, and a B. variable stores the condition's
            // result at set time.
            if (VarMap.ContainsKey(parts[0]))
            {
                VarMap[parts[0]] = value;
            }
            else
            {
                VarMap.Add(parts[0], value);
            }
        }

        // -----------------------------------------------------------------
        /// <summary>
        /// 文字列を解析してブール値を取り出す
        /// </summary>
        // -----------------------------------------------------------------
        private bool oneCondition(string cnd)
        {
            bool result = false;
            bool not = false;
            string expr = cnd;
            // A leading '!' negates the whole condition, including a comparison: "!${F.a}>2" is
            // true when F.a <= 2.
            if (cnd[0] == '!')
            {
                not = true;
                expr = cnd.Substring(1);
            }

            // Split on any comparison operator. One part is a boolean token; two parts are a
            // numeric comparison. More parts, e.g. "a<b<c", leave result false before any
            // negation.
            string[] parts = expr.Split(CompareExprs, System.StringSplitOptions.None);
            if (parts.Length == 1)
            {
                result = ana2Bool(parts[0]);
            }
            else if (parts.Length == 2)
            {
                float f1 = anaFormula(parts[0]);
                float f2 = anaFormula(parts[1]);
                string compare = expr.Substring(parts[0].Length);
                // Two-character operators come first in CompareExprs, so ">=" is found before ">".
                // Example: "${npc.Favor}>=3" leaves ">=3" in compare and matches index 2.
                for (int i = 0; i < CompareExprs.Length; i++)
                {
                    if (compare.StartsWith(CompareExprs[i]))
                    {
                        switch (i)
                        {
                            case 0:
                                result = f1 == f2;
                                break;
                            case 1:
                                result = f1 != f2;
                                break;
                            case 2:
                                result = f1 >= f2;
                                break;
                            case 3:
                                result = f1 <= f2;
                                break;
                            case 4:
                                result = f1 > f2;
                                break;
                            case 5:
                                result = f1 < f2;
                                break;
                        }
                        break;
                    }
                }
            }

            if (not)
            {
                result = !result;
            }
            return result;
        }

        // -----------------------------------------------------------------
        /// <summary>
        /// 変数・条件文の解析で真偽値を取り出す
        /// </summary>
        /// <returns>真偽値</returns>
        // -----------------------------------------------------------------
        private bool ana2Bool(string item)
        {
            bool result = false;

            // "${npc.HasCharacteristic(X)}" extracts X by dropping the prefix and the closing
            // ")}", then tests it against Npc.Characteristic.
            if (item.StartsWith(BoolNpcHasChara))
            {
                int start = BoolNpcHasChara.Length;
                int length = item.Length - 2 - BoolNpcHasChara.Length;
                string chara = item.Substring(start, length);
                return Npc.Characteristic.Contains(chara);
            }

            if (item.Equals(BoolAppHasCharas))
            {
                return Applicant.Characteristic.Length > 0;
            }

            if (item.Equals(BoolNpcIsIzumi))
            {
                return Npc.IsIsumi();
            }

            // 変数を文字列として分離して値を確認
            if (item.StartsWith("${B."))
            {
                // "${B.flag}" becomes key "B.flag" by dropping "${" and "}". An unset variable
                // reads as false.
                string key = item.Substring(2, item.Length - 3);
                if (VarMap.ContainsKey(key))
                {
                    result = (bool)VarMap[key];
                }
            }
            else if (item.ToLower().Equals("true") || item.ToLower().Equals("false"))
            {
                // Literal true or false in any letter case; any other token yields false.
                result = bool.Parse(item.ToLower());
            }

            return result;
        }

        // -----------------------------------------------------------------
        /// <summary>
        /// 演算式を小数化する
        /// </summary>
        /// <param name="formula">演算式</param>
        /// <returns>演算結果</returns>
        // -----------------------------------------------------------------
        private float anaFormula(string formula)
        {
            // Evaluates strictly left to right with no precedence, alternating operand and
            // operator by the parity of iterator. Operands are a ${...} variable or an unsigned
            // integer. Example: Sales level 4 with "${npc.Sales}+2*3" gives 4, then 6, then 18. A
            // leading '-' works, because the first operand reads as 0: "-5" gives 0 - 5 = -5.
            float result = 0;
            int iterator = 0;
            char nextMark = '+';
            while (formula != string.Empty)
            {
                if (iterator % 2 == 0)
                {
                    float operand = 0;
                    if (formula.StartsWith(VarPrefix))
                    {
                        operand = ana2Float(ref formula);
                    }
                    else
                    {
                        while (formula.Length > 0 && char.IsDigit(formula[0]))
                        {
                            operand *= 10;
                            operand += (formula[0] - '0');
                            formula = formula.Substring(1);
                        }
                    }

                    switch (nextMark)
                    {
                        case '+':
                            result += operand;
                            break;
                        case '-':
                            result -= operand;
                            break;
                        case '*':
                            result *= operand;
                            break;
                        case '/':
                            // Division truncates toward zero to a whole number: "7/2" gives 3.
                            result = (int)(result / operand);
                            break;
                        // An unknown operator character discards the operand that follows it.
                        default:
                            break;
                    }
                }
                else
                {
                    nextMark = formula[0];
                    formula = formula.Substring(1);
                }
                iterator++;
            }
            return result;
        }

        // -----------------------------------------------------------------
        /// <summary>
        /// 数値が入っている変数表記から値を取り出して戻す
        /// </summary>
        // -----------------------------------------------------------------
        private float ana2Float(ref string item)
        {
            // Removes the matched placeholder from item, so anaFormula continues after it. A
            // ${F.name} with no stored value leaves item unchanged and returns 0.
            float result = 0;

            // 解析中の文字列から変数表記と一致するものを探して解析
            bool conv = false;
            // Each index in FloatVars matches a case number below. Adding or reordering entries
            // requires matching the switch.
            for (int i = 0; i < FloatVars.Length; i++)
            {
                if (item.StartsWith(FloatVars[i]))
                {
                    conv = true;
                    item = item.Substring(FloatVars[i].Length);

                    switch (i)
                    {
                        case 0:// Random
                            // The integer overload returns 0 to 99, so "${random}<30" holds about
                            // 30% of the time.
                            result = UnityEngine.Random.Range(0, 100);
                            break;
                        case 1:// Price
                            result = Npc.Price;
                            break;
                        case 2:// Technology
                            result = Npc.Technology.Lv;
                            break;
                        case 3:// Sales
                            result = Npc.Sales.Lv;
                            break;
                        case 4:// Charisma
                            result = Npc.Charisma.Lv;
                            break;
                        case 5:// Favor
                            result = Npc.Favor.Lv;
                            break;
                        case 6:// Status
                            result = (float)Npc.Status;
                            break;
                        case 7:// Roll
                            result = (float)Npc.Roll;
                            break;
                        case 8:// Salary
                            result = Npc.Salary;
                            break;
                        case 9:// HopeSalary
                            result = Npc.HopeSalary();
                            break;
                        case 10:// Cont月数
                            result = Company.Instance.MyCalendar.PassMonth(Npc.PassDate);
                            break;
                        case 11:// 直下部下数
                            result = Company.Instance.GetHierarchyByNpc(Npc).NumberDirect();
                            break;
                        case 12:// 配下部下数
                            result = Company.Instance.GetHierarchyByNpc(Npc).NumberHierarchy();
                            break;
                        case 13:// NPC所持金
                            result = Npc.Money;
                            break;
                        case 14:// 残業権
                            result = Company.Instance.MyCalendar.RestWork;
                            break;
                        case 15:// 回数券
                            result = Company.Instance.MyCalendar.Tickets + Company.Instance.MyCalendar.ChargedTickets;
                            break;
                        case 16: // 曜日
                            result = Company.Instance.MyCalendar.DayOfWeek;
                            break;
                        case 17: // CEOカリスマ
                            result = Company.Instance.Charisma.Lv;
                            break;
                    }
                    break;
                }
            }

            // 変数を文字列として分離して値を確認
            if (!conv && item.StartsWith("${F."))
            {
                // The key runs from after "${" to the first '}': "${F.gold}*2" gives key "F.gold"
                // and leaves "*2" to parse.
                string key = item.Substring(2, item.IndexOf('}') - 2);
                if (VarMap.ContainsKey(key))
                {
                    conv = true;
                    // F. values are always stored as float by variableSetter, so this cast
                    // matches.
                    result = (float)VarMap[key];
                    item = item.Substring(item.IndexOf('}')+1);
                }
            }
            return result;
        }

        /// <summary>
        /// A pending Trouble event takes priority and is consumed. Otherwise a roll of 0 to 3 gives
        /// one chance in four each for the Java quiz (roll 2) or the infra quiz (roll 3) while
        /// their counters are under the limits; any other case loads ChatAll01. Example: QuizJava 7
        /// loads "Quiz008", and QuizInfra 0 loads "Quiz501". It clears ThirdPartyName and Applicant
        /// so Start shows the NPC's name.
        /// </summary>
        public static void ChatAndQuiz(NpcData npc)
        {
            string path = "ChatAll01";
            if (npc.Trouble != string.Empty)
            {
                path = npc.Trouble;
                npc.Trouble = string.Empty;
            }
            else
            {
                int quizChance = UnityEngine.Random.Range(0, 4);
                switch (quizChance)
                {
                    case 2:
                        if (Company.Instance.QuizJava < 50)
                        {
                            path = $"Quiz{Company.Instance.QuizJava + 1:000}";
                        }
                        break;
                    case 3:
                        if (Company.Instance.QuizInfra < 51)
                        {
                            path = $"Quiz{Company.Instance.QuizInfra + 501:000}";
                        }
                        break;
                }
            }
            EventParser.EventDefined = Resources.Load(path) as TextAsset;
            EventParser.Npc = npc;
            EventParser.ThirdPartyName = string.Empty;
            EventParser.Applicant = null;
        }

        public static void TutorialSet(NpcData npc)
        {
            // Cycles through five scripts: a count of 5 wraps to 1, which loads "Tutorial01".
            TutorialNo++;
            if (TutorialNo > 5)
            {
                TutorialNo = 1;
            }

            string path = $"Tutorial{TutorialNo:00}";
            EventParser.EventDefined = Resources.Load(path) as TextAsset;
            EventParser.Npc = npc;
            EventParser.ThirdPartyName = string.Empty;
            EventParser.Applicant = null;
        }

        public static void ClerkSet(NpcData npc)
        {
            // The constant 1 formatted with "00" always loads "Clerk01".
            string path = $"Clerk{1:00}";
            EventParser.EventDefined = Resources.Load(path) as TextAsset;
            EventParser.Npc = npc;
            EventParser.ThirdPartyName = string.Empty;
            EventParser.Applicant = null;
        }
    }
}
