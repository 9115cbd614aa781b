/*
 * Hosts overlay windows under a body object, all sharing one background Image.
 */
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Views.Swipe;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class OverlayWindowContainerController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Image background;
        public GameObject body;

        public T Open<T>(GameObject prefab)
            where T : OverlayWindowContentController
        {
            // Instantiates the prefab and attaches it under body. Initialize then hands over the
            // shared background, turning it on and adding a swipe lock. The prefab must carry a T
            // component.
            var obj = Instantiate(prefab);
            body.AppendChild(obj);

            T result = obj.GetComponent<T>();
            result.Initialize(background);

            return result;
        }

        public void AllClose()
        {
            // Assumes each child of body has an OverlayWindowContentController. Destroy is
            // deferred to the end of the frame, so closing windows inside the loop does not
            // disturb the iteration.
            foreach (Transform child in body.transform) {
                var c = child.GetComponent<OverlayWindowContentController>();
                c.Close();
            }
        }
    }
}
