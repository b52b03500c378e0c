// Stand-in for DOTween (tweening library): the game only imports the namespace and uses nothing from it; a namespace exists in a compiled library only through a type, hence the internal marker.
namespace DG.Tweening { internal static class NamespaceMarker { } }
