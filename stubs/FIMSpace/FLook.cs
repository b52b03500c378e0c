// Stand-in for FIMSpace.FLook (look-animator asset): the game only imports the namespace and uses nothing from it; a namespace exists in a compiled library only through a type, hence the internal marker.
namespace FIMSpace.FLook { internal static class NamespaceMarker { } }
