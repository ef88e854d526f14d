// Stand-in for Unity's Input System package: src/ only imports the namespace.
namespace UnityEngine.InputSystem
{
}
