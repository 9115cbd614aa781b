// Stand-in for the "Unity UI Extensions" namespace UnityEngine.UI.Extensions: three game files import it but call nothing from it.
namespace UnityEngine.UI.Extensions
{
	internal static class ImportedNamespace
	{
	}
}
