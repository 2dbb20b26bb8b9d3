// Stand-in for the Unity engine (UnityEngine.UI): the game's files only name this namespace in a `using`, no type of it.
namespace UnityEngine.UI
{
    internal static class Namespace { }
}
