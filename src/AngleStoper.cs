/*
 * Forces the object's world rotation back to identity every frame.
 */
using UnityEngine;

public class AngleStoper : MonoBehaviour
{
    private void Update()
    {
        // 回転を初期化
        transform.rotation = Quaternion.identity;
    }
}
