// Stand-in for FIMSpace.FLook (look-animator asset): the game only imports the namespace and uses nothing from it.
namespace FIMSpace.FLook { }
