/*
 * Fills one present box cell with an item's icon, name, count, description and remaining time, and
 * wires its receive button. Each setter writes one UI element, and icon choice is left to
 * ItemIconController.
 */
namespace Selririx.Moefan.Controllers.PresentBox {
    using Selririx.Framework;
    using Selririx.Moefan.Models.Entities;
    using System;
    using UnityEngine.UI;

    /// <summary>
    /// プレゼントボックスのセルのコントローラー
    /// </summary>
    public class PresentBoxCellController : SelririxMonoBehaviour {

        public ItemIconController itemIconController;

        /// <summary>
        /// アイテムの名前
        /// </summary>
        public Text itemName;

        /// <summary>
        /// アイテムの個数
        /// </summary>
        public Text itemCount;

        /// <summary>
        /// アイテムの説明
        /// </summary>
        public Text itemDescription;

        /// <summary>
        /// アイテムの有効期限
        /// </summary>
        public Text itemExpiry;

        /// <summary>
        /// 受け取りボタン
        /// </summary>
        public Button receiveButton;

        /// <summary>
        /// アイテム種類で、アイテムのアイコンを初期化する
        /// </summary>
        /// <param name="itemKind">アイテムの種類</param>
        /// <param name="value">アイテムの数値</param>
        public void SetIcon(Item.Kind itemKind, long value) {
            // Icon choice, including the exception for unknown kinds, is left to
            // ItemIconController.
            itemIconController.InitializeIcon(itemKind, value);
        }

        /// <summary>
        /// アイテムの名前でセルを初期化する
        /// </summary>
        /// <param name="name">アイテムの名前</param>
        public void SetName(string name) {
            itemName.text = name;
        }

        /// <summary>
        /// アイテムの個数でセルを初期化する
        /// </summary>
        /// <param name="count">アイテムの個数</param>
        public void SetCount(long count) {
            // Counts above 1 show like "x 3"; a count of 1, 0 or below leaves the text empty.
            if (count > 1) {
                itemCount.text = string.Format("x {0}", count);
            } else {
                itemCount.text = string.Empty;
            }
        }

        /// <summary>
        /// アイテムの説明でセルを初期化する
        /// </summary>
        /// <param name="description">アイテムの説明</param>
        public void SetDescription(string description) {
            itemDescription.text = description;
        }

        /// <summary>
        /// アイテムの有効期限でセルを初期化する
        /// </summary>
        public void SetExpiry(string expiry) {
            // A null expiry means the item does not expire.
            if (expiry == null) {
                itemExpiry.text = "無期限";
                return;
            }
            // DateTime.Parse uses the current culture and throws FormatException on an unparsable
            // string.
            DateTime dateTime = DateTime.Parse(expiry);
            var timespan = dateTime - DateTime.Now;
            // Only the largest nonzero unit is shown, truncated: 1 day 23 hours shows 1日, 0 days 5
            // hours 40 minutes shows 5時間, and only seconds left shows 1分.
            if (timespan.Days != 0) {
                itemExpiry.text = string.Format("あと{0}日", timespan.Days);
            } else if (timespan.Hours != 0) {
                itemExpiry.text = string.Format("あと{0}時間", timespan.Hours);
            } else if (timespan.Minutes != 0) {
                itemExpiry.text = string.Format("あと{0}分", timespan.Minutes);
            } else if (timespan.Seconds != 0) {
                itemExpiry.text = string.Format("あと1分");
            } else {
                // An exactly zero difference shows nothing.
                itemExpiry.text = string.Empty;
            }
        }

        /// <summary>
        /// 受け取りボタンが押されたときのアクションを設定する
        /// </summary>
        /// <param name="action">受け取りボタンが押されたときのアクション</param>
        public void SetOnReceiveClick(Action action) {
            // Each call adds another listener, so calling it twice on the same cell runs both
            // actions on one tap.
            receiveButton.onClick.AddListener(() => { action(); });
        }
    }
}
