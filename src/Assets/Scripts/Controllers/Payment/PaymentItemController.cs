/*
 * Displays one purchasable product row and reports its product id through onPurchaseStart when the
 * buy button is tapped. Initialize fills the texts and, when the user may not buy, swaps the buy
 * button for the limitation text.
 */
namespace Selririx.Moefan.Controllers.Payment {

    using Selririx.Framework;
    using System;
    using UnityEngine.UI;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Utils;

    public class PaymentItemController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Has no default handler, so OnTap checks it for null.
        /// </summary>
        public event Action<string> onPurchaseStart;

        public Text amountText;

        public Text descriptionText;

        public Text priceText;

        public Button buyButton;

        public Text buyingLimitation;

        string productId;

        /// <summary>
        /// productId is stored for OnTap; userCanBuy defaults to true, which leaves the button as
        /// set in the prefab.
        /// </summary>
        public void Initialize(string productId, int amount, string description, string price, bool userCanBuy = true) {
            amountText.text = amount.ToStringWithComma();
            descriptionText.text = description;
            priceText.text = price;
            this.productId = productId;
            if (!userCanBuy) {
                SetUserNotAllowedToBuy();
            }
        }

        void SetUserNotAllowedToBuy() {
            // Hides the buy button and shows the limitation text in its place.
            buyButton.gameObject.SetActive(false);
            buyingLimitation.gameObject.SetActive(true);
        }

        public void OnTap() {
            if (onPurchaseStart != null) {
                onPurchaseStart(productId);
            }
        }
    }
}
