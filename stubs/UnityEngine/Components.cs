// Stand-in for Unity's components (Camera, Renderer, Animator, Rigidbody, colliders), its physics queries,
// UI Text and SceneManager, with the host's frame step: only what the game's scripts call. Nothing is drawn
// and nothing is simulated: Raycast hits the floor plane y = 0, SphereCast hits nothing, and the host calls
// OnTriggerEnter where a hit happens.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public static Camera main => GameObject.scene.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera != null && camera.enabled);
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material()
        {
        }

        public Material(Material source)
        {
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
    }

    /// <summary>Each renderer, a clone's too, has a material of its own.</summary>
    public class Renderer : Component
    {
        public Material material = new Material();

        internal override Component Copy()
        {
            Renderer copy = (Renderer)base.Copy();
            copy.material = new Material(material);
            return copy;
        }
    }

    /// <summary>
    /// A trigger enters the state of that name at once; the state lasts one second (normalizedTime 0 to 1)
    /// and then returns to Grounded. Parameters are kept as set.
    /// </summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public bool applyRootMotion;
        public float speed = 1f;
        public Vector3 deltaPosition => Vector3.zero;
        string state = "Grounded";
        float enteredAt;

        public static int StringToHash(string name) => name.GetHashCode();

        public void SetTrigger(string name)
        {
            state = name;
            enteredAt = Time.time;
        }

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }

        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (state != "Grounded" && Time.time - enteredAt >= 1f)
            {
                state = "Grounded";
                enteredAt += 1f;
            }
            return new AnimatorStateInfo { name = state, normalizedTime = Time.time - enteredAt };
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime;

        public int shortNameHash => Animator.StringToHash(name);

        public bool IsName(string name) => this.name == name;
    }

    [Flags]
    public enum RigidbodyConstraints { FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
        public Vector3 velocity;

        public Vector3 position => transform.position;

        public void AddForce(Vector3 force)
        {
            velocity = velocity + force * Time.deltaTime;
        }
    }

    public class Collider : Component
    {
    }

    public class CapsuleCollider : Collider
    {
        public float height = 2f;
        public float radius = 0.5f;
        public Vector3 center = new Vector3(0, 1, 0);
    }

    public enum QueryTriggerInteraction { Ignore }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 normal;
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { normal = Vector3.up };
            float distance = direction.y < 0 ? origin.y / -direction.y : -1f;
            return distance >= 0 && distance <= maxDistance;
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => false;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The last scene asked for (read by the host); null while the game scene runs.</summary>
        public static string loadedScene;

        public static void LoadScene(string sceneName)
        {
            loadedScene = sceneName;
        }

        /// <summary>
        /// Host: one frame. Start for behaviours that have not started, then Update, then LateUpdate, for the
        /// enabled behaviours of active scene objects; then the timed Destroys that are due, and the frame's
        /// key presses are cleared.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour behaviour in Running().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (MonoBehaviour behaviour in Running())
                behaviour.Send("Update");
            foreach (MonoBehaviour behaviour in Running())
                behaviour.Send("LateUpdate");
            foreach (var due in Object.timedDestroys.FindAll(d => d.time <= Time.time))
            {
                Object.timedDestroys.Remove(due);
                due.obj.Remove();
            }
            Input.keysDown.Clear();
        }

        static List<MonoBehaviour> Running() => GameObject.scene.Where(go => go.activeInHierarchy)
            .SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

        /// <summary>Host: empties the scene and the engine's state, as a new run of the program.</summary>
        public static void Reset()
        {
            GameObject.scene.Clear();
            Object.timedDestroys.Clear();
            PlayerPrefs.ints.Clear();
            Input.keysDown.Clear();
            Input.axes.Clear();
            Input.touches = new Touch[0];
            Time.time = 0f;
            loadedScene = null;
        }
    }
}
