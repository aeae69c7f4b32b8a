// Stand-in for Unity engine namespaces that src/ imports but uses nothing from; one real type each keeps the namespace in being (engine host, not rebuilt).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
