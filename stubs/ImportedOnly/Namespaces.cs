// Stand-in for namespaces the game imports but takes nothing from (RPGM.Gameplay, pooling, ExtensionMethods, Blextensions).
namespace RPGM.Gameplay { }
namespace pooling { }
namespace ExtensionMethods { }
namespace Blextensions { }
