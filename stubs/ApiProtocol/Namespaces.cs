// Stand-in for the namespaces of the game server's libraries that the scripts only import (each needs a type to exist for `using` to compile), and StageInfo.StageInfo which is only aliased.
namespace ApiProtocol.Client { class StandInMarker { } }
namespace ApiProtocol.Util { class StandInMarker { } }
namespace ApiProtocol.Net { class StandInMarker { } }
namespace ApiProtocol.Net.Service { class StandInMarker { } }
namespace ApiProtocol.Net.Service.Friend { class StandInMarker { } }
namespace ApiProtocol.GameLogic { class StandInMarker { } }
namespace ApiProtocol.GameLogicJson { class StandInMarker { } }
namespace G2 { class StandInMarker { } }
namespace Protocol { class StandInMarker { } }
namespace PROTOCOL.GAME { class StandInMarker { } }
namespace EventBoard { class StandInMarker { } }
namespace ExtensionsNetworkDefine { class StandInMarker { } }
namespace ModelDefine.Scripts.Character { class StandInMarker { } }
namespace UI.Popup { class StandInMarker { } }
namespace GameDataEditor { class StandInMarker { } }
namespace Unity.Linq { class StandInMarker { } }
namespace StageInfo { public class StageInfo { } }
