/*
 * Builds the company-menu scenes in code: the detail screen with its two hidden dialogs, the org
 * tree with its row template, and the recruit screen. Each builder creates the screen's component,
 * then attaches labels, buttons and event hooks to that component by method name. The handler
 * names go through nameof, so renaming a handler breaks the build instead of silently unhooking a
 * button. Dialog is shared by the two detail dialogs and leaves each one hidden once it is filled.
 */
using Scenes.CompanyInfo;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Builders
{
    /// <summary>The company menu's screens: company detail with its ad and buy dialogs, the org tree, the
    /// recruit settings.</summary>
    static class CompanyScenes
    {
        /// <summary>Moves the texts into a dialog and adds its buttons.</summary>
        static void Dialog(GameObject dialog, CompanyDetail d, Text[] texts, params string[] buttons)
        {
            // SetParent with worldPositionStays false keeps each text's local layout relative to
            // the dialog rather than its old world position.
            foreach (var t in texts) t.transform.SetParent(dialog.transform, false);
            // Buttons arrive as name/method pairs, so the loop steps by 2. The buy dialog's six
            // strings give three buttons at i = 0, 2 and 4, and an odd count would read past the
            // end of the array.
            for (int i = 0; i < buttons.Length; i += 2) Button(buttons[i], dialog.transform, d, buttons[i + 1]);
            // The dialog is hidden only after it is filled, so it starts closed.
            dialog.SetActive(false);
        }

        [SceneBuilder("CompanyDetail")]
        static void BuildDetail()
        {
            var d = Make<CompanyDetail>("CompanyDetail");
            d.CharismaLabel.text = "カリスマ";
            d.LeadershipLabel.text = "統率";
            d.TechnologyLabel.text = "技術";
            d.SalesLabel.text = "営業";
            On(d.TestAdThroughToggle.onValueChanged, d, nameof(CompanyDetail.OnChangedTestAdTrough));
            d.AdViewButton.OnClick(d, nameof(CompanyDetail.AdViewClick));
            d.ChargeButton.OnClick(d, nameof(CompanyDetail.BuyClick));
            Dialog(d.BuyImage, d, new[] { d.BuyTicketNum, d.BuyChargedTicketNum },
                "BuyExecuteButton", nameof(CompanyDetail.BuyExecute), "BuyCloseButton", nameof(CompanyDetail.BuyClose),
                "CommerceLink", nameof(CompanyDetail.CommerceUrl));
            Dialog(d.AdViewImage, d, new[] { d.AdViewTicketNum, d.AdViewChargedTicketNum },
                "AdViewExecuteButton", nameof(CompanyDetail.AdViewExecute), "AdViewCloseButton", nameof(CompanyDetail.AdViewClose));
        }

        /// <summary>A row: its bar colour, the open/close button holding the arrow, then name, count and
        /// relation mark, in the order OrgTree reads the texts.</summary>
        static GameObject NpcBar(Transform prefabs, OrgTree tree)
        {
            var bar = Obj("NpcBar", prefabs);
            bar.AddComponent<Image>().color = new Color(0.3f, 0.45f, 0.6f);
            var sub = bar.AddComponent<SubTree>();
            // The open button carries two click handlers: the row's own SubTree.OnClick, and then
            // the tree's OpenButton.
            var open = Button("OpenButton", bar.transform, sub, nameof(SubTree.OnClick));
            open.OnClick(tree, nameof(OrgTree.OpenButton));
            Make<Text>("OpenClose", open.transform);
            Make<Text>("NameText", bar.transform);
            Make<Text>("CountText", bar.transform);
            Make<Text>("RelationMark", bar.transform);
            return bar;
        }

        [SceneBuilder("OrgTree")]
        static void BuildOrgTree()
        {
            var prefabs = Prefabs("OrgTree");
            var tree = Obj("OrgTree").AddComponent<OrgTree>();
            tree.ScrollContent = (RectTransform)Part(typeof(RectTransform), "ScrollContent", tree.transform);
            tree.NpcBar = NpcBar(prefabs, tree);
            // The container is kept under the prefabs holder as a template, and only its
            // GameObject is stored.
            tree.Container = ((RectTransform)Part(typeof(RectTransform), "Container", prefabs)).gameObject;
        }

        [SceneBuilder("RecruitDetail")]
        static void BuildRecruit()
        {
            var r = Make<RecruitDetail>("RecruitDetail");
            var group = r.gameObject.AddComponent<ToggleGroup>();
            // Putting the three toggles in one group makes them exclusive: turning one on turns
            // the others off.
            foreach (var t in new[] { r.WelcomeToggle, r.PermitToggle, r.CannotToggle }) t.group = group;
            Button("ApplyButton", r.transform, r, nameof(RecruitDetail.ExecuteRecruitChange));
            Button("CloseButton", r.transform, r, nameof(RecruitDetail.MenuClose));
        }
    }
}
