// Working replacement of the maker's framework type ActionProgressObject: the gauge that an action object is told about.
namespace Selririx
{
	public interface ActionProgressObject
	{
	}
}
