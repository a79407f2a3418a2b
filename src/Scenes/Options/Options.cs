/*
 * Runs the options screen. Two scrollbars set BGM and SE volume, which are saved to PlayerPrefs
 * when the screen is destroyed. Three save and three load slots use Slot1.bin to Slot3.bin in the
 * persistent data folder, and a reset deletes the main save and returns to the title. Start fills
 * slotFile, which every slot method indexes, and SlotDisplay both draws a slot and reports whether
 * it holds valid data, so the save and load screens share it. Each save write spends one ticket,
 * free Tickets before ChargedTickets, and the save controls are disabled once both counts are
 * zero.
 */
using System.IO;
using GameCore.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util.Sounds;
using Util.Singleton;

namespace Scenes.Options
{
    /// <summary>
    /// オプション
    /// </summary>
    public class Options : MonoBehaviour
    {
        // BGM変更メーター
        public Scrollbar BGMMeter;
        // SE変更メーター
        public Scrollbar SEMeter;
        // 音量変更有無
        private bool? isChangeVolumn;
        // BGM音量値
        private float? bgmVolumeValue;
        // SE音量値
        private float? seVolumeValue;

        // SAVE画面
        public GameObject SaveCanvas;
        // SAVEスロット
        public GameObject[] SaveSlots;
        // SAVE確認画面
        public GameObject SaveConfirm;
        // 上書きするスロット
        private int slotIndex;
        // save用スロット
        private FileInfo[] slotFile = new FileInfo[3];
        // スロット番号（全角）
        private static string SlotNoWide = "１２３";
        /// <summary>
        /// Confirmation text that SaveSlotButton fills in before an occupied slot is overwritten.
        /// </summary>
        public Text SaveHeadsup;
        /// <summary>
        /// Load screen root, shown by LoadButton and hidden by LoadCancel.
        /// </summary>
        public GameObject LoadCanvas;
        /// <summary>
        /// Opens the save screen. It is interactable only while at least one free or charged ticket
        /// remains, which Start checks and SaveClose checks again.
        /// </summary>
        public Button SaveDialogButton;

        // LOAD画面
        // LOADスロット
        public GameObject[] LoadSlots;
        // LOAD確認
        public GameObject LoadConfirm;
        // LOAD確認ヘッドアップテキスト
        public Text LoadHeadsup;
        // RESET確認
        public GameObject ResetConfirm;

        /// <summary>
        /// BGM、SE音量コール
        /// </summary>
        void Start()
        {
            // Slot i maps to the file Slot{i+1}.bin, so index 0 is Slot1.bin. The count of 3
            // matches slotFile, SlotNoWide and the save and load loops.
            for (int i = 0; i < 3; i++)
            {
                var savePath = Path.Combine(Application.persistentDataPath, $"Slot{i+1}.bin");
                slotFile[i] = new FileInfo(savePath);
            }
            // A ticket of either kind allows saving. With both counts at zero, the save dialog
            // cannot be opened.
            if ((GameCore.Data.Company.Instance.MyCalendar.Tickets > 0) || (GameCore.Data.Company.Instance.MyCalendar.ChargedTickets > 0))
            {
                SaveDialogButton.interactable = true;
            }else{
                SaveDialogButton.interactable = false;
            }

            // 音量取得
            BGMMeter.value = SoundManager.Instance.BGMVolume;
            SEMeter.value = SoundManager.Instance.SEVolume;
            // The volume flag stays null until here, so ChangeBGMVolume and ChangeSEVolume ignore
            // any call made before this point, such as one caused by assigning the meter values
            // above. From here on, false means the screen is open but nothing has changed yet.
            this.isChangeVolumn = false;

            // The sound effect plays only when SoundManager already holds it, and the same guard
            // comes before every PlaySE in this class.
            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
        }

        /// <summary>
        /// BGM音量変更コール
        /// </summary>
        public void ChangeBGMVolume(float volume)
        {
            // Null means Start has not finished. Only later calls change the volume and mark it to
            // be saved.
            if (this.isChangeVolumn != null)
            {
                SoundManager.Instance.BGMVolume = volume;
                this.bgmVolumeValue = volume;
                this.isChangeVolumn = true;
            }
        }

