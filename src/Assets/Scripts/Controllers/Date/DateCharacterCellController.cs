/*
 * Cell in the date character list whose Image is cached in Awake and tinted through SetColor to
 * show a selected or inactive state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date {
	[RequireComponent(typeof(Image))]
	public class DateCharacterCellController : Framework.SelririxMonoBehaviour {

		private Image image;

		public DateCharacterCellController() {
		}
		
		private void Awake() {
			image = GetComponent<Image>();
		}
		
		private void Start() {
		}
		
		private void Update() {
		}

		public void SetColor(Color color) {
			image.color = color;
		}

	}

}
