/*
 * Shows or hides a loading indicator window, tinting its background with the given color or the
 * inspector default; IsShowing reports the window object's own active flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common
{
  public class LoadIndicatorController : Selririx.Framework.SelririxMonoBehaviour
	{
	public GameObject indicatorWindowObject;
    public Image backgroundImage;

    public Color defaultColor;

	public bool IsShowing
	{
			get{ return indicatorWindowObject.activeSelf; }
	}

    public void Show()
    {
        this.Show(defaultColor);
    }

    public void Show(Color color)
    {
        this.backgroundImage.color = color;
        this.indicatorWindowObject.SetActive(true);
    }

	public void Hide()
	{
		this.indicatorWindowObject.SetActive (false);
	}

	}
}
