/*
 * Holds placement rectangles for a monster in several views, with an optional one for the battle
 * pose.
 */
using UnityEngine;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models
{
	public class MonsterPosition
	{
		public MonsterPositionRect l;
		public MonsterPositionRect s;
		public MonsterPositionRect br;
		public Option<MonsterPositionRect> mbp;
		
		public MonsterPositionRect Large()
		{
			return l;
		}
		
		public MonsterPositionRect Short()
		{
			return s;
		}
		
		public MonsterPositionRect BattleResult()
		{
			return br;
		}
		
		public Option<MonsterPositionRect> BattlePoseOption()
		{
			return mbp;
		}
	}
		
	public class MonsterPositionRect
	{
		public int w;	
		public int h;
		public int x;
		public int y;
		
		public Vector2 MiddleCenter()
		{
			// x and y are returned unchanged, with no offset by width or height.
			return new Vector2( x, y );
		}

		public Vector2 Size()
		{
			return new Vector2( w, h );
		}
	}
}
