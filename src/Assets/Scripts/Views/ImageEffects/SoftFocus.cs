using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Views.ImageEffects {
	/// <summary>
	/// カメラのソフトフォーカス効果. focus の間だけ掛かる.
	/// </summary>
	[RequireComponent (typeof(Camera))]
	public class SoftFocus : SelririxMonoBehaviour {
		
		/// <summary>
		/// Nothing in this class reads the flag.
		/// </summary>
		public bool focus;
	}
}
