// Stand-in for com.ootii.Messages (message dispatcher): the game only names the namespace in a `using`
// (src/CCharacterUI.cs) and calls nothing of it. An empty namespace does not cross assemblies, so it holds
// an internal marker class.
namespace com.ootii.Messages { internal static class NamespaceMark { } }