        /// <summary>
        /// SE音量変更コール
        /// </summary>
        public void ChangeSEVolume(float volume)
        {
            if (this.isChangeVolumn != null)
            {
                SoundManager.Instance.SEVolume = volume;
                this.seVolumeValue = volume;
                this.isChangeVolumn = true;
            }
        }

        /// <summary>
        /// オプション画面終了時
        /// </summary>
        void OnDestroy()
        {
            // Only a change made after Start is written, and each value is written only if its own
            // slider moved, so an untouched setting keeps its stored value. CompanyInit reads
            // these same keys back on the title screen.
            if (this.isChangeVolumn == true)
            {
                // BGM, SE音量変更時、設定保存
                if (this.bgmVolumeValue != null)
                {
                    PlayerPrefs.SetFloat("BGMVolume", this.bgmVolumeValue ?? 0f);
                }
                if (this.seVolumeValue != null)
                {
                    PlayerPrefs.SetFloat("SEVolume", this.seVolumeValue ?? 0f);
                }
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// ゲームセーブ画面表示
        /// </summary>
        public void SaveButton()
        {
            // Every slot is redrawn from disk each time the save screen opens. The return value is
            // ignored here, so empty save slots stay selectable.
            for (int k = 0; k < 3; k++)
            {
                this.SlotDisplay(k, this.slotFile[k], this.SaveSlots[k]);
            }

            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }

            SaveCanvas.SetActive(true);
        }

        /// <summary>
        /// セーブ/ロードスロットに表示するデータの設定
        /// </summary>
        /// <param name="no">スロット番号</param>
        /// <param name="file">FileInfo.</param>
        /// <param name="slot">スロットGameObject</param>
        private bool SlotDisplay(int no, FileInfo file, GameObject slot)
        {
            bool isEnabled = true;
            Company data = null;
            SaveDataDetail slotDetail = slot.GetComponent<SaveDataDetail>();
            // Picks the full-width digit for the slot: no = 1 gives スロット２, and a no outside 0 to 2
            // throws.
            var slotNoStr = "スロット" + SlotNoWide.Substring(no, 1);

            if (file.Exists)
            {
                data = XNodeSelalizer.ReadFrom<Company>(file);
                // SaveExecute stamps each file with its slot index plus one. A file whose stamp
                // does not match its position, for example Slot2.bin holding SlotNo 3, is deleted
                // and the slot is shown as empty.
                if (data.SlotNo != no + 1)
                {
                    file.Delete();
                    // FileInfo caches the file's state, so a fresh instance is stored to make
                    // later Exists checks see the deletion.
                    this.slotFile[no] = new FileInfo(this.slotFile[no].FullName);
                    data = null;
                }
            }
            if (data != null)
            {
                //  保存データ詳細
                slotDetail.ExistImage.SetActive(true);
                slotDetail.NoneImage.SetActive(false);
                slotDetail.SlotNo[0].text = slotNoStr;
                slotDetail.ExistTexts[0].text = file.LastWriteTime.ToLongDateString() + " " + file.LastWriteTime.ToShortTimeString();
                slotDetail.ExistTexts[1].text = "社長：" + data.Name;
                slotDetail.ExistTexts[2].text = data.CompanyName;
                slotDetail.ExistTexts[3].text = data.MyCalendar.MessageString();
                slotDetail.ExistTexts[4].text = "社員数" + data.Npcs.Count.ToString() + "人";
                slotDetail.ExistTexts[5].text = "所持金" + data.Money.ToString() + "万";
            }
            else
            {
                slotDetail.ExistImage.SetActive(false);
                slotDetail.NoneImage.SetActive(true);
                slotDetail.SlotNo[1].text = slotNoStr;
                // False tells LoadButton to disable this slot.
                isEnabled = false;
            }
            return isEnabled;
        }

        /// <summary>
        /// セーブ回数を消費しきってれば、セーブスロットを操作不能にする
        /// </summary>
        private void SlotsCheckDsable()
        {
            // Runs after each save. It only ever disables the slot buttons; nothing in this class
            // turns them back on.
            if ((GameCore.Data.Company.Instance.MyCalendar.Tickets == 0) && (GameCore.Data.Company.Instance.MyCalendar.ChargedTickets == 0))
            {
                for (int k = 0; k < this.SaveSlots.Length; k++)
                {
                    this.SaveSlots[k].GetComponent<Button>().interactable = false;
                }
            }
        }

        /// <summary>
        /// セーブ画面を閉じる
        /// </summary>
        public void SaveClose()
        {

            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
            SaveCanvas.SetActive(false);
            if ((Company.Instance.MyCalendar.Tickets == 0) && (Company.Instance.MyCalendar.ChargedTickets == 0))
            {
                SaveDialogButton.interactable = false;
            }
        }

        /// <summary>
        /// スロットごとのセーブ処理入口
        /// </summary>
        /// <param name="idx">どのスロットか</param>
        public void SaveSlotButton(int idx)
        {
            // An occupied slot goes through SaveConfirm, with idx kept in slotIndex for
            // SaveConfirmYes. An empty slot is written at once.
            if (this.slotFile[idx].Exists)
            {   // 確認画面へ
                this.slotIndex = idx;
                SaveHeadsup.text = "スロット" + SlotNoWide.Substring(idx, 1) + "にセーブされているデータを上書き保存します。\n※二度と元には戻せませんがよろしいですか？";
                if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                    SoundManager.Instance.PlaySE(SE.SE_05);
                }
                SaveConfirm.SetActive(true);

            }
            else
            {   // セーブ実行
                this.SaveExecute(idx);
                // Redraws after the write so the slot shows the new data, then locks the slots if
                // that write used the last ticket.
                this.SlotDisplay(idx, slotFile[idx], SaveSlots[idx]);
                SlotsCheckDsable();
            }
        }

