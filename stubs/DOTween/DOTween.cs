// Stand-in for DOTween (tweening library): the game only imports the namespace and uses nothing from it.
namespace DG.Tweening { }
