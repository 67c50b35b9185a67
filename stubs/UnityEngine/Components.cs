// Stand-in for the Unity engine: the built-in components that the game's scripts use. Nothing is drawn or heard.
namespace UnityEngine
{
    public class Camera : Component
    {
        public Color backgroundColor;
    }

    public class Light : Component
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Material : Object
    {
    }

    public abstract class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Animation : Component
    {
        public bool Play()
        {
            return true;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// This stub has an empty body, whereas Unity's ParticleSystem.Play starts emitting.
        /// </summary>
        public void Play()
        {
        }
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
