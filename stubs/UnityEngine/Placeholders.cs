// Stand-in for Unity's UnityEngine.UI and UnityEditor namespaces: the scripts only `using` them,
// so each holds one internal placeholder type to make the namespace exist.
namespace UnityEngine.UI
{
    internal sealed class UiNamespacePlaceholder
    {
    }
}

namespace UnityEditor
{
    internal sealed class EditorNamespacePlaceholder
    {
    }
}
