// Placeholder for types another helper writes (UnityEngine.Camera); delete at merge.
namespace UnityEngine
{
    public class Camera : Behaviour { }
}
