// Stand-in for the Unity engine (not Unity's code): camera, physics, audio, rendering, UI and
// input components. Nothing is drawn or heard; they keep the state the scripts read back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// A pinhole camera: fieldOfView is vertical, in degrees; the aspect is the screen's.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60.0f;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        float TanHalf { get { return MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(0.5f + v.x / (v.z * TanHalf * Aspect) / 2, 0.5f + v.y / (v.z * TanHalf) / 2, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector3 v = new Vector3((2 * p.x - 1) * TanHalf * Aspect * p.z, (2 * p.y - 1) * TanHalf * p.z, p.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        /// <summary>
        /// The ray here starts at the camera's position, while Unity starts it on the near clip
        /// plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 target = ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, 1));
            return new Ray(transform.position, target - transform.position);
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;

        /// <summary>
        /// Hits the shape when the ray enters it within maxDistance, in world units; a disabled
        /// collider, or one on an inactive object, is not hit.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            Vector3 origin = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 dir = transform.InverseTransformPoint(ray.origin + ray.direction) - center - origin;
            float t = Enter(origin, dir);
            if (float.IsNaN(t) || t < 0 || t > maxDistance)
            {
                return false;
            }
            hitInfo.point = ray.GetPoint(t);
            hitInfo.distance = t;
            hitInfo.collider = this;
            return true;
        }

        /// <summary>
        /// The ray parameter where origin + t * dir (shape space) enters the shape, or NaN.
        /// </summary>
        internal abstract float Enter(Vector3 origin, Vector3 dir);
    }

    /// <summary>
    /// Without meshes the collider is a box of the given size around its centre.
    /// </summary>
    public class MeshCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override float Enter(Vector3 o, Vector3 d)
        {
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            float[] origin = { o.x, o.y, o.z };
            float[] dir = { d.x, d.y, d.z };
            float[] half = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(dir[i]) < 1e-9f)
                {
                    if (MathF.Abs(origin[i]) > half[i])
                    {
                        return float.NaN;
                    }
                    continue;
                }
                float t1 = (-half[i] - origin[i]) / dir[i];
                float t2 = (half[i] - origin[i]) / dir[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            return near <= far ? near : float.NaN;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float Enter(Vector3 o, Vector3 d)
        {
            float a = Vector3.Dot(d, d);
            float b = 2 * Vector3.Dot(o, d);
            float c = Vector3.Dot(o, o) - radius * radius;
            float disc = b * b - 4 * a * c;
            return disc < 0 ? float.NaN : (-b - MathF.Sqrt(disc)) / (2 * a);
        }
    }

    public class Collision
    {
        public Collider collider;
    }

    public struct ClothSphereColliderPair
    {
        public SphereCollider first;
        public SphereCollider second;

        public ClothSphereColliderPair(SphereCollider a)
        {
            first = a;
            second = null;
        }
    }

    public class Cloth : Component
    {
        public ClothSphereColliderPair[] sphereColliders = new ClothSphereColliderPair[0];
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1.0f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        /// <summary>
        /// The clip argument is ignored here, while Unity plays the given clip once without
        /// changing the source's clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Texture2D : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.GetValueOrDefault(name); }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.GetValueOrDefault(name); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Terrain : Behaviour
    {
        public float detailObjectDensity = 1.0f;
        public float detailObjectDistance = 80.0f;
        public float treeDistance = 5000.0f;
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>
    /// Immediate-mode GUI; the stand-in draws nothing.
    /// </summary>
    public static class GUI
    {
        public static Color color = Color.white;

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// This always returns true and stores any name, while Unity returns false for a parameter
        /// the mixer doesn't expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>
        /// A name gives false here until SetFloat has stored it, while Unity returns true with the
        /// current value for any exposed parameter.
        /// </summary>
        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}

namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : ScriptableObject
    {
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ScriptableRendererFeature : ScriptableObject
    {
    }

    public class ScriptableRenderer
    {
        public ScriptableRenderer(params ScriptableRendererFeature[] features)
        {
            rendererFeatures = features.ToList();
        }

        protected List<ScriptableRendererFeature> rendererFeatures { get; }
    }

    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        readonly ScriptableRenderer[] renderers;

        public UniversalRenderPipelineAsset(params ScriptableRenderer[] renderers)
        {
            this.renderers = renderers;
        }

        public ScriptableRenderer GetRenderer(int index)
        {
            return renderers[index];
        }
    }
}

namespace Cyan
{
    /// <summary>
    /// Stand-in for the third-party Blit renderer feature: it holds the material it would draw.
    /// </summary>
    public class Blit : UnityEngine.Rendering.Universal.ScriptableRendererFeature
    {
        public class BlitSettings
        {
            public UnityEngine.Material blitMaterial;
        }

        public class BlitPass
        {
            public UnityEngine.Material blitMaterial;
        }

        public BlitSettings settings = new BlitSettings();
        public BlitPass blitPass = new BlitPass();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>
        /// False unless the host says the pointer is over UI (Engine.pointerOverUI).
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return Engine.pointerOverUI;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1.0f;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] string textValue = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        /// <summary>
        /// A change of the text raises onValueChanged.
        /// </summary>
        public string text
        {
            get { return textValue; }
            set
            {
                if (textValue != value)
                {
                    textValue = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public class InputActionMap
    {
        public string name;
        public bool enabled { get; private set; }

        public InputActionMap(string name)
        {
            this.name = name;
        }

        public void Enable() { enabled = true; }
        public void Disable() { enabled = false; }
    }

    public class InputActionAsset
    {
        public List<InputActionMap> actionMaps = new List<InputActionMap>();
    }

    public class InputAction
    {
        /// <summary>
        /// What an action callback receives; the host builds it with a value and a phase.
        /// </summary>
        public struct CallbackContext
        {
            readonly object value;

            public CallbackContext(object value, InputActionPhase phase)
            {
                this.value = value;
                this.phase = phase;
            }

            public InputActionPhase phase { get; }

            /// <summary>
            /// A value of another type gives default(T) here, while Unity throws an
            /// InvalidOperationException when the requested type doesn't match the control's value
            /// type.
            /// </summary>
            public T ReadValue<T>()
            {
                return value is T t ? t : default;
            }
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions = new InputActionAsset();
    }
}

namespace Unity.Collections
{
    /// <summary>
    /// The scripts import this namespace but use nothing from it.
    /// </summary>
    internal static class Unused
    {
    }
}
