// Stand-in for the engine's post-processing stack (UnityEngine.PostProcessing), a renderer part:
// the behaviour is only switched on and off, and GraphicsUtils destroys the factory's materials.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour { }

    public static class GraphicsUtils
    {
        public static void Destroy(Object obj) { Object.Destroy(obj); }
    }
}
