// Stand-in for the BaseFramework logging namespace BaseFramework.Common.Log: two game files import it but call nothing from it.
namespace BaseFramework.Common.Log
{
	internal static class ImportedNamespace
	{
	}
}
