/*
 * Loads battle sprites, prefabs, position settings and voices. Most images and prefabs come from
 * Resources under fixed path patterns, and a missing asset throws MissingReferenceException. Skill
 * icons are read instead as bytes from downloaded storage, unpacked from a password-protected zip
 * entry and turned into sprites. Voice playback picks random candidates and drops those with no
 * clip until one plays or none remain. Area backgrounds, voice clips and monster position settings
 * come from other resource managers.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils.Images;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Views.UI.PopupWindow;
using JsonFx.Json;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Selririx.Moefan.Managers
{
	public class BattleResourceManager : Selririx.Framework.SingletonSelririxMonoBehaviour<BattleResourceManager>
    {
        public BattleResourceManager()
        {
        }

        /// <summary>
        /// Resources.Load returns null for a missing path; turning that into an exception means
        /// callers never receive a null asset.
        /// </summary>
        private T Load<T>(string path) where T : UnityEngine.Object {
			var instance = Resources.Load<T>(path);
			if (instance == null) {
				throw new MissingReferenceException("Resource Not Found: " + path);
			}
			return instance;
		}
		/// <summary>
		/// Joins the segments with a slash; for example, the segments Images and UI2 load
		/// Images/UI2.
		/// </summary>
		public T Load<T>(params string[] paths) where T : UnityEngine.Object {
			return Load<T>(CatPath(paths));
		}
		private string CatPath(params string[] paths) {
			return string.Join("/", paths);
        }

        // ターゲットスキルのアイコン
        public Sprite LoadSkillTargetIcon(SkillTargetType type)
        {
            string filename;
            switch (type)
            {
                case SkillTargetType.Good:
                    filename = "target_skill_good_dither";
                    break;
                case SkillTargetType.Bad:
                    filename = "target_skill_bad_dither";
                    break;
                case SkillTargetType.Even:
                    filename = "target_skill_even_dither";
                    break;
                case SkillTargetType.NA:
                    filename = "target_skill_na_dither";
                    break;
                // An unknown value is logged with this object as context and then thrown, so no
                // sprite is returned.
                default:
                    var errorException = new InvalidOperationException("Unknown NormalTargetType to LoadNormalTargetIcon: " + type);
                    Debug.LogException(errorException, this);
                    throw errorException;
            }
			return Load<Sprite>(string.Format("Images/UI2/Battle/Common/{0}", filename));
		}

        // スキルのアイコン
        public Sprite LoadSkillIcon(UserSkill skill, bool mini = false) {
            return LoadSkillIcon(skill.skill, mini);
        }
        
        public Sprite LoadSkillIcon(Skill skill, bool mini = false) {
			// iconPattern must parse as a long, otherwise long.Parse throws. It is zero-padded to
			// ten digits, so 123 becomes 0000000123.
			var pattern = string.Format("{0:d10}", long.Parse(skill.iconPattern));
            var directoryPath = ResourceDownloadService.CategoryDirectoryPath(
                                    DownloadResource.Kind.SkillIcon); ;
            // Example: pattern 0000000123 with mini gives 0000000123_mini. The bytes come from
            // ROOT/0000000123_mini_cmp.png in the skill icon directory, and the zip entry
            // 0000000123_mini.png holds the image.
            var fileName = pattern + "_" + (mini ? "mini" : "large");
            var png_cmp_bytes = FileStorageManager.Instance.LoadBytes(directoryPath + "/ROOT/" + fileName + "_cmp.png");
        
            var png_bytes = ReadEntry(png_cmp_bytes, fileName + ".png");
            var tex = SpriteUtil.CreateSpriteFromPngBytes(png_bytes, TextureFormat.ARGB4444, new Vector2(0.5f,0.5f),108f);
            return tex;
        }

		private byte[] ReadEntry(byte[] cmpBytes, string entryName)
		{
			// Returns the entry bytes, or throws IOException when the named entry is not obtained.
			var bytesOption = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, 1048576);
			if (!bytesOption.IsDefined())
			{
				throw new System.IO.IOException("zip entry not found. ReadEntry: " + entryName);
			}
			return bytesOption.Get();
		}


        // キャラクターの属性アイコン
        public Sprite LoadElementIcon(Element element, bool forBattle = false) {
            // forBattle selects the Battle subfolder. The file name is the element's ToString
            // name.
            if (forBattle) {
			    return Load<Sprite>(string.Format("Images/UI2/Battle/Element/Battle/{0}", element.ToString()));
            }
            else{
			    return Load<Sprite>(string.Format("Images/UI2/Battle/Element/{0}", element.ToString()));
            }
		}
        public Sprite LoadElementFrame(Element element) {
            // The frame file name uses the lowercased element name.
            return Load<Sprite>(string.Format("Images/UI2/Battle/Element/Circle/player_frame1_{0}_dither", element.ToString().ToLower()));
		}

        public GameObject LoadBattleEffect(string effectPattern) {
			return Load<GameObject>(string.Format("Prefabs/Battle/Effect/{0}", effectPattern));
		}

		public GameObject LoadEnemyLayout(int monsterCount) {
			// The layout prefab is chosen by monster count; for example, 3 loads layout_3.
			return Load<GameObject>(string.Format("Prefabs/Battle/Layout/layout_{0}", monsterCount));
		}

		public GameObject LoadEnemyObject(EnemyLayoutSetting.EnemySize size) {
			var path = "Prefabs/Battle/Layout/Enemy/{0}Enemy".Formats(size);
			return Load<GameObject>(path);
		}

		public Sprite LoadMonsterStatusIcon(long iconImageId) {
			// D3 pads to at least three digits, so 7 gives monster_status_icon_007, while 1234
			// keeps all four digits.
			return Load<Sprite>(string.Format("Images/UI2/Battle/MonsterStatusIcon/monster_status_icon_{0:D3}", iconImageId));
		}

		public GameObject LoadArea(long id, string t){
			return QuestResourceManager.Instance.ReadAreaBackground(id, t);
		}

		public Sprite LoadTreasureBox(int rarity) {
			// Super rare is tested first, so a rarity that passes both checks gets the SR box. A
			// rarity that passes neither gets the normal box.
			if (Monster.IsSuperRareRarity(rarity)) {
				return Load<Sprite>("Images/UI2/Common/treasure_box_sr_dither");
			} else if (Monster.IsRareRarity(rarity)) {
				return Load<Sprite>("Images/UI2/Common/treasure_box_r_dither");
			}
			return Load<Sprite>("Images/UI2/Common/treasure_box_n_dither");
		}

		public void PlayVoice(long id, List<VoiceType> voiceTypes){
            // Each pass picks a random remaining type; Random.Range with ints excludes the upper
            // bound. A type with no clip is filtered out along with any duplicates of it. The loop
            // ends once a clip plays or no types remain, and an empty list plays nothing.
            while (voiceTypes.Count > 0){
              var vc = UnityEngine.Random.Range(0, voiceTypes.Count);
              var voiceType = voiceTypes[vc];
              var clip = MonsterResourceManager.Instance.ReadVoice(id, voiceType, false);
              if (clip != null) {
                AudioManager.PlayForVoice(clip);
                break;
              }
              else{
                voiceTypes = voiceTypes.Filter(l => l != voiceType);
              }
            }
		}

		/// <summary>
		/// Uses the same retry scheme as PlayVoice, but over monster ids with a single voice type.
		/// </summary>
		public void PlayMultiMonsterVoice(List<long> ids, VoiceType voiceType)
        {
            while (ids.Count > 0){
              var vc = UnityEngine.Random.Range(0, ids.Count);
              var id = ids[vc];
              var clip = MonsterResourceManager.Instance.ReadVoice(id, voiceType, false);
              if (clip != null) {
                AudioManager.PlayForVoice(clip);
                break;
              }
              else{
                ids = ids.Filter(l => l != id);
              }
            }
		}

		public MonsterPosition LoadMonsterPosition(long battleMonsterId) {
			var sString = MonsterResourceManager.Instance.ReadShortCutInSetting(battleMonsterId);
			var lString = MonsterResourceManager.Instance.ReadLargeCutInSetting(battleMonsterId);
			var brString = MonsterResourceManager.Instance.ReadBattleResultSetting(battleMonsterId);
 			var bpString = MonsterResourceManager.Instance.ReadBattlePoseSetting(battleMonsterId);
			var s = JsonReader.Deserialize<MonsterPositionRect>(sString);
			var l = JsonReader.Deserialize<MonsterPositionRect>(lString);
			var br = JsonReader.Deserialize<MonsterPositionRect>(brString);
			// The battle pose setting is deserialized through Map, so mbp keeps the wrapper shape
			// of bpString instead of being a plain rect.
			var mbp = bpString.Map(bp => JsonReader.Deserialize<MonsterPositionRect>(bp)); 
			var result = new MonsterPosition();
			result.l = l;
			result.s = s;
			result.br = br;
			result.mbp = mbp ;
			return result;
		}

		public Sprite LoadPopupWindowActionButton(PopupWindowActionType type){
			string filename;
			switch(type){
				case PopupWindowActionType.OK:
					filename = "popup_button_ok_dither";
					break;
				case PopupWindowActionType.Cancel:
					filename = "popup_button_cancel_dither";
					break;
				case PopupWindowActionType.Yes:
					filename = "popup_button_yes_dither";
					break;
				case PopupWindowActionType.No:
					filename = "popup_button_no_dither";
					break;
				case PopupWindowActionType.AppStore:
					filename = "popup_button_app_store_dither";
					break;
				case PopupWindowActionType.OfficialSite:
					filename = "popup_button_official_site_dither";
					break;
				// Summon and PremiumSummon share one image. Enhancement and Evolution below reuse
				// the OK button image.
				case PopupWindowActionType.Summon:
				case PopupWindowActionType.PremiumSummon:
					filename = "popup_button_summon_dither";
					break;
				case PopupWindowActionType.Enhancement:
					filename = "popup_button_ok_dither";
					break;
				case PopupWindowActionType.Evolution:
					filename = "popup_button_ok_dither";
					break;
				default:
					var errorException = new InvalidOperationException("Unknown PopupWindowActionType to LoadPopupWindowActionButton: " + type);
					Debug.LogException(errorException, this);
					throw errorException;
			}
			return Load<Sprite>(string.Format("Images/UI2/PopupWindow/{0}", filename));
		}
    }
}
