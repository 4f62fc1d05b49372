// Stand-in for the Unity engine (UnityEngine.EventSystems): the namespace the game imports; nothing in it is called.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}
