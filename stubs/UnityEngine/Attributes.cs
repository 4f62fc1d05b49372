// Stand-in for the Unity engine (UnityEngine): inspector attributes.
namespace UnityEngine
{
    public class HideInInspector : System.Attribute { }
    public class SerializeField : System.Attribute { }
}
