/*
 * Chooses the icon sprite for an item kind. Most kinds use a fixed sprite set on the component.
 * Monster items load their icon from MonsterResourceManager using the item value, and any other
 * kind throws.
 */
namespace Selririx.Moefan.Controllers.PresentBox {
    using Selririx.Framework;
    using Selririx.Moefan.Models.Entities;
    using UnityEngine;
    using UnityEngine.UI;

    public class ItemIconController : SelririxMonoBehaviour {

        public Sprite goldSprite;

        public Sprite stoneSprite;

        public Sprite gachaTicketSprite;

        public Sprite gachaPointSprite;

        public Sprite questPointSprite;

        public Sprite areaKeySprite;

        public Image iconImage;

        /// <summary>
        /// value is used only for Monster items, where it is passed to ReadIconImage.
        /// </summary>
        public void InitializeIcon(Item.Kind itemKind, long value) {
            // Cleared first, so an unknown kind that throws leaves no previous icon showing.
            iconImage.overrideSprite = null;
            switch (itemKind) {
                case Item.Kind.Gold:
                    iconImage.overrideSprite = goldSprite;
                    break;
                case Item.Kind.Stone:
                    iconImage.overrideSprite = stoneSprite;
                    break;
                case Item.Kind.GachaTicket:
                    iconImage.overrideSprite = gachaTicketSprite;
                    break;
                case Item.Kind.GachaPoint:
                    iconImage.overrideSprite = gachaPointSprite;
                    break;
                case Item.Kind.QuestPoint:
                    iconImage.overrideSprite = questPointSprite;
                    break;
                case Item.Kind.Monster:
                    iconImage.overrideSprite = ApplicationSelririxMonoBehaviour<Managers.MonsterResourceManager>.Instance.ReadIconImage(value);
                    break;
                case Item.Kind.AreaKey:
                    iconImage.overrideSprite = areaKeySprite;
                    break;
                default:
                    // Kinds not listed above throw InvalidOperationException instead of showing a
                    // wrong icon.
                    throw new System.InvalidOperationException();
            }
        }
    }
}
