// Stand-in for Unity engine namespaces that src/ imports but uses nothing from; one real type each keeps the namespace in being (engine host, not rebuilt).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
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
