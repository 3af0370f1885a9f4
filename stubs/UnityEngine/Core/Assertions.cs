// Stand-in for UnityEngine.Assertions: imported by the code but nothing in it is used; the namespace only has to exist.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}
