// Stand-in for UnityEngine.EventSystems, UnityEngine.AI and UnityEngine.Serialization: the game only imports these namespaces, so each holds just a marker type to exist.
namespace UnityEngine.EventSystems {
	internal static class NamespaceMarker { }
}

namespace UnityEngine.AI {
	internal static class NamespaceMarker { }
}

namespace UnityEngine.Serialization {
	internal static class NamespaceMarker { }
}
