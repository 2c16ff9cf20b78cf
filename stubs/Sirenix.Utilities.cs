// Stands in for Sirenix's Odin utilities.
namespace Sirenix.Utilities;

public static class UnityExtensions
{
    public static bool SafeIsUnityNull(this object obj) => obj == null || obj is UnityEngine.Object unityObject && !unityObject;
}
