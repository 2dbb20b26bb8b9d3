// Stand-in for the Unity engine (UnityEngine.EventSystems): the game's files only name this namespace in a `using`, no type of it.
namespace UnityEngine.EventSystems
{
    internal static class Namespace { }
}
