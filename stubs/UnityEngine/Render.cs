// Stand-in for Unity's rendering side: a top-down Camera that maps screen points to the ground plane,
// Canvas, Sprite, SpriteRenderer, Animator (parameters only), and Texture2D as a pixel array whose
// EncodeToPNG writes a real PNG. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Looks straight down: one world unit is PixelsPerUnit screen pixels around the screen centre.</summary>
    public class Camera : Behaviour
    {
        public const float PixelsPerUnit = 20f;
        /// <summary>
        /// Falls back to any camera when none is tagged MainCamera, unlike Unity, which then gives
        /// null.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>();
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0, 0, 0);
        /// <summary>
        /// Draws nothing, unlike Unity, which renders the camera's view into targetTexture or onto
        /// the screen.
        /// </summary>
        public void Render() { }
        public Ray ScreenPointToRay(Vector3 p)
        {
            var c = transform.position;
            // Rotation and projection are ignored: the ray starts at the camera's height and
            // points straight down, unlike Unity's ScreenPointToRay.
            return new Ray(new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y, c.z + (p.y - Screen.height / 2f) / PixelsPerUnit), new Vector3(0, -1, 0));
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) * PixelsPerUnit + Screen.width / 2f, (w.z - c.z) * PixelsPerUnit + Screen.height / 2f, c.y - w.y);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Keeps its parameters; what a controller asset would animate is the scene's own business.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) ? (int)v : 0;
    }

    public enum TextureFormat { RGB24, RGBA32, ARGB32 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width; this.height = height;
            pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
        }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        /// <summary>Reads the screen, which nothing draws on: the camera's blank white.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Does nothing, while Unity uploads the pixel changes to the graphics card.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    foreach (var v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.Clamp(Mathf.RoundToInt(v * 255), 0, 255));
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[4];
            BigEndian(b, 0, (uint)data.Length); s.Write(b);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(b, 0, crc ^ 0xFFFFFFFF); s.Write(b);
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes the blank screen as a PNG where a phone does: a relative name under the persistent data folder.</summary>
        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), new Texture2D(Screen.width / 10, Screen.height / 10).EncodeToPNG());
    }
}