        /// <summary>
        /// スロットセーブ実行処理(XML)
        /// </summary>
        /// <param name="idx">セーブスロット番号</param>
        private void SaveExecute(int idx)
        {
            // Free tickets are spent first. With Tickets 1 and ChargedTickets 2, this save leaves
            // 0 and 2, and the next one leaves 0 and 1.
            if (Company.Instance.MyCalendar.Tickets > 0)
            {
                Company.Instance.MyCalendar.Tickets--;
            }
            else
            {
                Company.Instance.MyCalendar.ChargedTickets--;
            }
            // save() runs after the ticket is spent and while SlotNo is still 0.
            Company.Instance.save();
            // SlotNo is idx + 1 only during the slot write. The file therefore carries its slot
            // number for SlotDisplay's check, while the live instance goes back to 0, the same
            // value that loading and CompanyInit set.
            Company.Instance.SlotNo = idx + 1;
            XNodeSelalizer.WriteTo(Company.Instance, this.slotFile[idx]);
            // Refreshes the cached FileInfo so that SlotDisplay and SaveSlotButton see the new
            // file.
            this.slotFile[idx] = new FileInfo(this.slotFile[idx].FullName);
            Company.Instance.SlotNo = 0;
        }

        /// <summary>
        /// セーブ確認　Yesの場合の処理
        /// </summary>
        public void SaveConfirmYes()
        {
            // slotIndex was set by SaveSlotButton when the confirmation opened.
            var idx = this.slotIndex;

            this.SaveExecute(idx);
            this.SlotDisplay(idx, this.slotFile[idx], this.SaveSlots[idx]);
            this.SlotsCheckDsable();
            this.SaveConfirmClose();
        }

        /// <summary>
        /// セーブ確認を閉じる
        /// </summary>
        public void SaveConfirmClose()
        {
            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
            SaveConfirm.SetActive(false);
        }

        /// <summary>
        /// LOAD画面を表示する
        /// </summary>
        public void LoadButton()
        {
            for (int k = 0; k < 3; k++)
            {
                // A load slot is clickable only when SlotDisplay found valid data, so
                // LoadSlotButton is only reached for a slot with data.
                if (this.SlotDisplay(k, this.slotFile[k], this.LoadSlots[k]))
                {
                    this.LoadSlots[k].GetComponent<Button>().interactable = true;
                }
                else
                {
                    this.LoadSlots[k].GetComponent<Button>().interactable = false;
                }
            }

            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
            LoadCanvas.SetActive(true);
        }

