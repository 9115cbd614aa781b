/*
 * Component that only shows or hides its own game object through SetDisplay.
 */
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class AbsoluteController : SelririxMonoBehaviour
    {
        void Awake()
        {
        }

        void Start()
        {
        }

        void Update()
        {

        }

        public void SetDisplay(bool display)
        {
            gameObject.SetActive(display);
        }
    }
}
