/*
 * Fills a status panel for one monster with its name, icon, rarity, level and experience gauge,
 * affection level, plus values, leader mark, skills and leader skill. SetMonster only stores the
 * wrapper and the album flag and builds the three-icon list, and Start later reads them, so
 * SetMonster must be called before Unity runs Start. Album mode hides level progress, affection,
 * plus values and the higher-level skill section. Skill taps reach OnSkillChange but change
 * nothing until SetDefaultSkill sets canSelected; ResetSelected clears it again and replays the
 * stat animations through InitMonsterStatus.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.MonsterList;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// モンスター（リーダー）のステータス関連情報を表示するだけのクラス
    /// </summary>
    /// <remarks>
    /// ※リーダーのステータスを表示するだけなので、単方向バインディングのみ！
    /// </remarks>
    public class MonsterStatusSetController : SelririxMonoBehaviour 
    {
        // モンスター名
        public Text characterName;
        // モンスター画像
        public Image characterIcon;
        // レベル
        public Text characterLevel;
        // 経験値
        public Text characterExp;
        // 経験値ラベル
        public Text characterExpLabel;        
        // 経験値ゲージ
        public Slider characterExpGauge;
        // 予測経験値ゲージ
        public RectTransform characterEstimateExpGauge;
        // 親愛度レベル
        public Text characterLoveLevel;
        // 親愛度レベル最大
        public Image characterLoveLevelMax;
        // 親愛度経験値
        public Text characterLoveExp;
        // 親愛度経験値ラベル
        public Text characterLoveExpLabel;
        // 親愛度経験値ゲージ
        public Slider characterLoveExpGauge;
        // 体力+
        public Text characterLifePointPlus;
        // 攻撃力+
        public Text characterAttackPowerPlus;
        // 回復力+
        public Text characterCurePowerPlus;
        // 素早さ+
        public Text characterSpeedPlus;        
        // リーダーマーク
        public Image characterMark;
        // 推しムスSp
        public Sprite characterMarkOshiMusu;
        // サブメンバーSp
        public Sprite characterMarkProtected;

        // レベルラベル
        public GameObject levelLabelObject;
        // 最大レベルラベル
        public GameObject maxLevelLabelObject;
        // 最大レベル表記
        public Text maxLevelDetail;
        // レベルラベルと経験値の間ののすきま
        public GameObject levelRestExpObject;
        // 経験値を表示するオブジェクト
        public GameObject expGaugeObject;

        // 体力
        public ToggleAnimationTextController characterLifePoint;
        // 攻撃力
        public ToggleAnimationTextController characterAttackPower;
        // 回復力
        public ToggleAnimationTextController characterCurePower;
        // 素早さ
        public ToggleAnimationTextController characterSpeed;

        // スキルとレアリティーマークを表示するオブジェクト（リーダースキルのみでスキルが無いモンスターは表示しない）
        public GameObject skillAreaGameObject;

        // リーダースキルを表示するオブジェクト（スキルのみでリーダースキルが無いモンスターは表示しない）
        public GameObject leaderSkillAreaGameObject;

        // スキルアイコン
        public SkillIconCellController skill1IconCellController;
        public SkillIconCellController skill2IconCellController;
        public SkillIconCellController skill3IconCellController;

        // リーダースキルアイコン
        public SkillIconCellController leaderSkillIconCellController;
        // リーダースキル名
        public Text leaderSkillNameText;
        // リーダースキル説明
        public Text leaderSkillDescriptionText;

        // 親愛度を表示するオブジェクト（スキルのみでリーダースキルが無いモンスターは表示しない）
        public GameObject loveExpAreaObject;

        // スキルの説明を表示するコントローラ
        public Text skillName;
        public Text recastTurn;
        public Text skillDescription;

        // スキルの説明表示の中でレベルの高いスキル説明表示
        public GameObject skillDetailLevelsObject;
        // スキルレベルの説明を表示するコントローラ
        public SkillLevelInfoListController skillLevelInfoListController;

        // レアリティマークのコントローラ
        public RarityMarkController rarityMarkController;
                
        // 需要なWrapperクラスを所持
        WrappedUserMonster wrappedUserMonster;

        //リーダースキルタップ可能性
        bool canSelected = false;

        // Skill アイコンリスト
        List<SkillIconCellController> skillIcons;

        // 図鑑モードかどうか
        private bool isAlbumMode;

        /// <summary>
        /// Unity runs this once, so the panel shows the monster that was set before then. A later
        /// SetMonster call stores new data but does not redraw anything by itself.
        /// </summary>
        void Start() {
            var wum = wrappedUserMonster;

            // モンスター名
            characterName.text = "{0}".Formats(wum.Monster.name);
            
            // モンスター画像
            var cellTipID = wum.Monster.GetBattleImageId();
            // The icon sprite is looked up by the monster's battle image id.
            characterIcon.sprite = MonsterResourceManager.Instance.ReadIconImage(cellTipID);

            rarityMarkController.Visibility = true;
            rarityMarkController.Rarity = wum.Monster.rarity;

            // レベル
            if (isAlbumMode)
            {
                // In album mode the max-level label takes the place of the level label, the plain
                // level number is shown, and the gap and experience gauge objects are hidden.
                levelLabelObject.SetActive(false);
                maxLevelLabelObject.SetActive (true);

                // maxLevelDetail is optional on this panel, so it is touched only when it is
                // assigned, in both branches.
                if(maxLevelDetail != null)
                {
                    maxLevelDetail.gameObject.SetActive(false);
                }
                characterLevel.text = string.Format("{0}", wum.UserMonster.level);

                levelRestExpObject.SetActive(false);
                expGaugeObject.SetActive(false);
            }
            else
            {
                levelLabelObject.SetActive(true);
                maxLevelLabelObject.SetActive (false);
                if(maxLevelDetail != null)
                {
                    maxLevelDetail.gameObject.SetActive(true);
                    // For example, a maximum level of 50 gives "（最大Lv.50）".
                    maxLevelDetail.text = "（最大Lv.{0}）".Formats(wum.MonsterParameter.GetMaxLevel());
                }

                // At the level cap the level text reads "MAX" instead of a number.
                if (wum.IsLevelMax())
                {
                    characterLevel.text = "MAX";
                }
                else
                {
                    characterLevel.text = string.Format("{0}", wum.UserMonster.level);
                }
                
                // Remaining experience and the gauge are shown only when the current user owns
                // this monster. For another user's monster the text, gauge and label are hidden.
                if (UserDataManager.Instance.CurrentUser.id == wum.UserMonster.userId)
                {
                    // 経験値
                    characterExp.text = string.Format("{0}", wum.GetCurrentRemainExpToNextLevel());
                    // 経験値ゲージ
                    SetGaugeValue(wum);
                } 
                else
                {
                    characterExp.gameObject.SetActive(false);
                    characterExpGauge.gameObject.SetActive(false);
                    characterExpLabel.gameObject.SetActive(false);
                }
            }

            // The affection area appears only for Normal category monsters outside album mode.
            // Every other case hides the whole area.
            if (wum.Monster.GetCategory() == Monster.Category.Normal && !isAlbumMode)
            {
                loveExpAreaObject.SetActive (true);
                // 親愛度レベル
                if (characterLoveLevel != null)
                {
                    // Level 5 or higher counts as maxed: the max image replaces the level number,
                    // and the remaining-experience text and label are hidden.
                    if (wum.UserMonster.currentLoveLevel.level >= 5) 
                    {
                        characterLoveLevelMax.gameObject.SetActive (true);
                        characterLoveLevel.gameObject.SetActive (false);
                        characterLoveExp.gameObject.SetActive (false);
                        characterLoveExpLabel.gameObject.SetActive (false);
                    } else 
                    {
                        characterLoveLevel.text = string.Format ("{0}", wum.UserMonster.currentLoveLevel.level);
                        // 親愛度経験値
                        characterLoveExp.text = string.Format ("{0}", wum.GetCurrentRemainExpToNextLoveLevel ());
                    }
                }
                // 親愛度経験値ゲージ
                if (UserDataManager.Instance.CurrentUser.id == wum.UserMonster.userId) 
                {
                    // This runs whenever the owner matches, even when the level texts above were
                    // hidden for a maxed level.
                    SetLoveExpGaugeValue(wum);
                } 
                else 
                {
                    // These are hidden for another user's monster in the same way as the level
                    // experience.
                    characterLoveExp.gameObject.SetActive(false);
                    characterLoveExpLabel.gameObject.SetActive(false);
                    characterLoveExpGauge.gameObject.SetActive(false);
                }
            }
            else
            {
                loveExpAreaObject.SetActive (false);
            }
            
            // プラスステータス
            if (isAlbumMode)
            {
                characterLifePointPlus.gameObject.SetActive   (false);
                characterAttackPowerPlus.gameObject.SetActive (false);
                characterCurePowerPlus.gameObject.SetActive   (false);
                characterSpeedPlus.gameObject.SetActive       (false);
            }
            else
            {
                // Each value is written as "+n" even when it is zero, so 0 shows as "+0".
                characterLifePointPlus.text = string.Format("+{0}", wum.UserMonster.lifePointPlus);
                characterAttackPowerPlus.text = string.Format("+{0}", wum.UserMonster.attackPowerPlus);
                characterCurePowerPlus.text = string.Format("+{0}", wum.UserMonster.curePowerPlus);
                characterSpeedPlus.text = string.Format("+{0}", wum.UserMonster.speedPlus);
            }

            // ステータスアニメーションを設定
            InitMonsterStatus();
            
            // もし、リーダーならばマーク付与
            if (UserDataManager.Instance.CurrentUser.isLeaderMonster(wum.UserMonster.id)) 
            {
                characterMark.gameObject.SetActive(true);
            } 
            else 
            {
                characterMark.gameObject.SetActive(false);
            }

            // スキルの内容をセット
            if (wum.Monster.GetCategory() == Monster.Category.Normal)
            {
                skillAreaGameObject.SetActive(true);

                var skills = wum.Skills;
                // Icon i gets skill i, so no more than three skills are expected. An icon with no
                // skill has its button disabled, so it can never send a tap.
                for(int i=0; i < skills.Count; i++) {
                    if (skills[i] != null)
                    {
                        skillIcons[i].SetSkill(skills[i]);
                        // Level text is hidden in album mode.
                        skillIcons[i].ShowLevelText = !isAlbumMode;
                        // Only the three skill icons subscribe to taps here. The leader icon is
                        // filled but never wired to OnSkillChange.
                        skillIcons[i].onTap += OnSkillChange;
                        skillIcons[i].button.interactable = true;
                    } else {
                        skillIcons[i].button.interactable = false;
                    }
                }
                
                leaderSkillAreaGameObject.SetActive(true);

                // リーダースキルの表示内容
                Option<UserSkill> leaderSkill = wum.LeaderSkill;
                if (leaderSkill.IsDefined())
                {
                    // The leader skill's name and description come from its skill data, not from
                    // the user skill fields that OnSkillChange uses for the other icons.
                    var ls = leaderSkill.Get();
                    leaderSkillIconCellController.SetSkill(ls);
                    // リーダースキルだけは、スキルレベルを表示しない
                    leaderSkillNameText.text         = ls.skill.name;
                    leaderSkillDescriptionText.text  = ls.skill.description;                
                }
                else
                {
                    // Without a leader skill the name shows "なし" and the description is left
                    // empty.
                    leaderSkillNameText.text = "なし";
                    leaderSkillDescriptionText.text = string.Empty;
                }
            }
            else
            {
                skillAreaGameObject.SetActive(false);
                leaderSkillAreaGameObject.SetActive(false);
            }
        }
        
        // モンスター設定
        public void SetMonster(WrappedUserMonster m, bool isAlbumMode) 
        {
            // Only stores the values; Start, which runs later, does the drawing.
            wrappedUserMonster = m;
            this.isAlbumMode = isAlbumMode;

            skillIcons = new List<SkillIconCellController>
            {
                skill1IconCellController, 
                skill2IconCellController,
                skill3IconCellController,
            };
        }

        // Leader Scene 内 Status 部分のスキル2、3自動選択時の表示反映処理
        public void SetDefaultSkill()
        {
            // The flag has to be set before the call, or OnSkillChange would return at its guard.
            canSelected = true;
            if (skillIcons.Count > 0)
            {
                OnSkillChange(skillIcons[0]);
            }
        }

        // 全て未選択にする
        public void ResetSelected() 
        {
            // Clearing the flag blocks later taps. The skill texts and level list keep their last
            // content, and only the highlight is removed.
            canSelected = false;
            foreach(var skillIcon in skillIcons)
            {
                skillIcon.SetSelected(false);
            }
            // Replays the four stat animations from their starting values.
            InitMonsterStatus();
        }

        /// <summary>
        /// Each stat gets its total as text. A plus part is added only when that stat's plus count
        /// is above zero and album mode is off, and that part comes from the matching PlusPower
        /// value, not from the raw count. Render is called last, once all four stats are
        /// initialized.
        /// </summary>
        private void InitMonsterStatus()
        {
            var wum = wrappedUserMonster;

            // 体力の初期化
            if (wum.UserMonster.lifePointPlus > 0 && !isAlbumMode)
            {
                characterLifePoint.Initialize(ToValueText(wum.LifePoint), ToPlusValueText(wum.LifePointPlusPower));
            }
            else
            {
                characterLifePoint.Initialize(ToValueText(wum.LifePoint));
            }

            // 攻撃力の初期化
            if (wum.UserMonster.attackPowerPlus > 0 && !isAlbumMode)
            {
                characterAttackPower.Initialize(ToValueText(wum.AttackPower), ToPlusValueText(wum.AttackPowerPlusPower));
            }
            else
            {
                characterAttackPower.Initialize(ToValueText(wum.AttackPower));
            }

            // 回復力の初期化
            if (wum.UserMonster.curePowerPlus > 0 && !isAlbumMode)
            {
                characterCurePower.Initialize(ToValueText(wum.CurePower), ToPlusValueText(wum.CurePowerPlusPower));
            }
            else
            {
                characterCurePower.Initialize(ToValueText(wum.CurePower));
            }

            // 素早さの初期化
            if (wum.UserMonster.speedPlus > 0 && !isAlbumMode)
            {
                characterSpeed.Initialize(ToValueText(wum.Speed), ToPlusValueText(wum.SpeedPlusPower));
            }
            else
            {
                characterSpeed.Initialize(ToValueText(wum.Speed));
            }

            // ステータスアニメーションを実施
            characterLifePoint.Render();
            characterAttackPower.Render();
            characterCurePower.Render();
            characterSpeed.Render();
        }

        // Skill タップ時の表示反映処理
        private void OnSkillChange(SkillIconCellController skillIconCellController) 
        {
            // Taps are ignored until SetDefaultSkill enables selection, and again after
            // ResetSelected.
            if (!canSelected)
            {
                return;
            }

            var userSkill = skillIconCellController.UserSkill;
            // A null skill clears the three texts and returns, leaving the highlight and the level
            // list unchanged.
            if (userSkill == null)
            {
                this.skillName.text = String.Empty;
                this.recastTurn.text = String.Empty;
                this.skillDescription.text = String.Empty;
                return;
            }

            this.skillName.text = userSkill.name;
            this.recastTurn.text = "{0}".Formats(userSkill.recast);
            this.skillDescription.text = userSkill.description;

            //全てのIconを未選択状態にする
            foreach(var skillIcon in skillIcons)
            {
                // Only the three skill icons are cleared, since the leader icon is not selectable
                // here.
                skillIcon.SetSelected(false);
            }

            //タップした見た目に切り替える
            skillIconCellController.SetSelected(true);
            
            // スキルレベル情報表示初期化
            skillLevelInfoListController.Reset();
            // In album mode the higher-level section is hidden as a whole, not filled.
            if (isAlbumMode)
            {
                skillDetailLevelsObject.SetActive(false);
            }
            else
            {
                // レベルの高いスキル説明表示
                foreach (var skillLevel in skillIconCellController.UserSkill.skill.levels)
                {
                    // Levels above 1 are listed, and each is flagged when the user's skill level
                    // is lower. For example, user level 3 with entries 2, 3 and 4 gives false,
                    // false and true.
                    if (skillLevel.level > 1)
                    {
                        skillLevelInfoListController.SetSkillLevelInfo(skillLevel.level, skillLevel.description.ToString(), userSkill.level < skillLevel.level);
                    }
                }
            }
        }

        // 全てリセットする
        private void AllSkillReset() 
        {
            // Leader Skill
            var skillIcons = new List<SkillIconCellController>
            {
                skill1IconCellController, 
                skill2IconCellController, 
                skill3IconCellController,
                leaderSkillIconCellController
            };

            // This local list shadows the field and adds the leader icon, so all four icons are
            // reset and set to show level text.
            foreach(var skillIcon in skillIcons) 
            {
                skillIcon.Reset();
                skillIcon.ShowLevelText = true;
            }
            
            // リーダースキル
            leaderSkillNameText.text = String.Empty;
            // The leader skill name and description texts are cleared along with the icons.
            leaderSkillDescriptionText.text = String.Empty;
        }

        private String ToValueText(long value)
        {
            return string.Format("{0}", value);
        }

        /// <summary>
        /// For example, 120 becomes "+120".
        /// </summary>
        private String ToPlusValueText(long value)
        {
            return string.Format("+{0}", value);
        }

        /// <summary>
        /// The gauge starts as a full 0 to 1 range, which is what stays on screen when no next
        /// level exists.
        /// </summary>
        private void SetGaugeValue(WrappedUserMonster wum)
        {
            MonsterLevel currentLevel = wum.GetCurrentLevel();
            var nextLevelOpt = wum.GetNextLevel();

            characterExpGauge.minValue = 0.0f;
            characterExpGauge.maxValue = 1.0f;
            characterExpGauge.value = 1.0f;

            // When a next level exists, the gauge spans from the current level's threshold to the
            // next one. With thresholds 1000 and 1500 and 1200 experience, the fill is 40%.
            nextLevelOpt.Each(delegate(MonsterLevel l)
            {
                var exp = wum.UserMonster.exp;
                characterExpGauge.minValue = currentLevel.exp;
                characterExpGauge.maxValue = l.exp;
                characterExpGauge.value = exp;

                float value = characterExpGauge.value;
                // Setting the value makes the slider move its fill rect. The fill's right anchor
                // is copied to the estimate gauge, and then the earlier value is put back.
                characterExpGauge.value = Mathf.Min(exp, l.exp);
                var rectTransform = characterExpGauge.fillRect;
                characterEstimateExpGauge.anchorMax = rectTransform.anchorMax;
                characterExpGauge.value = value;
            });
        }

        /// <summary>
        /// Works like SetGaugeValue but uses affection experience and has no estimate gauge to line
        /// up.
        /// </summary>
        private void SetLoveExpGaugeValue(WrappedUserMonster wum)
        {
            MonsterLoveLevel currentLoveLevel = wum.UserMonster.currentLoveLevel;
            var nextLoveLevelOpt = wum.UserMonster.NextLoveLevel;
            
            characterLoveExpGauge.minValue = 0.0f;
            characterLoveExpGauge.maxValue = 1.0f;
            characterLoveExpGauge.value = 1.0f;
            
            nextLoveLevelOpt.Each(delegate(MonsterLoveLevel l)
            {
                var love = wum.UserMonster.loveExp;
                characterLoveExpGauge.minValue = currentLoveLevel.exp;
                characterLoveExpGauge.maxValue = l.exp;
                characterLoveExpGauge.value = love;
                
                float value = characterLoveExpGauge.value;
                characterLoveExpGauge.value = Mathf.Min(love, l.exp);
                // Setting and restoring the value leaves the gauge at the loveExp value assigned
                // above.
                characterLoveExpGauge.value = value;
            });
            
        }
    }
}
