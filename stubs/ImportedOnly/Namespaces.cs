// Stand-in for namespaces the game imports but takes nothing from (RPGM.Gameplay, pooling, ExtensionMethods, Blextensions).
// A namespace exists in a compiled library only through a type, hence one internal marker in each.
namespace RPGM.Gameplay { internal static class NamespaceMarker { } }
namespace pooling { internal static class NamespaceMarker { } }
namespace ExtensionMethods { internal static class NamespaceMarker { } }
namespace Blextensions { internal static class NamespaceMarker { } }
