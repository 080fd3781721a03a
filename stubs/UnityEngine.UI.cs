// Stand-in for Unity's UI module (UnityEngine.UI.dll): GameManager imports the namespace and uses
// none of it, so it holds one empty type that makes the namespace exist.
namespace UnityEngine.UI
{
	internal static class Namespace { }
}
