/*
 * Shows one gacha's name as a title and reports a tap by raising onTap with that gacha. Initialize
 * must run first, or OnTap passes a null gacha.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Gacha
{
    public class GachaPanelController : SelririxMonoBehaviour
    {
        public Text title;

        private Models.Entities.Gacha gacha;
        /// <summary>
        /// Starts as a no-op lambda, so OnTap can invoke it with no subscribers and needs no null
        /// check.
        /// </summary>
        public event System.Action<Models.Entities.Gacha> onTap = (gacha) => { };

        // ===============================================
        // Initialize

        public void Initialize(Models.Entities.Gacha gacha)
        {
            this.gacha = gacha;
            title.text = this.gacha.name;
        }

        // ===============================================
        // Event

        public void OnTap()
        {
            onTap(gacha);
        }
    }
}
