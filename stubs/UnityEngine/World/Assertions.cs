// Stand-in for Unity's UnityEngine.Assertions namespace: the game imports it but calls nothing in it
// (its Assert calls bind to the project's own Assert), so the namespace only has to exist.
namespace UnityEngine.Assertions
{
    internal static class AssertionsNamespace
    {
    }
}
