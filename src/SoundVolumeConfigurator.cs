/*
 * Keeps one persistent instance, which sets the TalkGroup mixer parameter each frame from the SE
 * volume mapped through a curve.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Util.Singleton;

public class SoundVolumeConfigurator : MonoBehaviour
{
    public AnimationCurve VolumeGraph;
    public AudioMixer TalkMixer;

    private void Start()
    {
        var others = FindObjectsOfType<SoundVolumeConfigurator>();
        if (others.Any(e => e != this))
        {
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
        }
    }

    private void Update()
    {
        // A curve output of 0 gives -80 and 1 gives 0, and Lerp clamps any output outside 0 to 1.
        TalkMixer.SetFloat("TalkGroup",
            Mathf.Lerp(-80f, 0f, VolumeGraph.Evaluate(Util.Sounds.SoundManager.Instance.SEVolume)));
    }
}
