// Stand-in for the Unity engine: UnityEngine.Events' delegates, and the namespaces that the
// project's files only name in `using` lines (UnityEngine.UI, UnityEngine.EventSystems, TMPro).
// A namespace exists for the compiler only while it holds a type, hence the empty markers.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.UI { internal static class Namespace { } }
namespace UnityEngine.EventSystems { internal static class Namespace { } }
namespace TMPro { internal static class Namespace { } }