        /// <summary>
        /// 読み込みスロットボタン押下
        /// </summary>
        /// <param name="idx">スロット</param>
        public void LoadSlotButton(int idx)
        {
            // Stored for LoadConfirmYes, which reads the file once the player confirms.
            this.slotIndex = idx;
            LoadHeadsup.text = "スロット" + SlotNoWide.Substring(idx, 1) + "にセーブされているデータをロードします。\n※セーブされていない場合、最後のセーブから\n今までのプレイ内容は失われます。";
            
            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
            LoadConfirm.SetActive(true);
        }

        /// <summary>
        ///  ロード確認　YESのときの処理
        /// </summary>
        public void LoadConfirmYes()
        {
            // The current ChargedTickets count is kept and written over the loaded one, so it is
            // the same before and after a load whatever the slot file holds. Free Tickets, by
            // contrast, come from the file.
            int orgTickets = Company.Instance.MyCalendar.ChargedTickets;
            Company.Instance = XNodeSelalizer.ReadFrom<Company>(this.slotFile[this.slotIndex]);
            Company.Instance.MyCalendar.ChargedTickets = orgTickets;
            // Charistics is replaced with the asset-loaded set, as CompanyInit also does after any
            // load.
            Company.Instance.Charistics = GameCore.Data.Characteristic.Characteristics.LoadAsset();
            Company.Instance.SlotNo = 0;
            // Closing the confirmation plays its sound effect before the scene changes.
            this.LoadConfirmClose();
            Company.Instance.CheckTroubleCondition();
            Company.Instance.save();

            // シーンかえる
            SceneManager.LoadScene("World");
        }

        /// <summary>
        /// ロード確認　画面を閉じる
        /// </summary>
        public void LoadConfirmClose()
        {
            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
            LoadConfirm.SetActive(false);
        }

        /// <summary>
        /// ロード画面を閉じる
        /// </summary>
        public void LoadCancel()
        {
            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
            LoadCanvas.SetActive(false);
        }

        /// <summary>
        /// リセット確認を表示する
        /// </summary>
        public void ResetButton()
        {
            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
            ResetConfirm.SetActive(true);
        }

        /// <summary>
        /// リセット確認を閉じる
        /// </summary>
        public void ResetConfirmClose()
        {
            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
            ResetConfirm.SetActive(false);
        }

        /// <summary>
        /// リセット実行
        /// </summary>
        public void ResetExecute()
        {
            this.ResetConfirmClose();
            // Only the main save is removed, and Slot1.bin to Slot3.bin stay. The older Save.xml
            // is checked only when Save.bin existed.
            FileInfo savedFile = new FileInfo(Path.Combine(Application.persistentDataPath, "Save.bin"));
            if (savedFile.Exists)
            {
                // セーブデータ削除
                savedFile.Delete();
                FileInfo oldSaveFile = new FileInfo(Path.Combine(Application.persistentDataPath, "Save.xml"));
                if (oldSaveFile.Exists)
                {
                    oldSaveFile.Delete();
                }
            }
            // These values go into CompanyInit's static fields, which outlive the scene change.
            // CompanyInit adds them to the fresh company built from Base.xml and then zeroes them.
            if (GameCore.Data.Company.Instance.MyCalendar.ChargedTickets > 0)
            {
                Title.CompanyInit.ChargedTickets = GameCore.Data.Company.Instance.MyCalendar.ChargedTickets;
            }
            // A nonzero favor exp also makes CompanyInit skip the terms of service screen on the
            // new start.
            Title.CompanyInit.ClerkFavorExp = GameCore.Data.Company.Instance.Clerk.Favor.Exp;
            // Stops BGM_01 if it is playing, before the title scene starts BGM_02.
            if(SoundManager.Instance.IsPlayBGM(BGM.BGM_01)){
                SoundManager.Instance.StopBGM(BGM.BGM_01, false);
            }
            SceneManager.LoadScene("Title");
        }

        /// <summary>
        /// Opens the inquiry form in the system browser.
        /// </summary>
        public void InqueryUrl()
        {
            Application.OpenURL("https://forms.example/inquiry");
        }
    }
}
