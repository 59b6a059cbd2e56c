// Stand-in for UnityEngine's built-in components (renderers, camera, canvas, colliders, animators, particles, audio)
// and the immediate-mode GUI: they hold what the game sets so that it can be read back; nothing is drawn or played.
// Bounds, overlap tests and the orthographic camera's screen/world conversion compute for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public enum TextAnchor { UpperLeft }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public int sortingOrder { get; set; }

        public virtual Bounds bounds
        {
            // Gives a zero-size box at the position here, whereas a Unity renderer's bounds
            // enclose the geometry it draws.
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        // a new one draws with Unity's default sprite material
        public SpriteRenderer()
        {
            material = new Material(Shader.Find("Sprites/Default"));
        }

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                    return base.bounds;
                // Centered on the position, ignoring the sprite's pivot and the object's rotation,
                // unlike Unity's renderer bounds.
                return new Bounds(transform.position, Vector3.Scale(sprite.bounds.size, transform.lossyScale));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                    if (((Camera)o).enabled && ((Camera)o).CompareTag("MainCamera"))
                        return (Camera)o;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = Screen.height / 2f;
            Vector3 p = transform.position;
            // Always treats the camera as orthographic and unrotated: with a 600-pixel-high screen
            // and size 5, a point 300 pixels right of the center lands 5 units right of the
            // camera. Unity also handles perspective and rotated cameras.
            return new Vector3(p.x + (position.x - Screen.width / 2f) / halfHeight * orthographicSize,
                p.y + (position.y - halfHeight) / halfHeight * orthographicSize, p.z + position.z);
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class CanvasRenderer : Component
    {
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Rect rect
        {
            // Assumes a centered pivot and ignores anchors, whereas Unity's rect follows the
            // pivot.
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }

        // corners in world space: bottom left, top left, top right, bottom right
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z) : cam.ScreenToWorldPoint(screenPoint);
            worldPoint.z = rect.position.z;
            // Always returns true here, whereas Unity returns false when the screen ray misses the
            // rectangle's plane.
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            Vector3 local = rect.InverseTransformPoint(world);
            Rect r = rect.rect;
            return local.x >= r.x && local.x <= r.x + r.width && local.y >= r.y && local.y <= r.y + r.height;
        }
    }

    public class Collider : Component
    {
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset { get; set; }
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(offset), Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value)
        {
            Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return Bools.TryGetValue(name, out bool v) && v;
        }

        /// <summary>
        /// Does nothing here; in Unity, a trigger sets a parameter that the state machine consumes.
        /// </summary>
        public void SetTrigger(string name)
        {
        }
    }

    public class Animation : Behaviour
    {
        public bool Play()
        {
            return true;
        }

        public bool Play(string animation)
        {
            return true;
        }
    }

    public class ParticleSystem : Component
    {
        public float duration { get; set; } = 1f;

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear()
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Stays true until Stop, since nothing plays here; in Unity, isPlaying turns false
            // when a clip that does not loop reaches its end.
            isPlaying = clip != null;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}
