/*
 * Captures the screen as PNG files under persistentDataPath. GetCaptchaScreenTexture renders one
 * camera off-screen, reads the requested rect into a new texture and yields it last. The other
 * coroutines nest it, take the texture from Current, encode it and destroy it.
 * SynthesisCaptchaScreen layers several cameras by treating each background colour as transparent.
 * The string overload uses ScreenCapture instead.
 */
using System;
using System.Collections;

using UnityEngine;

namespace Util.Screens
{
	public static class ScreenShotUtil
    {
        /// <summary>
        /// Names have one-second resolution, so two captures in the same second share a name and
        /// the later file replaces the earlier.
        /// </summary>
        public static string FileName => $"cap_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}.png";

        public static IEnumerator CaptchaScreen(Camera camera,bool isTargetOverlay,Rect? rect = null, string fileName = "")
        {
            var wait = GetCaptchaScreenTexture(camera, isTargetOverlay, rect);
            yield return wait;
            var screenShot = (Texture2D)wait.Current;
            var bytes = screenShot.EncodeToPNG();
            UnityEngine.Object.Destroy(screenShot);

            if (string.IsNullOrEmpty(fileName))
            {
                fileName = FileName;
            }

            System.IO.File.WriteAllBytes($"{Application.persistentDataPath}/{fileName}", bytes);
        }

        public static IEnumerator GetCaptchaScreenTexture(Camera camera, bool isTargetOverlay, Rect? rect = null)
        {
            var _rect = rect != null ? rect.Value : new Rect(0, 0, Screen.width, Screen.height);

            Texture2D screenShot = new Texture2D(Mathf.FloorToInt(_rect.width), Mathf.FloorToInt(_rect.height), TextureFormat.RGB24, false);
            // The render target is always screen-sized, so a given rect must lie inside the
            // screen.
            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
            // The camera's own target is restored right after the single Render call, so only this
            // render goes to rt.
            RenderTexture prev = camera.targetTexture;
            camera.targetTexture = rt;
            camera.Render();
            camera.targetTexture = prev;
            // ReadPixels reads from the active RenderTexture, so rt is made active before the read
            // and cleared after it.
            RenderTexture.active = rt;

            if (isTargetOverlay)
            {   //直接写しかオーバーレイの情報が取得できない為の処理
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            screenShot.ReadPixels(_rect, 0, 0);
            screenShot.Apply();
            RenderTexture.active = null;
            UnityEngine.Object.Destroy(rt);
            // Both callers here destroy the yielded texture once they have what they need from it.
            yield return screenShot;
        }

        public static IEnumerator SynthesisCaptchaScreen(Rect? rect, string fileName,params ScreenShotOption[] options)
        {
            // With options null or empty, nothing is captured or written.
            if(options?.Length > 0)
            {
                if (options.Length == 1)
                {
                    yield return CaptchaScreen(options[0]._Camera, options[0].IsTargetOverlay, rect, fileName);
                }
                else
                {
                    var colors = new Color[options.Length][];
                    var _rect = rect != null ? rect.Value : new Rect(0, 0, Screen.width, Screen.height);

                    for (int i = 0; i < options.Length; i++)
                    {
                        var wait = GetCaptchaScreenTexture(options[i]._Camera, options[i].IsTargetOverlay, rect);
                        yield return wait;
                        var screenshot = (Texture2D)wait.Current;
                        var colorArr = screenshot.GetPixels();
                        UnityEngine.Object.Destroy(screenshot);
                        colors[i] = new Color[colorArr.Length];
                        for (int j = 0; j < colors[i].Length; j++)
                        {
                            // A pixel whose RGB exactly equals the camera's background becomes
                            // transparent black. Alpha is not compared, and RGB24 captures read
                            // back every other pixel as opaque.
                            colors[i][j] = colorArr[j].r == options[i]._Camera.backgroundColor.r && colorArr[j].g == options[i]._Camera.backgroundColor.g && colorArr[j].b == options[i]._Camera.backgroundColor.b
                                ? new Color(0, 0, 0, 0)
                                : colorArr[j];
                        }
                    }
                    Texture2D combinedTexture = new Texture2D(Mathf.FloorToInt(_rect.width), Mathf.FloorToInt(_rect.height), TextureFormat.RGBA32, false);
                    var combinedColor = new Color[colors[0].Length];
                    for (int i = 0; i < combinedColor.Length; i++)
                    {
                        // Earlier options lie on top. With options [A, B], a pixel on A's
                        // background takes B's pixel. If that pixel is on B's background too, it
                        // ends up opaque black.
                        combinedColor[i] = colors[0][i];
                        if(combinedColor[i].a < 1)
                        {
                            for (int j = 1; j < colors.Length; j++)
                            {
                                if(colors[j][i].a == 1)
                                {
                                    combinedColor[i] = colors[j][i];
                                    break;
                                }
                            }
                            if(combinedColor[i].a < 1) {
                                combinedColor[i].a = 1;
                            }
                        }
                    }
                    combinedTexture.filterMode = FilterMode.Point;
                    combinedTexture.SetPixels(combinedColor);
                    combinedTexture.Apply();
                    var bytes = combinedTexture.EncodeToPNG();
                    UnityEngine.Object.Destroy(combinedTexture);

                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = FileName;
                    }
                    System.IO.File.WriteAllBytes($"{Application.persistentDataPath}/{fileName}", bytes);
                }
            }
        }

        //staticなAPIなためエディタプレイ状態での動作は不可
        public static IEnumerator CaptchaScreen(string fileName = "")
        {
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = FileName;
            }
            // CaptureScreenshot returns before the file is written. The wait below polls each
            // frame and never ends if no file appears at that path.
            ScreenCapture.CaptureScreenshot(fileName);

            // On a device a relative name is saved under the persistent data folder.
            yield return new WaitUntil(() => System.IO.File.Exists($"{Application.persistentDataPath}/{fileName}"));
        }

    }

    [Serializable]
    public struct ScreenShotOption
    {
        [SerializeField]
        Camera m_Camera;
        public bool IsTargetOverlay;

        public ScreenShotOption(Camera camera, bool isTargetOverlay)
        {
            this.m_Camera = camera;
            this.IsTargetOverlay = isTargetOverlay;
        }

        /// <summary>
        /// Falls back to Camera.main when no camera is assigned or the assigned one was destroyed.
        /// Camera.main is null when no camera is tagged MainCamera.
        /// </summary>
        public Camera _Camera { get { return m_Camera != null ? m_Camera : Camera.main; } }
    }

}
