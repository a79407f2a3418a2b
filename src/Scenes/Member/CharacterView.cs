/*
 * Fills one row of a character list with a character's name and four label/value pairs, picking
 * the figures to show from Mode. It also opens a matching detail or edit screen when the row is
 * chosen. DisplayByMode reads Npc and the Company singleton, and must be called again after Npc or
 * Mode changes. A null Npc hides the row. View passes Npc, and in position and payment mode also
 * Index, to the first CharacterDetail or CharacterDeploy found in the scene.
 */
using GameCore.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Member
{
    public class CharacterView : MonoBehaviour
    {
        /// <summary>
        /// 表示モード
        /// </summary>
        public DisplayMode Mode = DisplayMode.Parameters;

        /// <summary>
        /// リスト上のインデックス
        /// </summary>
        public int Index;

        /// <summary>
        /// 二個目のラベル
        /// </summary>
        public Text CharismaLabel;

        /// <summary>
        /// 三個目のラベル
        /// </summary>
        public Text LeadershipLabel;

        /// <summary>
        /// 四個目のラベル
        /// </summary>
        public Text TechnologyLabel;

        /// <summary>
        /// 五個目のラベル
        /// </summary>
        public Text SalesLabel;

        /// <summary>
        /// 二個目のラベルのテキスト
        /// </summary>
        public Text CharismaText;

        /// <summary>
        /// 三個目のラベルのテキスト
        /// </summary>
        public Text LeadershipText;

        /// <summary>
        /// 四個目のラベルのテキスト
        /// </summary>
        public Text TechnologyText;

        /// <summary>
        /// 五個目のラベルのテキスト
        /// </summary>
        public Text SalesText;

        /// <summary>
        /// 名前のテキスト
        /// </summary>
        public Text NameText;

        /// <summary>
        /// 表示するキャラクタ
        /// </summary>
        public NpcData Npc;


        /// <summary>
        /// 表示モードに応じて表示を更新する
        /// </summary>
        public void DisplayByMode()
        {
            // A null Npc hides the whole row and returns before any text is touched, so an empty
            // slot keeps whatever texts it last showed.
            if(Npc == null)
            {
                gameObject.SetActive(false);
                return;
            }
            // Re-activates the row, since an earlier call with no character may have hidden it.
            gameObject.SetActive(true);

            NameText.text = Npc.Name;
            // CharismaText and SalesText first take LeadershipText's color, so a tint from an
            // earlier call does not stay on a reused row (the status tint below, or red for
            // negative money).
            SalesText.color = LeadershipText.color;
            CharismaText.color = LeadershipText.color;

            switch (Mode)
            {
                case DisplayMode.Parameters:
                    // Working characters show their price; every other status shows its name
                    // instead, with one tint for Educate and another for all remaining statuses.
                    if (Npc.Status == GameCore.Define.StatusType.Work)
                    {
                        // 仕事中なら単価
                        CharismaLabel.text = "単価";
                        CharismaText.text = Npc.Price.ToString();
                    }
                    else
                    {
                        // 仕事中でなければ状態
                        CharismaLabel.text = "状態";
                        CharismaText.text = GameCore.Define.StatusName.getName(Npc.Status);
                        //見習いなら色設定
                        if (Npc.Status == GameCore.Define.StatusType.Educate)
                        {
                            CharismaText.color = new Color(24f / 256f, 77f / 256f, 59f / 256f);
                        }
                        else
                        {
                            CharismaText.color = new Color(128f / 256f, 55f / 256f, 0f / 256f);
                        }
                    }

                    // 各能力を表示
                    if (!Company.Instance.IsbnMode)
                    {
                        // Normal display uses fixed ability names as labels and each level as the
                        // value.
                        LeadershipLabel.text = "統率力";
                        LeadershipText.text = Npc.Leadership.Lv.ToString();

                        TechnologyLabel.text = "技術力";
                        TechnologyText.text = Npc.Technology.Lv.ToString();

                        SalesLabel.text = "営業力";
                        SalesText.text = Npc.Sales.Lv.ToString();
                    }
                    else
                    {
                        // With IsbnMode on, the label holds the level followed by a dash and the
                        // value holds NextLvReq; Leadership Lv 3 shows the label "3-" and the
                        // amount required for the next level.
                        LeadershipLabel.text = Npc.Leadership.Lv.ToString() + "-";
                        LeadershipText.text = Npc.Leadership.NextLvReq.ToString();

                        TechnologyLabel.text = Npc.Technology.Lv.ToString() + "-";
                        TechnologyText.text = Npc.Technology.NextLvReq.ToString();

                        SalesLabel.text = Npc.Sales.Lv.ToString() + "-";
                        SalesText.text = Npc.Sales.NextLvReq.ToString();
                    }
                    break;
                case DisplayMode.Position:
                    CharismaLabel.text = "上長";
                    // An empty Guid means there is no superior and shows "なし"; any other ID is
                    // looked up in Company.Instance.Npcs to show that character's name.
                    if (Npc.ParrentID == System.Guid.Empty)
                    {
                        CharismaText.text = "なし";
                    }
                    else
                    {
                        CharismaText.text = Company.Instance.Npcs[Npc.ParrentID].Name;
                    }

                    LeadershipLabel.text = "役職";
                    LeadershipText.text = GameCore.Define.RollName.getName(Npc.Roll);

                    TechnologyLabel.text = "統率力";
                    TechnologyText.text = Npc.Leadership.Lv.ToString();

                    // Favor follows the same IsbnMode rule as the abilities in parameter mode.
                    if (!Company.Instance.IsbnMode)
                    {
                        SalesLabel.text = "好意度";
                        SalesText.text = Npc.Favor.Lv.ToString();
                    }
                    else
                    {
                        SalesLabel.text = Npc.Favor.Lv.ToString() + "-";
                        SalesText.text = Npc.Favor.NextLvReq.ToString();
                    }
                    break;
                case DisplayMode.Payment:
                    CharismaLabel.text = "単価";
                    CharismaText.text = Npc.Price.ToString();

                    LeadershipLabel.text = "給与";
                    LeadershipText.text = Npc.Salary.ToString();

                    TechnologyLabel.text = "賞与";
                    TechnologyText.text = Npc.Bonus.ToString();

                    SalesLabel.text = "所持金";
                    SalesText.text = Npc.Money.ToString();
                    // 所持金が０未満なら赤く表示
                    if (Npc.Money < 0)
                    {
                        // Red is set only when Money is below zero; the reset near the top
                        // restores the normal color on the next call.
                        SalesText.color = Color.red;
                    }

                    break;
            }

        }

        /// <summary>
        /// 詳細画面を表示
        /// </summary>
        public void View()
        {
            // Dispatches on the same Mode used for display, so the screen opened matches what the
            // row shows.
            switch (Mode)
            {
                case DisplayMode.Parameters:
                    var detail = FindObjectOfType<CharacterDetail>();
                    // If the scene has no CharacterDetail, choosing the row in parameter mode does
                    // nothing.
                    if(detail == null)
                    {
                        break;
                    }
                    detail.View(Npc, this);
                    break;
                case DisplayMode.Position:
                    // Npc and Index are assigned before ChangeRoll, so the deploy screen works on
                    // this row's character; payment mode does the same before ChangeSalaryBonus on
                    // a CharacterDeploy.
                    var deploy = FindObjectOfType<CharacterDeploy>();
                    deploy.Npc = Npc;
                    deploy.Index = Index;
                    deploy.ChangeRoll();
                    break;
                case DisplayMode.Payment:
                    var salaryBonus = FindObjectOfType<CharacterDeploy>();
                    salaryBonus.Npc = Npc;
                    salaryBonus.Index = Index;
                    salaryBonus.ChangeSalaryBonus();
                    break;
            }


        }
    }
}
