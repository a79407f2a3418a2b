/*
 * Lets the player name the company and the president, and optionally rename one of four starting
 * NPCs, before the game begins. Start copies the names from Company.Instance into the input fields
 * and finds the four NPCs by name, filling initials and OrgNames at the same index; the name
 * panels open only if the first of them was found. The toggles choose which NPC to rename, and the
 * two dropdowns build the new name from a first and a second character. SetName writes everything
 * back to Company.Instance just before MainExecute or executeTutorial loads the next scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameCore.Data;
using System.Linq;
using UnityEngine.SceneManagement;

namespace Scenes.Options
{
    public class SetUp : MonoBehaviour
    {
        /// <summary>
        /// Built on first use and shared by every instance. It maps eight NPC names to cases 0 to 7
        /// in Start's switch.
        /// </summary>
        private static Dictionary<string, int> initialNameIndexes;

        /// <summary>
        /// One entry per starting NPC, indexed like OrgNames and TargetNpc.
        /// </summary>
        private NpcData[] initials = new NpcData[4];

        public InputField CompanyName;

        public InputField PresidentName;

        public GameObject Descript;

        public GameObject CharaSelect;

        public GameObject NameSpecify;

        public Text[] OrgNames;

        public Toggle[] TargetNpc;

        public Dropdown[] NameSelects;

        private void Start()
        {
            Company instance = Company.Instance;
            this.CompanyName.text = instance.CompanyName;
            this.PresidentName.text = instance.Name;
            // Only NPCs whose name is one of the eight keys are picked up; all others are skipped.
            foreach (NpcData current in instance.Npcs.Values)
            {
                string name = current.Name;
                int nameIndex;
                if (name != null)
                {
                    if (initialNameIndexes == null)
                    {
                        initialNameIndexes = new Dictionary<string, int>(8)
                        {
                            {
                                "Ｆ原",
                                0
                            },
                            {
                                "Ｔ橋",
                                1
                            },
                            {
                                "Ｙ村",
                                2
                            },
                            {
                                "Ｍ本",
                                3
                            },
                            {
                                "Ａ田",
                                4
                            },
                            {
                                "Ｂ山",
                                5
                            },
                            {
                                "Ｃ川",
                                6
                            },
                            {
                                "Ｄ島",
                                7
                            }
                        };
                    }
                    if (initialNameIndexes.TryGetValue(name, out nameIndex))
                    {
                        // Keys 0 to 3 are renamed to the key four places later and stored at the
                        // same slot, so key 1 takes key 5's name and lands in initials[1]. Keys 4
                        // to 7 are stored as they are. Either way, slot k ends up holding key
                        // k+4's name.
                        switch (nameIndex)
                        {
                            case 0:
                                current.Name = "Ａ田";
                                this.initials[0] = current;
                                this.OrgNames[0].text = current.Name;
                                continue;
                            case 1:
                                current.Name = "Ｂ山";
                                this.initials[1] = current;
                                this.OrgNames[1].text = current.Name;
                                continue;
                            case 2:
                                current.Name = "Ｃ川";
                                this.initials[2] = current;
                                this.OrgNames[2].text = current.Name;
                                continue;
                            case 3:
                                current.Name = "Ｄ島";
                                this.initials[3] = current;
                                this.OrgNames[3].text = current.Name;
                                continue;
                            case 4:
                                this.initials[0] = current;
                                this.OrgNames[0].text = current.Name;
                                continue;
                            case 5:
                                this.initials[1] = current;
                                this.OrgNames[1].text = current.Name;
                                continue;
                            case 6:
                                this.initials[2] = current;
                                this.OrgNames[2].text = current.Name;
                                continue;
                            case 7:
                                this.initials[3] = current;
                                this.OrgNames[3].text = current.Name;
                                continue;
                        }
                    }
                }
            }
            // The panels and dropdown options are set up only when slot 0 was found. The dropdowns
            // are refilled from NpcData.FIRST and SECOND, so their indexes match those arrays.
            if (this.initials[0] != null)
            {
                this.Descript.SetActive(true);
                this.CharaSelect.SetActive(true);
                this.NameSelects[0].ClearOptions();
                this.NameSelects[1].ClearOptions();
                this.NameSelects[0].AddOptions(NpcData.FIRST.ToList());
                this.NameSelects[1].AddOptions(NpcData.SECOND.ToList());
            }
        }

        public void ChangeToggle(bool rc)
        {
            // With no toggle on, the name panel is hidden and the dropdowns are disabled.
            int npcIndex = this.checkedIndex();
            if (npcIndex < 0)
            {
                this.NameSpecify.SetActive(false);
                this.NameSelects[0].enabled = false;
                this.NameSelects[1].enabled = false;
            }
            else
            {
                this.NameSpecify.SetActive(true);
                this.NameSelects[0].enabled = true;
                this.NameSelects[1].enabled = true;
                // Preselects each dropdown at the entry equal to the matching character of the
                // NPC's shown name. If nothing matches, that dropdown keeps its previous value,
                // and a name shorter than two characters throws.
                string firstChar = this.OrgNames[npcIndex].text.Substring(0, 1);
                for (int i = 0; i < NpcData.FIRST.Length; i++)
                {
                    if (firstChar == NpcData.FIRST[i])
                    {
                        this.NameSelects[0].value = i;
                        break;
                    }
                }
                string secondChar = this.OrgNames[npcIndex].text.Substring(1, 1);
                for (int j = 0; j < NpcData.SECOND.Length; j++)
                {
                    if (secondChar == NpcData.SECOND[j])
                    {
                        this.NameSelects[1].value = j;
                        break;
                    }
                }
            }
        }

        private int checkedIndex()
        {
            // Returns the lowest index whose toggle is on, or -1 when none is. SetName and
            // ChangeToggle both treat -1 as no NPC chosen.
            int result = -1;
            for (int i = 0; i < this.TargetNpc.Length; i++)
            {
                if (this.TargetNpc[i].isOn)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        public void MainExecute()
        {
            // SetName runs before the scene load so that the next scene sees the new names.
            this.SetName();
            SceneManager.LoadScene("World");
        }

        public void executeTutorial()
        {
            this.SetName();
            SceneManager.LoadScene("TutorialWorld");
        }

        private void SetName()
        {
            Company instance = Company.Instance;
            instance.CompanyName = this.CompanyName.text;
            instance.Name = this.PresidentName.text;
            int npcIndex = this.checkedIndex();
            if (npcIndex >= 0)
            {
                // Two particular caption combinations, one with toggle 2 and one with toggle 3,
                // set all four NPCs back to the names Start matched as keys 0 to 3, undoing its
                // renaming. The toggle-3 combination also sets IsbnMode.
                if (npcIndex == 2 && "Ｋ原".Equals(this.NameSelects[0].captionText.text + this.NameSelects[1].captionText.text))
                {
                    this.initials[0].Name = "Ｆ原";
                    this.initials[1].Name = "Ｔ橋";
                    this.initials[2].Name = "Ｙ村";
                    this.initials[3].Name = "Ｍ本";
                }
                else if (npcIndex == 3 && "Ｉ辺".Equals(this.NameSelects[0].captionText.text + this.NameSelects[1].captionText.text))
                {
                    this.initials[0].Name = "Ｆ原";
                    this.initials[1].Name = "Ｔ橋";
                    this.initials[2].Name = "Ｙ村";
                    this.initials[3].Name = "Ｍ本";
                    instance.IsbnMode = true;
                }
                else
                {
                    // Otherwise only the chosen NPC changes, taking the two captions joined as
                    // first character then second.
                    this.initials[npcIndex].Name = this.NameSelects[0].captionText.text + this.NameSelects[1].captionText.text;
                }
            }
        }
    }
}
