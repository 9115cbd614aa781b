/*
 * Elemental resistance buff that stores one element and a rate. Apply turns them into
 * MonsterElementResist entries, another instance counts as a duplicate only for the same element,
 * and Setting picks an icon and label per element.
 */
using System.Linq;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
	public class ResistUpStatus : ExtraStatusBase
	{
		Element element = Element.Fire;
		Rate rate = null;

		public ResistUpStatus(Element element, int rate, bool isDuplicatable = false)
		{
			this.element = element;
			this.rate = new Rate(rate);
			this.isDuplicatable = isDuplicatable;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			MonsterParameterCorrection correction = new MonsterParameterCorrection();

			// All becomes four entries with the same rate, one each for Fire, Earth, Air and
			// Water; any other element, None included, adds a single entry.
			if (element == Element.All)
			{
				correction.resist.Add(new MonsterElementResist(Element.Fire, rate));
				correction.resist.Add(new MonsterElementResist(Element.Earth, rate));
				correction.resist.Add(new MonsterElementResist(Element.Air, rate));
				correction.resist.Add(new MonsterElementResist(Element.Water, rate));
			}
			else
			{
				correction.resist.Add(new MonsterElementResist(element, rate));
			}

			return correction + monsterParameterCorrection;
		}

		public override bool IsDuplicate(ExtraStatus extraStatus)
		{
			// Exact runtime-type match, so an All buff and a Fire buff are not duplicates of each
			// other.
			if (this.GetType() == extraStatus.GetType())
			{
				ResistUpStatus status = extraStatus as ResistUpStatus;
				return status.element == this.element;
			}
			return false;
		}

		public override ExtraStatusSetting Setting()
		{
			// Water gives icon 5; All and None keep the fallback of 1, and for None the
			// GetViewName call below throws InvalidEnumArgumentException.
			int iconId = 1;
			switch (element)
			{
				case Element.Fire:
					iconId = 4;
					break;
				case Element.Water:
					iconId = 5;
					break;
				case Element.Air:
					iconId = 6;
					break;
				case Element.Earth:
					iconId = 7;
					break;
			}
			return ExtraStatusSetting.CreateDefenseBuff(iconId, "{0}属性耐性UP".Formats(Elements.GetViewName(element)));
		}
	}
}
