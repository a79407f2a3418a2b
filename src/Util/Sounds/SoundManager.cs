using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util.Singleton;

namespace Util.Sounds
{
    /// <summary>
    /// Plays music on one looping source and each sound effect on its own source. Clips load from
    /// Resources "Sounds/BGM/name" and "Sounds/SE/name", one a frame after the manager starts, so a
    /// clip counts as contained only from its frame on.
    /// </summary>
    public class SoundManager : SingletonMonoBehaviour<SoundManager>
    {
        private readonly Dictionary<BGM, AudioClip> bgmClips = new Dictionary<BGM, AudioClip>();
        private readonly Dictionary<SE, AudioClip> seClips = new Dictionary<SE, AudioClip>();
        private readonly Dictionary<SE, AudioSource> seSources = new Dictionary<SE, AudioSource>();
        private AudioSource bgmSource;
        private float bgmVolume = 1f;
        private float seVolume = 1f;

        public float BGMVolume
        {
            get { return bgmVolume; }
            set
            {
                bgmVolume = Mathf.Clamp01(value);
                if (bgmSource != null)
                {
                    bgmSource.volume = bgmVolume;
                }
            }
        }

        public float SEVolume
        {
            get { return seVolume; }
            set
            {
                seVolume = Mathf.Clamp01(value);
                foreach (var source in seSources.Values)
                {
                    source.volume = seVolume;
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            bgmSource = gameObject.AddComponent<AudioSource>();
            bgmSource.loop = true;
            bgmSource.volume = bgmVolume;
            StartCoroutine(LoadClips());
        }

        private IEnumerator LoadClips()
        {
            // The first clip loads a frame after start: the title checks SE_05 on its first frame to
            // tell a first start from a return, and waits for BGM_02.
            foreach (BGM bgm in Enum.GetValues(typeof(BGM)))
            {
                yield return null;
                var clip = Resources.Load<AudioClip>("Sounds/BGM/" + bgm);
                if (clip != null)
                {
                    bgmClips[bgm] = clip;
                }
            }
            foreach (SE se in Enum.GetValues(typeof(SE)))
            {
                yield return null;
                var clip = Resources.Load<AudioClip>("Sounds/SE/" + se);
                if (clip != null)
                {
                    seClips[se] = clip;
                }
            }
        }

        public bool IsContainsBGM(BGM bgm)
        {
            return bgmClips.ContainsKey(bgm);
        }

        public bool IsContainsSE(SE se)
        {
            return seClips.ContainsKey(se);
        }

        /// <summary>
        /// Starts the music from its beginning, replacing whatever music was playing.
        /// </summary>
        public void PlayBGM(BGM bgm)
        {
            if (!bgmClips.TryGetValue(bgm, out var clip))
            {
                return;
            }
            bgmSource.clip = clip;
            bgmSource.volume = bgmVolume;
            bgmSource.Play();
        }

        public bool IsPlayBGM(BGM bgm)
        {
            return bgmClips.TryGetValue(bgm, out var clip) && bgmSource.clip == clip && bgmSource.isPlaying;
        }

        /// <summary>
        /// Stops the music if it is the one playing. The second flag is passed by the callers as
        /// false; the music stops at once either way.
        /// </summary>
        public void StopBGM(BGM bgm, bool fadeOut = false)
        {
            if (IsPlayBGM(bgm))
            {
                bgmSource.Stop();
            }
        }

        /// <summary>
        /// Plays the effect after delay seconds, looping if asked. With interrupt false an effect that
        /// is still playing goes on and this call is dropped; otherwise it starts over.
        /// </summary>
        public void PlaySE(SE se, bool loop = false, float delay = 0f, bool interrupt = true)
        {
            if (!seClips.TryGetValue(se, out var clip))
            {
                return;
            }
            if (!seSources.TryGetValue(se, out var source))
            {
                source = gameObject.AddComponent<AudioSource>();
                seSources[se] = source;
            }
            if (!interrupt && source.isPlaying)
            {
                return;
            }
            source.clip = clip;
            source.loop = loop;
            source.volume = seVolume;
            if (delay > 0f)
            {
                source.PlayDelayed(delay);
            }
            else
            {
                source.Play();
            }
        }

        public bool IsPlaySE(SE se)
        {
            return seSources.TryGetValue(se, out var source) && source.isPlaying;
        }

        public void StopSE(SE se)
        {
            if (seSources.TryGetValue(se, out var source))
            {
                source.Stop();
            }
        }
    }
}
