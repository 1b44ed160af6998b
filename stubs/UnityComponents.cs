// Stand-in for Unity's built-in components (UnityEngine): colliders and Physics against their
// world bounds, the orthographic Camera, and components that keep state without output
// (Renderer, Material, Texture2D, Sprite, Mesh, TextMesh, ParticleSystem, Animator, Light, audio,
// GUI).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public Vector3 ClosestPoint(Vector3 p) => new Vector3(
            Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));

        /// <summary>Slab test; the distance along the ray to the entry point.</summary>
        public bool IntersectRay(Ray r, out float distance)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0; return false; } continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            // A ray that starts inside the box hits it at distance 0 here; Unity's raycast does
            // not report a collider that contains the ray's origin.
            distance = Math.Max(tmin, 0);
            return tmax >= tmin && tmax >= 0;
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        protected virtual Bounds LocalBox() => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>World axis-aligned bounds of the local box under the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds l = LocalBox();
                Vector3 mn = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), mx = -mn;
                for (int i = 0; i < 8; i++)
                {
                    var corner = l.center + new Vector3((i & 1) == 0 ? -l.extents.x : l.extents.x,
                        (i & 2) == 0 ? -l.extents.y : l.extents.y, (i & 4) == 0 ? -l.extents.z : l.extents.z);
                    var w = transform.TransformPoint(corner);
                    mn = new Vector3(Math.Min(mn.x, w.x), Math.Min(mn.y, w.y), Math.Min(mn.z, w.z));
                    mx = new Vector3(Math.Max(mx.x, w.x), Math.Max(mx.y, w.y), Math.Max(mx.z, w.z));
                }
                return new Bounds((mn + mx) / 2, mx - mn);
            }
        }
        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);
        /// <summary>
        /// Every collider but the sphere is hit on its world axis-aligned bounds, so a rotated box
        /// is hit on its enclosing box, not on its own faces as in Unity.
        /// </summary>
        internal virtual bool IntersectRay(Ray r, out float distance) => bounds.IntersectRay(r, out distance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        protected override Bounds LocalBox() => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        protected override Bounds LocalBox() => new Bounds(center, Vector3.one * radius * 2);

        /// <summary>The ray against the sphere itself.</summary>
        internal override bool IntersectRay(Ray r, out float distance)
        {
            Vector3 s = transform.lossyScale;
            float rad = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 oc = r.origin - transform.TransformPoint(center);
            float b = Vector3.Dot(oc, r.direction), c = Vector3.Dot(oc, oc) - rad * rad, disc = b * b - c;
            distance = disc < 0 ? 0 : Math.Max(0, -b - Mathf.Sqrt(disc));
            return disc >= 0 && -b + Mathf.Sqrt(disc) >= 0;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>
        /// Layers play no part here; Unity's default raycast skips the Ignore Raycast layer.
        /// </summary>
        static IEnumerable<Collider> Colliders() => PlayerLoop.SceneObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            float best = maxDistance;
            foreach (var c in Colliders())
                if (c.IntersectRay(ray, out float d) && d <= best)
                {
                    best = d;
                    hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            return hit.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) =>
            Raycast(new Ray(start, end - start), out hit, (end - start).magnitude);
    }

    /// <summary>Orthographic camera; the aspect comes from Screen.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => PlayerLoop.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// The orthographic flag is not read: rays always run parallel along forward from the
        /// point's place on the view rectangle. For a perspective camera, Unity would instead cast
        /// from the camera's position through the point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float xo = (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect;
            float yo = (p.y / Screen.height - 0.5f) * 2 * orthographicSize;
            return new Ray(transform.position + transform.right * xo + transform.up * yo, transform.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 d = w - transform.position;
            float xo = Vector3.Dot(d, transform.right), yo = Vector3.Dot(d, transform.up);
            return new Vector3((xo / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                (yo / (2 * orthographicSize) + 0.5f) * Screen.height, Vector3.Dot(d, transform.forward));
        }
    }

    public class Light : Behaviour { }

    public class Texture : Object { public int width, height; }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        /// <summary>
        /// A pixel outside the texture is dropped here; Unity clamps or repeats it by the texture's
        /// wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        /// <summary>Block of w x h colours, row by row from (x, y).</summary>
        public void SetPixels(int x, int y, int w, int h, Color[] colors)
        {
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
        }
        public void Apply() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial;
        public Material material { get => sharedMaterial ??= new Material(); set => sharedMaterial = value; }
    }
    public class MeshRenderer : Renderer { }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        /// <summary>The instances this mesh was combined from (no geometry is kept).</summary>
        public CombineInstance[] combined = new CombineInstance[0];
        public void CombineMeshes(CombineInstance[] instances) => combined = instances.ToArray();
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    /// <summary>Alive until its duration has passed since it started; emission rate kept.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1;
        public bool loop;
        [SerializeField] float startedAt = -1;
        public float rateOverTime;

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float c) { constant = c; }
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
        }
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve rateOverTime { get => new MinMaxCurve(ps.rateOverTime); set => ps.rateOverTime = value.constant; }
        }
        public EmissionModule emission => new EmissionModule { ps = this };
        public bool IsAlive()
        {
            // The first IsAlive call sets the start time, so the system counts as started from
            // that call, not from Play or from its creation as in Unity.
            if (startedAt < 0) startedAt = Time.time;
            return loop || Time.time - startedAt < duration;
        }
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public void SetTrigger(string name) => lastTrigger = name;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public static AudioClip lastPlayed;
        public void PlayOneShot(AudioClip c) { lastPlayed = c; Debug.Log("sound " + c?.name); }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>Records the labels drawn this frame.</summary>
    public static class GUI
    {
        public static readonly List<string> labels = new List<string>();
        public static void Label(Rect r, string text, GUIStyle style) => labels.Add(text);
    }
}
