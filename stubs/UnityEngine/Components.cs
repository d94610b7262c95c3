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

        /// <summary>Switches to that state at normalizedTime; nothing is drawn.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
        }

        /// <summary>The current state's length.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(DefaultClipLength);
    }

    /// <summary>A snapshot of an animator state.</summary>
    public struct AnimatorStateInfo
    {
        /// <summary>Length of the state's clip in seconds.</summary>
        public float length;

        internal AnimatorStateInfo(float length)
        {
            this.length = length;
        }
    }
}
