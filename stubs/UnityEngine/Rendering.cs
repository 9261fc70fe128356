// Stand-in for the engine's rendering, sound, physics and download parts (UnityEngine). Nothing is
// drawn or played: each part keeps the values it is given so that the host can show them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> loaded = new Dictionary<string, Shader>();
        static readonly List<string> properties = new List<string>();

        /// <summary>A shader that the host has loaded, else null.</summary>
        public static Shader Find(string name)
        {
            loaded.TryGetValue(name, out Shader shader);
            return shader;
        }

        public static int PropertyToID(string name)
        {
            int id = properties.IndexOf(name);
            if (id < 0) { properties.Add(name); id = properties.Count - 1; }
            return id;
        }

        internal static string PropertyName(int id) { return properties[id]; }
    }

    public class Material : Object
    {
        public Shader shader;
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name)
        {
            colors.TryGetValue(name, out Color value);
            return value;
        }

        public void SetFloat(int nameID, float value) { floats[Shader.PropertyName(nameID)] = value; }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Texture2D : Object
    {
        public readonly int width, height;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is ignored in this stub, unlike Unity, which keeps it as the
            // sprite's pivot.
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class ParticleSystem : Component
    {
        public int emitted;
        public Color startColor = Color.white;

        public MainModule main { get { return new MainModule(this); } }

        public void Emit(int count) { emitted += count; }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor
            {
                get { return system.startColor; }
                set { system.startColor = value.color; }
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient { color = color }; }
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true here until Stop is called, whereas in Unity it turns false when the
        /// clip finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour { }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public float maxAngularVelocity = 7f;
        public Vector3 angularVelocity;

        /// <summary>VelocityChange adds the torque, turned into world space, to the angular velocity at once.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            // The mode argument is ignored in this stub, so every mode adds the torque straight to
            // the angular velocity. In Unity only VelocityChange does that: Force and Impulse are
            // scaled by the body's inertia, and Force and Acceleration by the time step.
            angularVelocity = angularVelocity + transform.rotation * torque;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }

        /// <summary>The physics step turns the body by its angular velocity (radians a second).</summary>
        void Update()
        {
            Vector3 step = angularVelocity * (Time.deltaTime * 180f / (float)Math.PI);
            transform.rotation = Quaternion.Euler(step) * transform.rotation;
        }
    }

    /// <summary>Reads a file: URL, or fetches http(s); a yielded WWW resumes the coroutine once done.</summary>
    public class WWW
    {
        readonly Task<byte[]> download;
        readonly string fileName;

        public WWW(string url)
        {
            var uri = new Uri(url);
            fileName = Path.GetFileName(uri.LocalPath);
            download = uri.IsFile ? Read(uri.LocalPath) : Fetch(uri);
        }

        static Task<byte[]> Read(string path)
        {
            try
            {
                return Task.FromResult(File.ReadAllBytes(path));
            }
            catch (IOException e)
            {
                return Task.FromException<byte[]>(e);
            }
        }

        static async Task<byte[]> Fetch(Uri uri)
        {
            using (var client = new HttpClient()) return await client.GetByteArrayAsync(uri).ConfigureAwait(false);
        }

        internal bool isDone { get { return download.IsCompleted; } }

        /// <summary>The size comes from the PNG header; other data gives the engine's 8 x 8 placeholder.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] data = download.Status == TaskStatus.RanToCompletion ? download.Result : new byte[0];
                // Only PNG data gets its real size here; Unity also decodes JPEG data, which this
                // stub gives the 8 x 8 size.
                bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
                return new Texture2D(png ? BigEndian(data, 16) : 8, png ? BigEndian(data, 20) : 8) { name = fileName };
            }
        }

        static int BigEndian(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }
}
