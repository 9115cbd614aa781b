/*
 * Defines the elements and static helpers that parse an element from text, give its sort order and
 * view name, and decide affinity. The four real elements form a cycle in which Fire beats Earth,
 * Earth beats Air, Air beats Water and Water beats Fire.
 */
using System;
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models
{
	public enum Element
	{
		None,
		Fire,
		Water,
		Air,
		Earth,
		All
	}

	public class Elements
	{
		public static Element GetElement(string name)
		{
			// Any name ParseOption cannot map throws InvalidEnumArgumentException carrying that
			// name.
			Option<Element> opt = Enum<Element>.ParseOption(name, true);
			if (opt.IsDefined())
			{
				return opt.Get();
			}
			throw new InvalidEnumArgumentException(name);
		}

		public static int GetSortNum(Element element)
		{
			switch (element)
			{
				case Element.Fire:
					return 1;
				case Element.Water:
					return 2;
				case Element.Air:
					return 3;
				case Element.Earth:
					return 4;
				default:
					// None and All have no sort number and throw here.
					throw new InvalidEnumArgumentException();
			}
		}

		public static string GetViewName(Element element)
		{
			switch (element)
			{
				case Element.Fire:
					return "炎";
				case Element.Water:
					return "水";
				case Element.Air:
					return "風";
				case Element.Earth:
					return "土";
				case Element.All:
					return "全";
				default:
					throw new InvalidEnumArgumentException();
			}
		}

		/// <summary>
		/// Follows the cycle: IsEnhanced(Water, Fire) is true; None or All as attacker is never
		/// enhanced.
		/// </summary>
		public static bool IsEnhanced(Element attackElement, Element defenseElement)
		{
			switch (attackElement)
			{
				case Element.Fire:
					return defenseElement == Element.Earth;
				case Element.Earth:
					return defenseElement == Element.Air;
				case Element.Air:
					return defenseElement == Element.Water;
				case Element.Water:
					return defenseElement == Element.Fire;
				default:
					return false;
			}
		}

		/// <summary>
		/// Mirror of IsEnhanced: IsWeaken(a, d) equals IsEnhanced(d, a), so Fire attacking Water is
		/// weakened.
		/// </summary>
		public static bool IsWeaken(Element attackElement, Element defenseElement)
		{
			switch (attackElement)
			{
				case Element.Fire:
					return defenseElement == Element.Water;
				case Element.Earth:
					return defenseElement == Element.Fire;
				case Element.Air:
					return defenseElement == Element.Earth;
				case Element.Water:
					return defenseElement == Element.Air;
				default:
					return false;
			}
		}
	}
}
