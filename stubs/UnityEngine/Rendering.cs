// Stand-in for Unity's rendering, animation, audio and effects components: they hold their values
// and do nothing else (no image, no sound). The Animator keeps its parameters and IK targets; a
// SkinnedMeshRenderer keeps its blend shape weights; Camera.main and ScreenPointToRay work; an
// AudioSource plays for as long as its clip lasts.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Material.SetFloat, Animator.Play and SetLayerWeight, and AudioSource.PlayOneShot and
    /// PlayClipAtPoint have empty bodies here, while Unity sets the shader value, changes the state
    /// or layer weight, or plays the clip.
    /// </summary>
    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { if (source != null) { color = source.color; name = source.name; } }
        public void SetFloat(string property, float v) { }
    }
    public class Mesh : Object { public Bounds bounds; }
    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { public float length = 1f; }
    public class PhysicMaterial : Object { public float bounciness, dynamicFriction = 0.6f, staticFriction = 0.6f; }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// A plain field separate from sharedMaterial, which reads back whatever was last assigned;
        /// in Unity, material and sharedMaterial refer to the renderer's one material, and material
        /// clones it for this renderer first.
        /// </summary>
        public Material material = new Material();
        public Material sharedMaterial;
        public Material[] materials = new Material[0];
        /// <summary>The world bounds; a blank placeholder is a unit box at the object.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }
    public class SkinnedMeshRenderer : Renderer
    {
        [System.NonSerialized] Dictionary<int, float> weights = new Dictionary<int, float>();
        public Mesh sharedMesh;
        public float GetBlendShapeWeight(int index) { return weights.TryGetValue(index, out float w) ? w : 0f; }
        public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
    }
    public class LineRenderer : Renderer
    {
        public Vector3[] points = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { if (index < points.Length) points[index] = position; }
    }
    public class TrailRenderer : Renderer { }

    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
        public Color color = Color.white;
        public LightType type = LightType.Point;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float depth;
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera)))
                    if (((Camera)o).enabled && ((Camera)o).CompareTag("MainCamera")) return (Camera)o;
                return null;
            }
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            float x = (2f * p.x / Screen.width - 1f) * tan * aspect;
            float y = (2f * p.y / Screen.height - 1f) * tan;
            // The ray starts at the camera's position, whereas Unity's starts on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f;
        public bool loop, playOnAwake = true, mute;
        public AudioRolloffMode rolloffMode;
        [System.NonSerialized] bool playing;
        [System.NonSerialized] float endTime;
        // A play that does not loop ends after the clip's length over the pitch's size.
        public bool isPlaying { get { return playing && (loop || Time.time < endTime); } }
        public void Play()
        {
            playing = true;
            endTime = Time.time + (clip != null ? clip.length : 0f) / Mathf.Max(Mathf.Abs(pitch), 1e-6f);
        }
        /// <summary>
        /// The delay is ignored and playing starts at once, where Unity waits that many samples.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { playing = false; }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float v) { }
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public class Animator : Behaviour
    {
        [System.NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();
        [System.NonSerialized] internal Dictionary<AvatarIKGoal, (Vector3 pos, Quaternion rot, float posW, float rotW)> ik = new Dictionary<AvatarIKGoal, (Vector3, Quaternion, float, float)>();
        public float speed = 1f;
        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }

        public void SetBool(string name, bool v) { parameters[name] = v; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float v) { parameters[name] = v; }
        /// <summary>
        /// dampTime and deltaTime are ignored, so the value is set at once; Unity moves it toward
        /// the value over dampTime.
        /// </summary>
        public void SetFloat(string name, float v, float dampTime, float deltaTime) { parameters[name] = v; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void Play(string state) { }
        public void Play(string state, int layer) { }
        public void SetLayerWeight(int layer, float w) { }

        public void SetLookAtWeight(float weight) { lookAtWeight = weight; }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { lookAtWeight = weight; }
        public void SetLookAtPosition(Vector3 p) { lookAtPosition = p; }
        (Vector3 pos, Quaternion rot, float posW, float rotW) Goal(AvatarIKGoal g) { return ik.TryGetValue(g, out var v) ? v : (Vector3.zero, Quaternion.identity, 0f, 0f); }
        public void SetIKPosition(AvatarIKGoal g, Vector3 p) { var v = Goal(g); v.pos = p; ik[g] = v; }
        public void SetIKRotation(AvatarIKGoal g, Quaternion r) { var v = Goal(g); v.rot = r; ik[g] = v; }
        public void SetIKPositionWeight(AvatarIKGoal g, float w) { var v = Goal(g); v.posW = w; ik[g] = v; }
        public void SetIKRotationWeight(AvatarIKGoal g, float w) { var v = Goal(g); v.rotW = w; ik[g] = v; }
        public Vector3 GetIKPosition(AvatarIKGoal g) { return Goal(g).pos; }
        public Quaternion GetIKRotation(AvatarIKGoal g) { return Goal(g).rot; }
        public float GetIKPositionWeight(AvatarIKGoal g) { return Goal(g).posW; }
    }

    public class ParticleSystem : Component
    {
        [System.NonSerialized] bool playing;
        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}
