// Stand-in for DOTween's namespace DG.Tweening: two game files import it but call nothing from it.
namespace DG.Tweening
{
	internal static class ImportedNamespace
	{
	}
}
