// Namespaces of the maker's framework that game files import but call nothing from (Selririx.Logging, Selririx.Miscellaneous, Selririx.Framework.Views, Selririx.Framework.Extensions).
namespace Selririx.Logging
{
	internal static class ImportedNamespace
	{
	}
}

namespace Selririx.Miscellaneous
{
	internal static class ImportedNamespace
	{
	}
}

namespace Selririx.Framework.Views
{
	internal static class ImportedNamespace
	{
	}
}

namespace Selririx.Framework.Extensions
{
	internal static class ImportedNamespace
	{
	}
}
