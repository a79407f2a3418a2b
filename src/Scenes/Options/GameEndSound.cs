/*
 * Offers public methods that each play one sound through SoundManager. Each first checks that the
 * sound is held, so a missing entry is skipped rather than played. None of them reads or keeps
 * state.
 */
using UnityEngine;
using Util.Singleton;
using Util.Sounds;

namespace Scenes.Options
{
    public class GameEndSound : MonoBehaviour
    {
        /// <summary>
        /// The only BGM here; GameEnd.NextGame stops it, if still playing, before loading the
        /// title.
        /// </summary>
        public void StartClearBGM()
        {
            if (SoundManager.Instance.IsContainsBGM(Util.Sounds.BGM.Audience_BGM_Large))
            {
                SoundManager.Instance.PlayBGM(Util.Sounds.BGM.Audience_BGM_Large);
            }
        }

        public void StartClap04Loop()
        {
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.Voice302))
            {
                // Unlike the other methods, this one passes true to PlaySE; GameEnd.NextGame stops
                // Voice302 if it is still playing.
                SoundManager.Instance.PlaySE(Util.Sounds.SE.Voice302, true);
            }
        }

        public void PlayAtherGameOver()
        {
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.SE_1_10))
            {
                SoundManager.Instance.PlaySE(Util.Sounds.SE.SE_1_10);
            }
        }

        /// <summary>
        /// This and the remaining methods follow the same check-then-play pattern, each with its
        /// own SE ID.
        /// </summary>
        public void PlayBell07()
        {
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.SE_1_2))
            {
                SoundManager.Instance.PlaySE(Util.Sounds.SE.SE_1_2);
            }
        }

        public void PlayBom09()
        {
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.SE_1_4))
            {
                SoundManager.Instance.PlaySE(Util.Sounds.SE.SE_1_4);
            }
        }

        public void PlayClear()
        {
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.SE_0_2))
            {
                SoundManager.Instance.PlaySE(Util.Sounds.SE.SE_0_2);
            }
        }

        public void PlayCrash25()
        {
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.SE_1_5))
            {
                SoundManager.Instance.PlaySE(Util.Sounds.SE.SE_1_5);
            }
        }
        
        public void PlayFm004()
        {
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.SE_1_6))
            {
                SoundManager.Instance.PlaySE(Util.Sounds.SE.SE_1_6);
            }
        }

        public void PlayFm010()
        {
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.SE_1_7))
            {
                SoundManager.Instance.PlaySE(Util.Sounds.SE.SE_1_7);
            }
        }

        public void PlayPi18()
        {
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.SE_1_8))
            {
                SoundManager.Instance.PlaySE(Util.Sounds.SE.SE_1_8);
            }
        }

    }
}
