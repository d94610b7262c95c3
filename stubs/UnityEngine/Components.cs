// Stand-in for the Unity engine (UnityEngine): the built-in components the scripts use (Canvas,
// Camera, Renderer, Animator). Nothing is drawn; only their state is kept.
namespace UnityEngine
{
    /// <summary>Root of a UI tree.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
    }

    /// <summary>A camera; its transform is its view position.</summary>
    public class Camera : Behaviour
    {
    }

    /// <summary>Something drawn, with its sorting settings.</summary>
    public class Renderer : Component
    {
        /// <summary>Name of the sorting layer.</summary>
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>Order within the sorting layer.</summary>
        public int sortingOrder { get; set; }
    }

    /// <summary>Plays named animation states. Stand-in: every clip is placeholder art of DefaultClipLength seconds.</summary>
    public class Animator : Behaviour
    {
        /// <summary>Length in seconds of every clip; the host may change it.</summary>
        public static float DefaultClipLength = 1f;

        /// <summary>Playback speed; 0 holds the state time.</summary>
        public float speed = 1f;

        private string _state;
        private float _time;

        /// <summary>Switches to that state at normalizedTime (time = normalizedTime * length).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            _state = stateName;
            _time = normalizedTime * DefaultClipLength;
        }

        /// <summary>The current state's name, length and normalized time.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(_state, DefaultClipLength, _time / DefaultClipLength);

        /// <summary>Advances the state time by Time.deltaTime * speed.</summary>
        internal override void EngineUpdate() => _time += Time.deltaTime * speed;
    }

    /// <summary>A snapshot of an animator state.</summary>
    public struct AnimatorStateInfo
    {
        private readonly string _name;

        /// <summary>Length of the state's clip in seconds.</summary>
        public float length;

        /// <summary>Time in the state in clip lengths (1 = one full play; keeps growing past 1).</summary>
        public float normalizedTime;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            _name = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        /// <summary>Whether this is the state of that name.</summary>
        public bool IsName(string name) => _name != null && _name == name;
    }
}
