/*
 * One entry in the log of received presents; its optional item id follows the same kind rule as
 * UserPresent.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
	public class UserPresentReceivedHistory : BaseEntity
	{
		public long id;
		public string itemKind;
		public long itemId;
		public long itemCount;
		public string name;
		public string description;
		public string receivedTime;
		
		public Option<long> ItemId {
			get {
				var kind = GetItemKind();
				// None for stone and unrecognised kinds.
				if( kind == Item.Kind.None || kind == Item.Kind.Stone ) {
					return new None<long>();
				}
				return new Some<long>( itemId );
			}
		}
		
		public Item.Kind GetItemKind()
		{
			return Item.GetKind( itemKind );
		}
	}
}
