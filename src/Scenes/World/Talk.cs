/*
 * Runs the tutorial walk scene across reloads: a static stage goes up on each Start and cycles 1
 * to 5. Stage 1 clears the talk history and plays the opening dialog. Later stages move the player
 * back to the last talk spot and line up the NPCs talked to so far as followers. Stage 5 also
 * shows the last tutorial NPC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fungus;

namespace Scenes.World
{
    public class Talk : MonoBehaviour
    {
        [SerializeField] public Transform Player = null;
        [SerializeField] public Transform Camera = null;
        [SerializeField] public GameObject[] TutorialNpcs = null;
        [SerializeField] public SayDialog Dialog;
#pragma warning disable CS0414 // フィールド 'Talk.Image' は代入されていますが、その値は使用されません。
        [SerializeField] public Sprite Image = null;
#pragma warning restore CS0414 // フィールド 'Talk.Image' は代入されていますが、その値は使用されません。

        /// <summary>
        /// Static, so it survives scene reloads; the sixth Start wraps back to 1.
        /// </summary>
        private static int stage = 0;
        public static Vector3 EventPosition;
        public static List<int> TalkedIndex = new List<int>();

        void Start()
        {
            stage++;
            if (stage > 5) stage = 1;

            if ( stage == 1)
            {
                Talk.TalkedIndex.Clear();
                StartCoroutine(startDescript());
            }
            else
            {
                var player_delta = Talk.EventPosition - Player.position;
                Player.position = Talk.EventPosition;
                // The camera moves by the same offset as the player, which keeps the framing.
                Camera.position = Camera.position + player_delta;

                for (int i = 0; i < Talk.TalkedIndex.Count; i++)
                {
                    int npcIndex = Talk.TalkedIndex[i];
                    // NPCs are placed in talk order, each 2.75 units further along +z: the first
                    // at +2.75, the second at +5.5.
                    TutorialNpcs[npcIndex].transform.position = Talk.EventPosition + new Vector3(0, 0, 2.75f * (i + 1));
                    // With its collider off, an NPC already talked to cannot fire a trigger again.
                    TutorialNpcs[npcIndex].GetComponent<BoxCollider>().enabled = false;
                    if (i == 0)
                    {
                        // The first NPC follows the player and each later one follows the NPC
                        // before it.
                        TutorialNpcs[npcIndex].GetComponent<TutorialNpc>().Target = Player;
                    }
                    else
                    {
                        TutorialNpcs[npcIndex].GetComponent<TutorialNpc>().Target = TutorialNpcs[Talk.TalkedIndex[i-1]].GetComponent<Transform>();
                    }
                }

                if (stage == 5)
                {
                    TutorialNpcs[TutorialNpcs.Length - 1].SetActive(true);
                }
            }
        }

        private IEnumerator startDescript()
        {
            Dialog.SetCharacterName("プログラマーの穴へようこそ", Color.red);
            yield return Dialog.DoSay("あなたは、IT会社を創り、社員を集めて業務をしてもらい、大きくしていきます。", true, true, true);
            yield return Dialog.DoSay("社員100人、事業部長2人の組織とし、黒字決算することが目標です。", true, true, true);
            yield return Dialog.DoSay("さあ、町を歩いて、最初の社員を集めましょう。", true, true, true);
            Dialog.SetCharacterName("注意", Color.red);
            yield return Dialog.DoSay("このチュートリアルは、最後まで実行し、そのままゲームを開始して下さい。", true, true, true);
            yield return Dialog.DoSay("ゲーム1年目1月1週2日になるまでに中断されると、", true, true, true);
            yield return Dialog.DoSay("チュートリアルで得られた成果が無効になってしまいます。", true, true, true);
        }
    }
}
