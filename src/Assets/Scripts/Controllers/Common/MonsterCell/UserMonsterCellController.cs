/*
 * Drives one monster icon cell: it holds a WrappedUserMonster, loads its icon sprite, and overlays
 * level, rarity, plus-value, skill-up, check, protect and favorite markers. Each overlay is
 * created from its prefab only the first time it has to be shown, so every private overlay
 * controller may be null and each path checks before use. Property setters apply their visuals at
 * once, and SetMonster runs UpdateInfo and then UpdateMark after storing the monster. A tap raises
 * onTap and then picks a positive or negative sound from how the handlers changed selection state,
 * while a press can open one detail overlay shared by all cells.
 */
using UnityEngine;
using System;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;
using UnityEngine.UI;
using Selririx.Moefan.Controllers.Common.GlobalMenu;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
	public class UserMonsterCellController : SelririxMonoBehaviour {
		/// <summary>
		/// Self shows protect and favorite marks from the current user's data; Other sets no new
		/// marks and only hides those that are not markable.
		/// </summary>
		public enum Owner
		{
			Self,
			Other,
		}
		
		/// <summary>
		/// Chooses which labels UpdateInfo shows. LevelOrRarity keeps both labels visible with
		/// their switch-fade animation running, and RarityOnly is the one showing mode that neither
		/// sets nor hides the plus-value label.
		/// </summary>
		public enum Info
		{
			Level,
			Rarity,
			LevelOrRarity,
			RarityOnly,
			None,
		}
		
		/// <summary>
		/// Level given to a monster built by the Monster overload of SetMonster: Min is level 1,
		/// Max is the parameter's maximum level.
		/// </summary>
		public enum LevelSetting
		{
			Min,
			Max,
		}
		
		public GameObject checkMarkParentObject;
		public GameObject checkMarkPrefab;
		public GameObject levelParentObject;
		public GameObject levelPrefab;
		public GameObject rarityParentObject;
		public GameObject rarityPrefab;
		public GameObject protectMarkParentObject;
		public GameObject protectMarkPrefab;
		public GameObject favoriteMarkParentObject;
		public GameObject favoriteMarkPrefab;
		public GameObject plusValueParentObject;
		public GameObject plusValuePrefab;
		public GameObject skillUpParentObject;
		public GameObject skillUpPrefab;
		public Image iconImage;
		public Image statusSelectedImage;
		public Color selectEnableColor;
		public Color selectDisableColor;
		public GameObject monsterDetailWindowPrefab;
		
		/// <summary>
		/// Starts as an empty lambda so OnTap can invoke it without a null check.
		/// </summary>
		public event Action<UserMonsterCellController> onTap = (e) => { };
		
		/// <summary>
		/// These overlay controllers stay null until their Init method instantiates the prefab,
		/// which is why every use outside the Init methods checks for null first.
		/// </summary>
		private LevelInfoController levelInfoController;
		private RarityInfoController rarityInfoController;
		private CheckMarkInfoController checkMarkInfoController;
		private IconMarkInfoController protectMarkInfoController;
		private IconMarkInfoController favoriteMarkInfoController;
		private PlusValueInfoController plusValueInfoController;
		private SkillUpInfoController skillUpInfoController;
		
		private bool markableProtect;
		private bool markableFavorite;
		private Owner ownerType;
		private Info infoType;
		private bool selected;
		private bool _checked;
		private bool _baseChecked;
		private bool selectEnable;
		private bool leaderChecked;
		private bool numberChecked;
		private SkillUpInfoController.SkillUpType skillUpTypeInfo;
		
		public WrappedUserMonster WrappedUserMonster { get; private set; }

		/// <summary>
		/// True only while the icon holds a non-null sprite; UnSet clears it.
		/// </summary>
		public bool IsSetIconImage { get; private set; }
		/// <summary>
		/// Setting either markable flag re-runs UpdateMark, so turning one off hides its mark
		/// immediately, even with no monster set.
		/// </summary>
		public bool MarkableProtect {
			get {
				return markableProtect;
			}
			set {
				markableProtect = value;
				UpdateMark();
			}
		}
		
		public bool MarkableFavorite {
			get {
				return markableFavorite;
			}
			set {
				markableFavorite = value;
				UpdateMark();
			}
		}
		
		public Owner OwnerType {
			get {
				return ownerType;
			}
			set {
				ownerType = value;
				UpdateMark();
			}
		}
		
		/// <summary>
		/// The setter calls UpdateInfo, which does nothing until a monster is set.
		/// </summary>
		public Info InfoType {
			get {
				return infoType;
			}
			set {
				infoType = value;
				UpdateInfo();
			}
		}
		
		public bool AutoImageLoad { get; set; }

		/// <summary>
		/// When true, LoadImage reads the icon through the asynchronous resource call and assigns
		/// it in a callback.
		/// </summary>
		public bool AnSyncImageLoad { get; set; }
		
		public bool Selected {
			get {
				return selected;
			}
			set {
				selected = value;
				statusSelectedImage.enabled = selected;
			}
		}
		
		/// <summary>
		/// Checked, BaseChecked, LeaderChecked and NumberChecked all drive the same check-mark
		/// instance with different mark types, so the last one set to true decides the look, and
		/// setting any of them to false hides the shared mark even if another flag is still true.
		/// </summary>
		public bool Checked {
			get {
				return _checked;
			}
			set {
				_checked = value;
				
				if (_checked) {
					InitCheckMarkInfoController();
					checkMarkInfoController.UpdateView(CheckMarkInfoController.CheckMarkType.SubMark);
					checkMarkInfoController.Show();
				} else {
					if (checkMarkInfoController != null) {
						checkMarkInfoController.Hide();
					}
				}
			}
		}
		
		public bool BaseChecked {
			get {
				return _baseChecked;
			}
			set {
				_baseChecked = value;
				
				if (_baseChecked) {
					InitCheckMarkInfoController();
					checkMarkInfoController.UpdateView(CheckMarkInfoController.CheckMarkType.MainMark);
					checkMarkInfoController.Show();
				} else {
					if (checkMarkInfoController != null) {
						checkMarkInfoController.Hide();
					}
				}
			}
		}

		public bool LeaderChecked {
			get {
				return leaderChecked;
			}
			set {
				leaderChecked = value;
				
				if (leaderChecked) {
					InitCheckMarkInfoController();
					checkMarkInfoController.UpdateView(CheckMarkInfoController.CheckMarkType.LeaderMark);
					checkMarkInfoController.Show();
				} else {
					if (checkMarkInfoController != null) {
						checkMarkInfoController.Hide();
					}
				}
			}
		}

		public bool NumberChecked {
			get {
				return numberChecked;
			}
			set {
				numberChecked = value;
				
				if (numberChecked) {
					InitCheckMarkInfoController();
					checkMarkInfoController.UpdateView(CheckMarkInfoController.CheckMarkType.NumberMark);
					checkMarkInfoController.Show();
				} else {
					if (checkMarkInfoController != null) {
						checkMarkInfoController.Hide();
					}
				}
			}
		}

		/// <summary>
		/// Needs the check-mark controller to exist, so one of the check properties must have been
		/// set to true earlier; before that the field is null.
		/// </summary>
		public void SetNumber(int number)
		{
			checkMarkInfoController.SetNumber(number);
		}
		
		/// <summary>
		/// Only tints the icon with the enable or disable color; the sprite stays as it is.
		/// </summary>
		public bool SelectEnable {
			get {
				return selectEnable;
			}
			set {
				selectEnable = value;
				
				if (selectEnable) {
					iconImage.color = selectEnableColor;						
				} else {
					iconImage.color = selectDisableColor;
				}
			}
		}
		
		public bool DetailEnable { get; set; }
		public bool DetailOperableEnable { get; set; }

		/// <summary>
		/// Static, so it is shared by every cell: while one detail overlay is open, ShowDetail on
		/// any cell returns early.
		/// </summary>
		private static bool detailOpened;

		/// <summary>
		/// A type other than None creates the skill-up overlay if it does not exist yet; None only
		/// updates an existing one, so resetting never instantiates the prefab.
		/// </summary>
		public SkillUpInfoController.SkillUpType SkillUpTypeInfo {
			get {
				return skillUpTypeInfo;
			}
			set {
				skillUpTypeInfo = value;
				
				if(skillUpTypeInfo != SkillUpInfoController.SkillUpType.None) {
					InitSkillUpInfoController();
					skillUpInfoController.UpdateView(value);
				} else {
					if (skillUpInfoController != null) {
						skillUpInfoController.UpdateView(value);
					}
				}
			}
		}
		
		/// <summary>
		/// Each default goes through its property setter so the matching visuals are applied.
		/// UpdateInfo and UpdateMark return early here because no monster is set yet, and the check
		/// setters set to false only hide a controller that already exists.
		/// </summary>
		private void Awake() {
			levelInfoController = null;
			rarityInfoController = null;
			checkMarkInfoController = null;
			plusValueInfoController = null;
			skillUpInfoController = null;
			
			MarkableProtect = true;
			MarkableFavorite = true;
			OwnerType = Owner.Self;
			InfoType = Info.Level;
			Selected = false;
			Checked = false;
			BaseChecked = false;
			LeaderChecked = false;
			NumberChecked = false;
			SelectEnable = true;
			AutoImageLoad = false;
			AnSyncImageLoad = false;
			DetailEnable = false;
			DetailOperableEnable = false;
			SkillUpTypeInfo = SkillUpInfoController.SkillUpType.None;
			
			ResetInfo();
		}
		
		private void SetIconImage(Sprite sprite) {
			iconImage.overrideSprite = sprite;
			IsSetIconImage = (sprite != null);
		}
		
		// RarityLabel, LevelLabel
		private void ResetInfo() {
			// Only hides overlays that already exist; it never creates any.
			if (rarityInfoController != null) {
				rarityInfoController.Visibility = false;
			}
			
			if (levelInfoController != null) {
				levelInfoController.Visibility = false;
			}
			
			if (plusValueInfoController != null) {
				plusValueInfoController.Visibility = false;
			}
			
			ResetMarkInfo();
			
			// Goes through the property so an existing skill-up overlay is updated to None.
			SkillUpTypeInfo = SkillUpInfoController.SkillUpType.None;
		}
		
		private void ResetMarkInfo() {
			if (protectMarkInfoController != null) {
				protectMarkInfoController.Hide();
			}
			
			if (favoriteMarkInfoController != null) {
				favoriteMarkInfoController.Hide();
			}
		}
		
		/// <summary>
		/// Snapshots the three flags before the handlers run. Example: a cell with Checked true
		/// whose handler sets Checked to false plays the negative sound, while a handler that sets
		/// Selected from false to true plays the positive one.
		/// </summary>
		public void OnTap() {
			bool selected = this.Selected;
			bool check = this.Checked;
			bool baseChecked = this.BaseChecked;
			
			onTap(this);
			if ((selected && !this.Selected) || (check && !this.Checked) || (baseChecked && !this.BaseChecked)) {
				AudioManager.PlayForSE(SEKey.CommonNegativeTap);
			} else {
				AudioManager.PlayForSE(SEKey.CommonPositiveTap);
			}
		}
		
		public void OnPress() {
			if (DetailEnable) {
				ShowDetail();
			}
		}
		
		/// <summary>
		/// The flag is set before the overlay opens and is cleared only by the window's close
		/// listener, so any press in between, on this cell or another, is ignored.
		/// </summary>
		public void ShowDetail() {
			if (detailOpened) {
				return;
			}
			detailOpened = true;
			
			UserMonsterDetailWindowController controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<UserMonsterDetailWindowController>(monsterDetailWindowPrefab);
			controller.onCloseListener += () => {
				detailOpened = false;
			};
			// Hands over the cell itself plus whether operations are allowed inside the detail
			// window.
			controller.SetMonster(this, DetailOperableEnable);
		}
		
		public void OnPressExit() {
		}
		
		/// <summary>
		/// Needs WrappedUserMonster to be set; the id comes from the monster's battle image id.
		/// </summary>
		public void LoadImage() {
			long imageId = WrappedUserMonster.Monster.GetBattleImageId();
			LoadImage(imageId);
		}

		public void LoadImage(long imageId) {
			if (AnSyncImageLoad) {
				//非同期読み込み
				ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.AnSyncReadIconImage(imageId, (sprite) => {
					//呼ぶ必要がある時と無い時が存在のため今回はチェックなしだが、非同期の場合は呼ぶ時に状況を確認する必要がありそう。
					// 例) 呼んだ時のUserMonsterCellControllerGameObjectが削除されてしまってないか？
					//     非同期読み込み中にまた呼び出していないか？ など
					if (this != null) {
						// Unity's overloaded equality makes this false once the cell's object has
						// been destroyed, so a late callback does not touch a destroyed image.
						SetIconImage(sprite);
					}
				});
			} else {
				SetIconImage(ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(imageId));
			}
		}
		
		/// <summary>
		/// With AutoImageLoad the icon is requested, synchronously or not per AnSyncImageLoad,
		/// before the labels and marks are refreshed.
		/// </summary>
		public void SetMonster(WrappedUserMonster existentUserMonster) {
			this.WrappedUserMonster = existentUserMonster;
			
			if (AutoImageLoad) {
				LoadImage();
			}
			
			UpdateInfo();
			UpdateMark();
		}
		
		/// <summary>
		/// Builds a placeholder UserMonster: love level and all three skill levels are 1, and exp
		/// is taken from the level-table entry for the chosen level. Example: Max with a maximum
		/// level of 50 gives level 50 and the exp listed for level 50.
		/// </summary>
		public void SetMonster(Monster monster, MonsterParameterDao dao, LevelSetting levelSetting) {
			MonsterParameter monsterParameter = dao.FindBy(monster).Get();
			int level = 1;
			
			switch (levelSetting) {
				case LevelSetting.Min: {
					level = 1;
					break;
				}
				
				case LevelSetting.Max: {
					level = monsterParameter.GetMaxLevel();
					break;
				}
				
				// Reached only if a value other than Min or Max is cast into the enum.
				default: {
					throw new InvalidOperationException("unsupported LevelSetting");
				}
			}
			
			UserMonster userMonster = new UserMonster();
			userMonster.id = monster.id;
			userMonster.level = level;
			userMonster.currentLoveLevel = new MonsterLoveLevel();
			userMonster.currentLoveLevel.level = 1;
			userMonster.exp = monsterParameter.GetLevelByLevel(level).Get().exp;
			userMonster.monster = monster;
			userMonster.skill1Level = 1;
			userMonster.skill2Level = 1;
			userMonster.skill3Level = 1;
			SetMonster(new WrappedUserMonster(userMonster, monsterParameter));
		}
		
		/// <summary>
		/// Rebuilds a UserMonster from the reduced form, copying only the listed Monster fields;
		/// every other Monster field keeps its default.
		/// </summary>
		public void SetMonster(SimpleUserMonster simpleUserMonster, MonsterParameterDao dao)
		{
			var simpleMonster = simpleUserMonster.monster;
			
			UserMonster userMonster = new UserMonster();
			userMonster.id = simpleUserMonster.id;
			userMonster.userId = simpleUserMonster.userId;
			userMonster.level = simpleUserMonster.level;
			userMonster.currentLoveLevel = new MonsterLoveLevel();
			userMonster.currentLoveLevel.level = 1;
			userMonster.monster = new Monster();
			userMonster.monster.id = simpleMonster.id;
			userMonster.monster.name = simpleMonster.name;
			userMonster.monster.category = simpleMonster.category;
			userMonster.monster.element = simpleMonster.element;
			userMonster.monster.rarity = simpleMonster.rarity;
			userMonster.monster.baseMonsterId = simpleMonster.baseMonsterId;
			
			// GetOrException is used for both the parameter lookup and the level entry, so a
			// monster or level missing from the table ends the call here, before the cell is
			// changed.
			MonsterParameter parameter = dao.FindBy(simpleMonster).GetOrException();
			Option<MonsterLevel> levelOption = parameter.GetLevelByLevel(simpleUserMonster.level);
			userMonster.exp = levelOption.GetOrException().exp;
			
			SetMonster(new WrappedUserMonster(userMonster, parameter));
		}
		
		/// <summary>
		/// Reuses the current MonsterParameter, so a monster must already be set; only the marks
		/// refresh, and the level and rarity labels keep their previous values.
		/// </summary>
		public void UpdateUserMonster(UserMonster userMonster)
		{
			WrappedUserMonster = new WrappedUserMonster(userMonster, WrappedUserMonster.MonsterParameter);
			UpdateMark();
		}
		
		/// <summary>
		/// With the monster cleared, later UpdateInfo and UpdateMark calls return early until
		/// SetMonster runs again.
		/// </summary>
		public void UnSet() {
			WrappedUserMonster = null;
			ResetInfo();
			SetIconImage(null);
		}
		
		public bool IsSet() {
			return (WrappedUserMonster != null);
		}
		
		/// <summary>
		/// Each single-label mode stops the switch-fade animation and hides the other label if it
		/// exists, so leaving LevelOrRarity does not leave the other label visible or animating.
		/// </summary>
		private void UpdateInfo() {
			if (WrappedUserMonster == null) {
				return;
			}
			
			switch (InfoType) {
			case Info.Level: {
				//総合値を表示
				SetTotalPlusValue();

				InitLevelInfoController();
				levelInfoController.Level = WrappedUserMonster.UserMonster.level;
				levelInfoController.IsMax = WrappedUserMonster.IsLevelMax();
				levelInfoController.Visibility = true;
				levelInfoController.StopSwitchFadeAnimation();
				
				if (rarityInfoController != null) {
					rarityInfoController.StopSwitchFadeAnimation();
					rarityInfoController.Visibility = false;
				}
				break;
			}
			case Info.Rarity: {
				//総合値を表示
				SetTotalPlusValue();

				InitRarityInfoController();
				rarityInfoController.Rarity = WrappedUserMonster.UserMonster.monster.rarity;
				rarityInfoController.Visibility = true;
				rarityInfoController.StopSwitchFadeAnimation();
				
				if (levelInfoController != null) {
					levelInfoController.StopSwitchFadeAnimation();
					levelInfoController.Visibility = false;
				}
				break;
			}
			case Info.LevelOrRarity: {
				//総合値を表示
				SetTotalPlusValue();

				InitLevelInfoController();
				InitRarityInfoController();
				
				levelInfoController.Level = WrappedUserMonster.UserMonster.level;
				levelInfoController.IsMax = WrappedUserMonster.IsLevelMax();
				levelInfoController.Visibility = true;
				levelInfoController.StartSwitchFadeAnimation();
				
				rarityInfoController.Rarity = WrappedUserMonster.UserMonster.monster.rarity;
				rarityInfoController.Visibility = true;
				rarityInfoController.StartSwitchFadeAnimation();
				break;
			}

			// Unlike the Level and Rarity cases, the plus-value label is neither set nor hidden
			// here.
			case Info.RarityOnly: {
				InitRarityInfoController();
				rarityInfoController.StopSwitchFadeAnimation();
				rarityInfoController.Rarity = WrappedUserMonster.UserMonster.monster.rarity;
				rarityInfoController.Visibility = true;
				rarityInfoController.StopSwitchFadeAnimation();
				
				if (levelInfoController != null) {
					levelInfoController.StopSwitchFadeAnimation();
					levelInfoController.Visibility = false;
				}
				break;
			}
			
			case Info.None: {
				if (plusValueInfoController != null) {
					plusValueInfoController.Visibility = false;
				}

				if (levelInfoController != null) {
					levelInfoController.StopSwitchFadeAnimation();
					levelInfoController.Visibility = false;
				}

				if (rarityInfoController != null) {
					rarityInfoController.StopSwitchFadeAnimation();
					rarityInfoController.Visibility = false;
				}

				break;
			}
			}
		}
		
		/// <summary>
		/// The markable checks run before the null check so a mark can be hidden even when no
		/// monster is set.
		/// </summary>
		public void UpdateMark() {
			if (!markableProtect && protectMarkInfoController != null) {
				protectMarkInfoController.Hide();
			}
			
			if (!markableFavorite && favoriteMarkInfoController != null) {
				favoriteMarkInfoController.Hide();
			}
			
			if (WrappedUserMonster == null) {
				return;
			}
			
			switch (OwnerType) {
				case Owner.Other: {
					break;
				}
				
				case Owner.Self: {
					User user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
					UserMonster userMonster = WrappedUserMonster.UserMonster;
					
					// The favorite mark follows the user's isLeaderMonster result for this monster
					// id.
					bool favorite = user.isLeaderMonster(userMonster.id);
					
					if (favorite && markableFavorite) {
						InitFavoriteMarkInfoController();
						favoriteMarkInfoController.Show();
					} else {
						if (favoriteMarkInfoController != null) {
							favoriteMarkInfoController.Hide();
						}
					}

					if (userMonster.protection && markableProtect) {
						//プロテクトしているか
						InitProtectMarkInfoController();
						protectMarkInfoController.Show();
					} else {
						if (protectMarkInfoController != null) {
							protectMarkInfoController.Hide();
						}
					}
					
					break;
				}
				
				// Throws for any enum value other than Self and Other.
				default: {
					throw new InvalidOperationException("unsupport owner type.");
				}
			}
		}
		
		public Sprite GetSprite(){
			return iconImage.overrideSprite;
		}

		/// <summary>
		/// Creates the level overlay under its parent on first use; later calls reuse it. The other
		/// Init methods follow the same pattern for their own overlay.
		/// </summary>
		private void InitLevelInfoController() {
			if (levelInfoController == null) {
				GameObject levelInfo = Instantiate(levelPrefab);
				levelParentObject.AppendChild(levelInfo);
				levelInfoController = levelInfo.GetComponent<LevelInfoController>();
			}
		}

		private void InitRarityInfoController() {
			if (rarityInfoController == null) {
				GameObject rarityInfo = Instantiate(rarityPrefab);
				rarityParentObject.AppendChild(rarityInfo);
				rarityInfoController = rarityInfo.GetComponent<RarityInfoController>();
			}
		}

		private void InitProtectMarkInfoController() {
			if (protectMarkInfoController == null) {
				GameObject markInfo = Instantiate(protectMarkPrefab);
				protectMarkParentObject.AppendChild(markInfo);
				protectMarkInfoController = markInfo.GetComponent<IconMarkInfoController>();
			}
		}

		private void InitFavoriteMarkInfoController() {
			if (favoriteMarkInfoController == null) {
				GameObject markInfo = Instantiate(favoriteMarkPrefab);
				favoriteMarkParentObject.AppendChild(markInfo);
				favoriteMarkInfoController = markInfo.GetComponent<IconMarkInfoController>();
			}
		}
		
		private void InitCheckMarkInfoController() {
			if (checkMarkInfoController == null) {
				GameObject markInfo = Instantiate(checkMarkPrefab);
				checkMarkParentObject.AppendChild(markInfo);
				checkMarkInfoController = markInfo.GetComponent<CheckMarkInfoController>();
			}
		}
		
		private void InitPlusValueInfoController() {
			if (plusValueInfoController == null) {
				GameObject markInfo = Instantiate(plusValuePrefab);
				plusValueParentObject.AppendChild(markInfo);
				plusValueInfoController = markInfo.GetComponent<PlusValueInfoController>();
			}
		}
		
		/// <summary>
		/// Requires WrappedUserMonster to be set; UpdateInfo checks this before calling.
		/// </summary>
		private void SetTotalPlusValue() {
			InitPlusValueInfoController();
			plusValueInfoController.TotalPlusValue = WrappedUserMonster.GetTotalPointPlus();
			plusValueInfoController.Visibility = true;
		}
		
		private void InitSkillUpInfoController() {
			if (skillUpInfoController == null) {
				GameObject markInfo = Instantiate(skillUpPrefab);
				skillUpParentObject.AppendChild(markInfo);
				skillUpInfoController = markInfo.GetComponent<SkillUpInfoController>();
			}
		}
		
		/// <summary>
		/// Has an effect only after UpdateMark has created the favorite mark.
		/// </summary>
		public void SetFavoriteMarkView(Vector2 localPosition, Vector2 sizeDelta) {
			if (favoriteMarkInfoController != null) {
				favoriteMarkInfoController.SetView(localPosition, sizeDelta);
			}
		}
	}
}
