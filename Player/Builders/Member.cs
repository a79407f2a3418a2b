/*
 * Builds the Member scene: a paged staff list with search and change popups, plus a detail panel
 * for one person. The list uses one row template copied three times, five page buttons, and two
 * change popups under a shared backdrop. The detail panel repeats the role and pay popups and adds
 * a work-state popup. RollPopup serves both the list and the detail panel, so both owners need
 * methods with the names it wires. Each popup and panel is created inactive or with its canvas
 * disabled, waiting for the handlers on CharacterDeploy or CharacterDetail.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.Define;
using Scenes.Member;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Builders
{
    /// <summary>The Member scene: the staff list (CharacterDeploy) with three rows made from the row
    /// template, its role and pay popups and search panel, and the detail panel (CharacterDetail) on
    /// its own canvas, hidden until a row is opened in Parameters mode.</summary>
    static class MemberScene
    {
        /// <summary>
        /// Typed wrapper that casts the SceneKit result, so callers skip the typeof and the cast.
        /// </summary>
        static T Part<T>(string name, Transform parent) where T : Object => (T)SceneKit.Part(typeof(T), name, parent);

        static Toggle Radio(string name, Transform parent, ToggleGroup group)
        {
            // Adding the toggle to the group makes it one of a set in which at most one is on.
            var r = Part<Toggle>(name, parent);
            r.group = group;
            return r;
        }

        /// <summary>The role popup that the list and the detail panel both hold: four radios in one group,
        /// the superior list, OK and close, wired to the owner's methods of the same names.</summary>
        static (Toggle none, Toggle leader, Toggle manager, Toggle director, Dropdown superiors) RollPopup(Transform roll, MonoBehaviour owner)
        {
            var group = roll.gameObject.AddComponent<ToggleGroup>();
            // The radios keep the order of these names, and the returned tuple relies on it: index
            // 0 is None and index 3 is Director.
            var radios = new[] { "NoneRadio", "LeaderRadio", "ManagerRadio", "DirectorRadio" }.Select(n => Radio(n, roll, group)).ToArray();
            foreach (var r in radios)
                On(r.onValueChanged, owner, nameof(CharacterDeploy.OnValueChangeRoll));
            var superiors = Part<Dropdown>("SuperiorList", roll);
            Button("RollOk", roll, owner, nameof(CharacterDeploy.ExecuteChangeRoll));
            Button("RollClose", roll, owner, nameof(CharacterDeploy.SubRollClose));
            return (radios[0], radios[1], radios[2], radios[3], superiors);
        }

        /// <summary>The row template: the name on its button (opening the row), then four label/value pairs.</summary>
        static GameObject Row(Transform prefabs)
        {
            var row = Obj("Character", prefabs);
            var view = row.AddComponent<CharacterView>();
            // The name text sits under the view button, so tapping the name opens the row.
            var open = Button("ViewButton", row.transform, view, nameof(CharacterView.View));
            view.NameText = Part<Text>("NameText", open.transform);
            view.CharismaLabel = Part<Text>("CharismaLabel", row.transform);
            view.CharismaText = Part<Text>("CharismaText", row.transform);
            view.LeadershipLabel = Part<Text>("LeadershipLabel", row.transform);
            view.LeadershipText = Part<Text>("LeadershipText", row.transform);
            view.TechnologyLabel = Part<Text>("TechnologyLabel", row.transform);
            view.TechnologyText = Part<Text>("TechnologyText", row.transform);
            view.SalesLabel = Part<Text>("SalesLabel", row.transform);
            view.SalesText = Part<Text>("SalesText", row.transform);
            return row;
        }

        [SceneBuilder("Member")]
        static void Build()
        {
            var root = Obj("Member");
            root.AddComponent<Canvas>();
            var deploy = root.AddComponent<CharacterDeploy>();
            var t = root.transform;

            deploy.NumberText = Part<Text>("NumberText", t);
            var mode = Button("ModeButton", t, deploy, nameof(CharacterDeploy.ChangeDisplayMode));
            deploy.ModeLabel = Part<Text>("ModeLabel", mode.transform);
            Button("SearchButton", t, deploy, nameof(CharacterDeploy.OpenSearch));
            deploy.SearchLogImage = Obj("SearchLogImage", t, false);
            deploy.SearchLogText = Part<Text>("SearchLogText", deploy.SearchLogImage.transform);

            // The template lives under the scene's prefab holder, and the list shows copies of it.
            var row = Row(Prefabs("Member"));
            deploy.CharacterInfoObject = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // Each copy becomes a child of the list root and is renamed Character1 to
                // Character3, so the copies can be told apart by name.
                deploy.CharacterInfoObject[i] = Object.Instantiate(row, t);
                deploy.CharacterInfoObject[i].name = "Character" + (i + 1);
            }

            deploy.Forwards = Button("Forwards", t, deploy, nameof(CharacterDeploy.ForwardPage));
            // The page buttons and their texts are parallel arrays of five: PageText[i] is the
            // label of PageNumber[i].
            deploy.PageNumber = new Button[5];
            deploy.PageText = new Text[5];
            for (int i = 0; i < 5; i++)
            {
                // Each page button passes its zero-based slot index to ChangePage: the first
                // button passes 0 and the fifth passes 4.
                deploy.PageNumber[i] = Button("PageNumber" + (i + 1), t, deploy, nameof(CharacterDeploy.ChangePage), i);
                // The label is looked up under its own button, so each of the five buttons gets
                // its own text.
                deploy.PageText[i] = Part<Text>("PageText", deploy.PageNumber[i].transform);
            }
            deploy.Backwards = Button("Backwards", t, deploy, nameof(CharacterDeploy.BackwardPage));

            // Role popup (Position mode) and pay popup (Payment mode) share the ChangePopUp backdrop.
            deploy.ChangePopUp = Obj("ChangePopUp", t, false);
            // Both change popups are children of this backdrop and start hidden.
            var popup = deploy.ChangePopUp.transform;
            deploy.RollPopup = Obj("RollPopup", popup, false);
            (deploy.NoneRadio, deploy.LeaderRadio, deploy.ManagerRadio, deploy.DirectorRadio, deploy.SuperiorList) = RollPopup(deploy.RollPopup.transform, deploy);

            deploy.SalaryBonusPopup = Obj("SalaryBonusPopup", popup, false);
            var sb = deploy.SalaryBonusPopup.transform;
            deploy.SalaryInput = Part<InputField>("SalaryInput", sb);
            // The field's text component is kept alongside the field itself.
            deploy.SalaryText = deploy.SalaryInput.textComponent;
            // All eight step buttons call ChangeAmountButton, each with a distinct value. The
            // salary buttons pass the plain step (1, 10, -1, -10), and the bonus buttons pass that
            // step plus 1000 (1001, 1010, 999, 990).
            deploy.UpOneSalary = Button("UpOneSalary", sb, deploy, nameof(CharacterDeploy.ChangeAmountButton), 1);
            deploy.UpTenSalary = Button("UpTenSalary", sb, deploy, nameof(CharacterDeploy.ChangeAmountButton), 10);
            deploy.DnOneSalary = Button("DnOneSalary", sb, deploy, nameof(CharacterDeploy.ChangeAmountButton), -1);
            deploy.DnTenSalary = Button("DnTenSalary", sb, deploy, nameof(CharacterDeploy.ChangeAmountButton), -10);
            deploy.BonusInput = Part<InputField>("BonusInput", sb);
            deploy.BonusText = deploy.BonusInput.textComponent;
            deploy.UpOneBonus = Button("UpOneBonus", sb, deploy, nameof(CharacterDeploy.ChangeAmountButton), 1001);
            deploy.UpTenBonus = Button("UpTenBonus", sb, deploy, nameof(CharacterDeploy.ChangeAmountButton), 1010);
            deploy.DnOneBonus = Button("DnOneBonus", sb, deploy, nameof(CharacterDeploy.ChangeAmountButton), 999);
            deploy.DnTenBonus = Button("DnTenBonus", sb, deploy, nameof(CharacterDeploy.ChangeAmountButton), 990);
            deploy.ErrorMessage = Part<Text>("ErrorMessage", sb);
            Button("SBOk", sb, deploy, nameof(CharacterDeploy.ExecuteChangeSB));
            Button("SBClose", sb, deploy, nameof(CharacterDeploy.SubSBClose));

            deploy.SearchImage = Obj("SearchImage", t, false);
            var s = deploy.SearchImage.transform;
            deploy.RollSpecify = Part<Dropdown>("RollSpecify", s);
            // The six options appear in this order, with the last three taken from RollName, so a
            // dropdown index maps to a position in this list.
            deploy.RollSpecify.AddOptions(new List<string> { "-選択なし-", "なし", "あり",
                RollName.getName(RollType.Leader), RollName.getName(RollType.Manager), RollName.getName(RollType.Director) });
            deploy.SuperiorSpecify = Part<Dropdown>("SuperiorSpecify", s);
            deploy.PriceMin = Part<TMP_InputField>("PriceMin", s);
            deploy.PriceMax = Part<TMP_InputField>("PriceMax", s);
            deploy.SalaryMin = Part<TMP_InputField>("SalaryMin", s);
            deploy.SalaryMax = Part<TMP_InputField>("SalaryMax", s);
            deploy.BonusMin = Part<TMP_InputField>("BonusMin", s);
            deploy.BonusMax = Part<TMP_InputField>("BonusMax", s);
            deploy.SalaryLesser = Part<Toggle>("SalaryLesser", s);
            deploy.BonusLesser = Part<Toggle>("BonusLesser", s);
            // Toggle order follows these names: index 0 is leadership and index 4 is credit.
            deploy.ParamSpecifies = new[] { "ParamLeadership", "ParamTechnology", "ParamSales", "ParamFavor", "ParamCredit" }
                .Select(n => Part<Toggle>(n, s)).ToArray();
            deploy.LevelSupecify = Part<TMP_InputField>("LevelSupecify", s);
            // Index 0 is the above toggle and index 1 the below toggle.
            deploy.DirectionScpcifies = new[] { Part<Toggle>("DirectionAbove", s), Part<Toggle>("DirectionBelow", s) };
            Button("SearchExecute", s, deploy, nameof(CharacterDeploy.ExecuteSearch));
            Button("SearchClear", s, deploy, nameof(CharacterDeploy.ClearSearch));
            Button("SearchClose", s, deploy, nameof(CharacterDeploy.CloseSearch));

            // The detail panel is built under the list root after the list, so it lives in the
            // same scene.
            BuildDetail(t);
        }

        /// <summary>The detail panel: its canvas is off until CharacterView.View turns it on.</summary>
        static void BuildDetail(Transform parent)
        {
            var go = Obj("CharacterDetail", parent);
            // The canvas starts disabled rather than the object inactive, so the CharacterDetail
            // object stays active while nothing is drawn.
            go.AddComponent<Canvas>().enabled = false;
            var detail = go.AddComponent<CharacterDetail>();
            var t = go.transform;

            detail.ChangePopUp = Obj("ChangePopUp", t, false);
            var popup = detail.ChangePopUp.transform;
            detail.RollPopup = Obj("RollPopup", popup, false);
            (detail.NoneRadio, detail.LeaderRadio, detail.ManagerRadio, detail.DirectorRadio, detail.SuperiorList) = RollPopup(detail.RollPopup.transform, detail);

            detail.State = Obj("State", popup, false);
            var state = detail.State.transform;
            // The work-state radios get their own group, separate from the role radios, so one
            // choice in each set can be on.
            var states = state.gameObject.AddComponent<ToggleGroup>();
            detail.LearnRadio = Radio("LearnRadio", state, states);
            detail.SalesRadio = Radio("SalesRadio", state, states);
            detail.WorkRadio = Radio("WorkRadio", state, states);
            Button("StateOk", state, detail, nameof(CharacterDetail.ExecuteChangeState));
            Button("StateClose", state, detail, nameof(CharacterDetail.SubStatusClose));

            detail.SalaryBonusPopup = Obj("SalaryBonusPopup", popup, false);
            var sb = detail.SalaryBonusPopup.transform;
            detail.SBTitleText = Part<Text>("SBTitleText", sb);
            detail.SBTitleText.text = "給与変更";
            detail.SBInput = Part<InputField>("SBInput", sb);
            detail.SBText = detail.SBInput.textComponent;
            // Here the step buttons pass only the signed step (±1, ±10), because this popup has a
            // single input rather than separate salary and bonus fields.
            detail.UpOne = Button("UpOne", sb, detail, nameof(CharacterDetail.ChangeAmountButton), 1);
            detail.UpTen = Button("UpTen", sb, detail, nameof(CharacterDetail.ChangeAmountButton), 10);
            detail.DnOne = Button("DnOne", sb, detail, nameof(CharacterDetail.ChangeAmountButton), -1);
            detail.DnTen = Button("DnTen", sb, detail, nameof(CharacterDetail.ChangeAmountButton), -10);
            detail.ErrorMessage = Part<Text>("ErrorMessage", sb);
            Button("SBOk", sb, detail, nameof(CharacterDetail.ExecuteSBChange));
            Button("SBClose", sb, detail, nameof(CharacterDetail.SubSBClose));

            Fill(detail);
            Button("RollButton", t, detail, nameof(CharacterDetail.ChangeRoll));
            Button("StateButton", t, detail, nameof(CharacterDetail.ChangeState));
            Button("SalaryButton", t, detail, nameof(CharacterDetail.ChangeSalary));
            Button("BonusButton", t, detail, nameof(CharacterDetail.ChangeBonus));
            Button("DismissButton", t, detail, nameof(CharacterDetail.Dismiss));
            Button("CloseButton", t, detail, nameof(CharacterDetail.Close));
        }
    }
}
