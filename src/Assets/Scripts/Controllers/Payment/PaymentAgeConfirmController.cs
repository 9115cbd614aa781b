/*
 * Lets the user pick an age band before paying and reports that band's monthly spending limit
 * through onTap. The bands are up to 15 (5000), 16 to 19 (20000) and 20 or older (no limit). Start
 * writes each band's limit into its label, and the three tap methods raise onTap with the matching
 * Option.
 */
namespace Selririx.Moefan.Controllers.Payment {
    using System;
    using Selririx.Framework;
    using Selririx.Moefan.Utils;
    using UnityEngine.UI;
    using Selririx.Moefan.Utils.Extensions;

    public class PaymentAgeConfirmController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Starts with an empty handler so it can be raised with no subscriber and no null check.
        /// </summary>
        public event Action<Option<long>> onTap = (maybeLimitation) => {};

        public Text text00to15;

        public Text text16to19;

        public Text text20toXX;

        readonly Option<long> limitation00to15 = new Some<long>(5000);
        readonly Option<long> limitation16to19 = new Some<long>(20000);
        readonly Option<long> limitation20toXX = new None<long>();

        void Start () {
            SetLimitation(text00to15, limitation00to15);
            SetLimitation(text16to19, limitation16to19);
            SetLimitation(text20toXX, limitation20toXX);
        }

        /// <summary>
        /// Some values are written as a monthly limit using ToStringWithComma, and None is written
        /// as no limit.
        /// </summary>
        void SetLimitation(Text text, Option<long> maybeLimitation) {
            if (maybeLimitation.IsDefined()) {
                var limitation = maybeLimitation.Get();
                text.text = "(1か月 {0}円まで)".Formats(limitation.ToStringWithComma());
            } else {
                text.text = "(制限なし)";
            }
        }

        public void OnTap00to15() {
            onTap(limitation00to15);
        }

        public void OnTap16to19() {
            onTap(limitation16to19);
        }

        public void OnTap20toXX() {
            onTap(limitation20toXX);
        }
    }
}
