/*
 * Zeroes the scale on each enable and restores it a frame later, hiding the animation's first
 * frame.
 */
namespace Scenes.MainUI
{
    using System.Collections;
    using UnityEngine;

    public class SubMenuAnimationHelper : MonoBehaviour
    {

        void OnEnable()
        {
            //アニメーションの最初の画像が表示されないので、一瞬見えないようにしてアニメーションを早送りする
            transform.localScale = Vector3.zero;
            StartCoroutine(EnableAsync());
        }

        IEnumerator EnableAsync()
        {
            yield return null;
            transform.localScale = Vector3.one;
        }
    }
}
