// Stand-in for namespaces of outside libraries that the game's files name only in a `using` line and use
// nothing of (network/protocol layers, SendBird's DLL, U3DXT's iOS helpers, an older SharpZipLib's Checksums).
// An empty namespace does not cross assemblies, so each holds an internal marker class.
namespace Network { internal static class NamespaceMark { } }
namespace Network.SendPacket { internal static class NamespaceMark { } }
namespace Network.RecvPacket { internal static class NamespaceMark { } }
namespace Protocol { internal static class NamespaceMark { } }
namespace ProtocolBuffer { internal static class NamespaceMark { } }
namespace SmartNet { internal static class NamespaceMark { } }
namespace MELTEBEX { internal static class NamespaceMark { } }
namespace Base { internal static class NamespaceMark { } }
namespace ClientDefine { internal static class NamespaceMark { } }
namespace GameTable { internal static class NamespaceMark { } }
namespace SendBirdDLL { internal static class NamespaceMark { } }
namespace U3DXT { internal static class NamespaceMark { } }
namespace U3DXT.Utils { internal static class NamespaceMark { } }
namespace U3DXT.Utils.Extension { internal static class NamespaceMark { } }
namespace U3DXT.Resource { internal static class NamespaceMark { } }
namespace NetworkLibrary.http { internal static class NamespaceMark { } }
namespace NetworkLibrary.http.Error { internal static class NamespaceMark { } }
namespace NetworkLibrary.NetworkLibrary.Http { internal static class NamespaceMark { } }
namespace NetworkLibrary.NetworkLibrary.http { internal static class NamespaceMark { } }
namespace ICSharpCode.SharpZipLib.Checksums { internal static class NamespaceMark { } }
