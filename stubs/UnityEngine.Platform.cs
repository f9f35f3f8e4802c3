// Stand-in for Unity's rendering, platform and UI parts (UnityEngine, UnityEngine.UI) and for Android's
// Java bridge: no pixels are drawn; what a host would set (screen size, reachability, editor, pointer,
// data path) it can set here, and what the game hands to the platform is kept for the host to read.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        internal bool visible;

        internal override Component copy()
        {
            var renderer = (Renderer)base.copy();
            renderer.visible = false;
            return renderer;
        }

        /// <summary>Sends OnBecameVisible and OnBecameInvisible when a renderer enters or leaves the camera's view.</summary>
        internal static void checkVisibility()
        {
            Camera camera = Engine.active<Camera>().FirstOrDefault(c => c.enabled);
            if (!camera)
                return;
            Vector3 eye = camera.transform.position;
            float height = camera.orthographicSize, width = height * Screen.width / Screen.height;
            foreach (Renderer r in Engine.active<Renderer>().Where(r => r.enabled))
            {
                Vector3 p = r.transform.position, size = r.transform.lossyScale / 2f;
                bool inView = MathF.Abs(p.x - eye.x) < width + MathF.Abs(size.x) && MathF.Abs(p.y - eye.y) < height + MathF.Abs(size.y);
                if (inView != r.visible)
                {
                    r.visible = inView;
                    Engine.sendToScripts(r.gameObject, inView ? "OnBecameVisible" : "OnBecameInvisible");
                }
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = new Color(1f, 1f, 1f);
        public int sortingOrder;
    }

    /// <summary>Its view is centred on its transform, orthographicSize high by the screen's aspect wide.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class Animator : Behaviour { }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool[] mouseButtons { get; } = new bool[3];
        public static bool GetMouseButton(int button) => mouseButtons[button];
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "persistentData");
        /// <summary>The folder exists whenever it is read, as on a device.</summary>
        public static string persistentDataPath { get => Directory.CreateDirectory(dataPath).FullName; set => dataPath = value; }
        public static bool isEditor { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        /// <summary>The last URL given to OpenURL.</summary>
        public static string openedURL { get; private set; }
        public static void OpenURL(string url) => openedURL = url;
    }

    /// <summary>Integers kept by key; Save writes them to a file under persistentDataPath that a new run reads back.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;
        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, int> all => values ??= File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();

        public static bool HasKey(string key) => all.ContainsKey(key);
        public static int GetInt(string key) => all.TryGetValue(key, out int value) ? value : 0;
        public static void SetInt(string key, int value) => all[key] = value;

        public static void Save() => File.WriteAllLines(file, all.Select(p => p.Key + "=" + p.Value));
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Object
    {
        readonly int width, height;
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        /// <summary>The stand-in's screen is blank, so the pixels read are black.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => Array.Clear(pixels);
        public void Apply() { }

        /// <summary>An 8-bit RGB PNG of the texture's size.</summary>
        public byte[] EncodeToPNG()
        {
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Fastest))
                for (int row = 0; row < height; row++)
                {
                    zlib.WriteByte(0);
                    zlib.Write(pixels, row * width * 3, width * 3);
                }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            chunk(png, "IHDR", header);
            chunk(png, "IDAT", data.ToArray());
            chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void chunk(Stream png, string type, byte[] data)
        {
            byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc >> 1) ^ (crc & 1) * 0xEDB88320;
            }
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }

    /// <summary>Android's Java objects as the game uses them: an intent keeps its action, type and extras; an activity keeps the intent it started.</summary>
    public class AndroidJavaObject
    {
        public readonly string className;
        public string action, type, uri;
        public readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        public AndroidJavaObject startedIntent;

        public AndroidJavaObject(string className, params object[] args) => this.className = className;

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "setAction")
                action = (string)args[0];
            else if (methodName == "setType")
                type = (string)args[0];
            else if (methodName == "putExtra")
                extras[(string)args[0]] = args[1];
            else
                throw new NotSupportedException(methodName);
            return (T)(object)this;
        }

        public void Call(string methodName, params object[] args) => startedIntent = methodName == "startActivity" ? (AndroidJavaObject)args[0] : throw new NotSupportedException(methodName);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>The Unity player's activity.</summary>
        public static readonly AndroidJavaObject currentActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");

        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) => (T)(fieldName == "currentActivity" ? currentActivity
            : fieldName == "ACTION_SEND" ? "android.intent.action.SEND"
            : fieldName.StartsWith("EXTRA_") ? (object)("android.intent.extra." + fieldName.Substring(6))
            : throw new NotSupportedException(fieldName));

        public T CallStatic<T>(string methodName, params object[] args) => methodName == "parse" ? (T)(object)new AndroidJavaObject("android.net.Uri") { uri = (string)args[0] } : throw new NotSupportedException(methodName);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class InputField : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour { }
}
