/*
 * Toggles an icon mark image and places it by size and local x and y, keeping its current z.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
  public class IconMarkInfoController : Selririx.Framework.SelririxMonoBehaviour
	{
    public Image iconMarkImage;


		public void Show()
    {
			this.iconMarkImage.enabled = true;
		}

    public void Hide()
    {
			this.iconMarkImage.enabled = false;
		}


    public void SetView(Vector2 localPosition, Vector2 sizeDelta)
    {
			this.rectTransform.sizeDelta = sizeDelta;
      this.transform.localPosition = new Vector3(localPosition.x, localPosition.y,this.transform.localPosition.z);
    }
	}
}
