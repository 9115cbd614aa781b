/*
 * Fills a monster profile panel from a WrappedUserMonster: name, leader mark, description, voice
 * button and voice actor label. SetMonster scrolls the description back to the top. It also asks
 * UserDataManager whether this monster is the current user's leader.
 */
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class MonsterProfileSetController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Text characterName;
        public Image characterMark;
        public Sprite characterMarkOshiMusu;
        public RarityMarkController rarityMarkController;
        public ScrollRect scrollrect;
        public Text descriptionText;
        public VoiceButtonController voiceButtonController;
        public Image mainVisualImage;
        public GameObject mainVisualViewObject;
        public Text characterVoiceLabel;

        private WrappedUserMonster wrappedUserMonster;

        private void Start()
        {

            // Start runs once before the first frame. The rarity mark is set only here, so it
            // reflects a monster assigned before then and is not updated by a later SetMonster.
            if (this.wrappedUserMonster != null)
            {
                rarityMarkController.Visibility = true;
                rarityMarkController.Rarity = this.wrappedUserMonster.Monster.rarity;
            }
        }

        public void SetMonster(WrappedUserMonster wrappedUserMonster)
        {
            // 1 is the top for verticalNormalizedPosition, so each new monster starts scrolled up.
            this.scrollrect.verticalNormalizedPosition = 1.0f;
            this.wrappedUserMonster = wrappedUserMonster;

            // キャラ名取得
            this.characterName.text = wrappedUserMonster.Monster.name;

            // リーダー表示取得
            bool leader = UserDataManager.Instance.CurrentUser.isLeaderMonster(wrappedUserMonster.UserMonster.id);
            // The mark object is shown only when this user monster's id is the current user's
            // leader.
            if (leader)
            {
                this.characterMark.gameObject.SetActive(true);
            }
            else
            {
                this.characterMark.gameObject.SetActive(false);
            }

            // 説明文章取得
            this.descriptionText.text = wrappedUserMonster.Monster.description;

            // キャラボイス設定
            this.voiceButtonController.SetUserMonster(wrappedUserMonster.UserMonster);
            this.voiceButtonController.SetDisplay();

            // キャラクターボイス表示
            if (wrappedUserMonster.Monster.characterVoiceName != null)
            {
                this.characterVoiceLabel.gameObject.SetActive(true);
                this.characterVoiceLabel.text = "CV:{0}".Formats(wrappedUserMonster.Monster.characterVoiceName);
            }
            else
            {
                // Only a null name clears and hides the label; an empty name takes the branch
                // above and shows "CV:" with nothing after it.
                this.characterVoiceLabel.text = string.Empty;
                this.characterVoiceLabel.gameObject.SetActive(false);
            }
        }
    }
}
