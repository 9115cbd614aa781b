/*
 * Fills an overlay window with one user monster's details and switches it among the status, skill
 * and profile panels. The details are the battle image, the element background, the status, the
 * profile and the evolution route. Every SetMonster overload ends in the albumMode version, which
 * stores the monster that the later button handlers read. The cell overload also keeps the cell,
 * so closing can refresh its mark. Toggling protection sends a settings request; only on success
 * is the new flag written to local storage, to the shown monster and to the button sprite. Closing
 * and show-case mode each push entries onto the Android back-key stack, so the back key and the
 * buttons reach the same code.
 */
using UnityEngine;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models;
using Selririx.Moefan.Controllers.Common;
using UnityEngine.UI;
using Selririx.Framework;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;


namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
	public class UserMonsterDetailWindowController : OverlayWindowContentController
	{

		public Image mainVisualImage;
		public Image backgroundElementImage;
		public Sprite[] backgroundSprites;
		//属性による背景の参照
		private int WaterSpriteIndex = 1;
		private int AirSpriteIndex = 2;
		private int EarthSpriteIndex = 3;
			private int FireSpriteIndex = 0;

		public MonsterStatusSetController monsterStatusSetController;
		public MonsterProfileSetController monsterProfileSetController;

		public Image protectionButtonImage;
		public Sprite protectSprite;
		public Sprite nonProtectSprite;

		public GameObject profileButtonObject;
		public GameObject statusButtonObject;

		public GameObject monsterAllStatusAreaObject;
		public GameObject monsterProfileAreaObject;

		public GameObject monsterCommonStatusAreaObject;
		public GameObject monsterSkillStatusAreaObject;
		public Button changeSkillViewButton;
		public Button changeStatusViewButton;

		public GameObject operationButtonAreaObject;

		/// <summary>
		/// Set by SetMonster and read by the panel switches and protection handlers, so SetMonster
		/// must run before any of those buttons is used.
		/// </summary>
		private WrappedUserMonster wrappedUserMonster;
		/// <summary>
		/// Set only by the cell overload of SetMonster and null otherwise; OnCloseExecute skips the
		/// mark refresh when it is null.
		/// </summary>
		private UserMonsterCellController userMonsterCellController;
		private bool isAlbumMode;
		private bool operable;

		/// <summary>
		/// Starts as an empty delegate so OnCloseExecute can invoke it without a null check.
		/// </summary>
		public event System.Action onCloseListener = () => { };

		public GameObject showCase;
		public Image showCaseImage;
		public Selririx.Moefan.Views.Touch.PinchViewer pinchViewer;
		public GameObject bodyUI;
		/// <summary>
		/// Flipped only by OnChangeShowCaseModeBase; false means the normal body UI is showing.
		/// </summary>
		private bool isShowCaseMode;

		public EvolutionRouteController evolutionRouteController;

		/// <summary>
		/// Keeps the cell so closing can refresh its mark, then shows the cell's monster with album
		/// mode off.
		/// </summary>
		public void SetMonster(UserMonsterCellController userMonsterCellController, bool operable =true)
		{
			this.userMonsterCellController = userMonsterCellController;
			SetMonster(userMonsterCellController.WrappedUserMonster, false, operable);
		}

		public void SetMonster(WrappedUserMonster wrappedUserMonster, bool operable =true)
		{
			SetMonster(wrappedUserMonster, false, operable);
		}

		/// <summary>
		/// In album mode, or when operable is false, the protection button is hidden; otherwise its
		/// sprite is synced to the monster's current flag.
		/// </summary>
		public void SetMonster(WrappedUserMonster wrappedUserMonster, bool albumMode, bool operable = true)
		{

			this.wrappedUserMonster = wrappedUserMonster;
			this.isAlbumMode = albumMode;

			this.operable = operable;

			// 本体設定
			mainVisualImage.overrideSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage( this.wrappedUserMonster.Monster.GetBattleImageId() );

			SetBackground(wrappedUserMonster);

			monsterStatusSetController.SetMonster(wrappedUserMonster, isAlbumMode);

			monsterProfileSetController.SetMonster(wrappedUserMonster);

			if (isAlbumMode) {
				protectionButtonImage.gameObject.SetActive(false);
			} else {
				if(!operable)
				{
					protectionButtonImage.gameObject.SetActive(false);
				}else
				{
					ChangeProtectionSprite();
				}
			}

			// The window always opens on the common status panel, which also resets the status
			// selection.
			OnChangeStatus();


			// A monster owned by another user gets no operation, profile or status buttons. The
			// panel switches re-check ownership, so they never turn these buttons back on.
			if (wrappedUserMonster.UserMonster.userId != ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id) {
				operationButtonAreaObject.SetActive(false);
				profileButtonObject.SetActive (false);
				statusButtonObject.SetActive (false);
			}

			evolutionRouteController.SetEvolutionRoute (this.wrappedUserMonster);

			// The back key closes the window through this pushed action. OnCloseButton deletes the
			// first back-key entry after closing, so a button close does not leave this action
			// behind.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
				OnCloseExecute();
			});

		}

		/// <summary>
		/// Shows the common half of the status area and offers the skill button. For the owner, the
		/// profile button is shown and the status button hidden.
		/// </summary>
		public void OnChangeStatus()
		{
			monsterAllStatusAreaObject.SetActive (true);
			monsterProfileAreaObject.SetActive (false);

			monsterCommonStatusAreaObject.SetActive(true);
			monsterSkillStatusAreaObject.SetActive(false);

			changeSkillViewButton.gameObject.SetActive(true);
			changeStatusViewButton.gameObject.SetActive(false);
			
			monsterStatusSetController.ResetSelected ();

			if (wrappedUserMonster.UserMonster.userId == ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id) {
				profileButtonObject.SetActive (true);
				statusButtonObject.SetActive (false);
			}

		}

		/// <summary>
		/// Same as OnChangeStatus but with the skill half showing and the status button offered;
		/// the default skill is selected instead of resetting the selection.
		/// </summary>
		public void OnChangeSkill()
		{
			monsterAllStatusAreaObject.SetActive (true);
			monsterProfileAreaObject.SetActive (false);
			
			monsterCommonStatusAreaObject.SetActive(false);
			monsterSkillStatusAreaObject.SetActive(true);

			changeSkillViewButton.gameObject.SetActive(false);
			changeStatusViewButton.gameObject.SetActive(true);

			monsterStatusSetController.SetDefaultSkill ();

			if (wrappedUserMonster.UserMonster.userId == ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id) {
				profileButtonObject.SetActive (true);
				statusButtonObject.SetActive (false);
			}

		}

		/// <summary>
		/// Hides the whole status area and shows the profile. For the owner, the status button
		/// replaces the profile button so the user can switch back.
		/// </summary>
		public void OnChangeProfile()
		{
			monsterAllStatusAreaObject.SetActive (false);
			monsterProfileAreaObject.SetActive (true);

			monsterCommonStatusAreaObject.SetActive(false);
			monsterSkillStatusAreaObject.SetActive(false);

			if (wrappedUserMonster.UserMonster.userId == ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id) {
				profileButtonObject.SetActive (false);
				statusButtonObject.SetActive (true);
			}
		}

		/// <summary>
		/// Requests the opposite of the current flag; the local flag changes only when the request
		/// succeeds.
		/// </summary>
		public void OnChangeProtection()
		{
			if(wrappedUserMonster.UserMonster.protection)
			{
				SendProtectionRequest(false);
			}else
			{
				SendProtectionRequest(true);
			}
		}

		/// <summary>
		/// Sends the protection request.
		/// </summary>
		/// <param name="protection">If set to <c>true</c> protection.</param>
		private void SendProtectionRequest(bool protection)
		{
			// 事前に取得してあったパラメータを利用して、APIリクエスト生成。
			Selririx.Moefan.Data.Api.MonsterChangeSettingApiRequest request =  new Selririx.Moefan.Data.Api.MonsterChangeSettingApiRequest(
				wrappedUserMonster.UserMonster.id,
				ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.isLeaderMonster(wrappedUserMonster.UserMonster.id),
				protection
			);

			// 通信のハンドラ
			request.ApiRequestHandler = new Selririx.Moefan.Data.ApiRequestHandlerWithLoadingIndicator<Selririx.Moefan.Data.ApiDataSimple<User>>(
				(Selririx.Moefan.Data.ApiRequest<Selririx.Moefan.Data.ApiDataSimple<User>> r) =>
				{
					// プレイヤー情報を更新
					ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(r.GetApiResponse().Data.entry);


					// Mirrors the change into the stored monster list by flipping the first entry
					// with a matching id and saving the whole list back. If no entry matches, the
					// list is saved unchanged.
					Selririx.Moefan.Data.Dao.UserMonsterDao userMonsterDao = new Selririx.Moefan.Data.Dao.UserMonsterDao();
					List<Selririx.Moefan.Models.Entities.UserMonster> list = userMonsterDao.SelectAll();
					foreach(Selririx.Moefan.Models.Entities.UserMonster userMonster in list)
					{
						if(userMonster.id == wrappedUserMonster.UserMonster.id)
						{
							userMonster.protection = protection;
							break;
						}
					}
					userMonsterDao.Save(list);

					// The shown monster's own flag is updated separately, and the button sprite is
					// then redrawn from it.
					wrappedUserMonster.UserMonster.protection = protection;

					ChangeProtectionSprite();

				}, null, null);


			request.Send();
		}

		private void ChangeProtectionSprite()
		{
			if(wrappedUserMonster.UserMonster.protection)
			{
				protectionButtonImage.overrideSprite = protectSprite;
			}else
			{
				protectionButtonImage.overrideSprite = nonProtectSprite;
			}
		}

		private void SetBackground(WrappedUserMonster wrappedUserMonster)
		{
			Element element = wrappedUserMonster.Element;
			// Starts at 0, so an element outside the four cases falls back to index 0, the fire
			// sprite.
			int spriteIndex = 0;
			
			switch (element) {
			case Element.Air:
				spriteIndex = AirSpriteIndex;
				break;
			case Element.Earth:
				spriteIndex = EarthSpriteIndex;
				break;
			case Element.Water:
				spriteIndex = WaterSpriteIndex;
				break;
			case Element.Fire:
				spriteIndex = FireSpriteIndex;
				break;
			}
			backgroundElementImage.overrideSprite = backgroundSprites [spriteIndex];
		}


		/// <summary>
		/// Button path: closes, then deletes the back-key entry pushed by SetMonster. The back-key
		/// path calls OnCloseExecute directly instead.
		/// </summary>
		public void OnCloseButton()
		{
			OnCloseExecute ();
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();

		}

		/// <summary>
		/// The close listeners run first, then the cell's mark refresh, then Close.
		/// </summary>
		private void OnCloseExecute()
		{
			onCloseListener ();
			if(userMonsterCellController != null)
			{
				userMonsterCellController.UpdateMark();
			}
			Close ();
		}




		/// <summary>
		/// Entering show-case mode pushes a back-key action that leaves it again; leaving by button
		/// deletes the first back-key entry.
		/// </summary>
		public void OnChangeShowCaseMode()
		{
			OnChangeShowCaseModeBase ();

			if (isShowCaseMode) {
				ApplicationSelririxMonoBehaviour <AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
					OnChangeShowCaseModeBase ();
				});
			} else {
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
			}
			
		}

		private void OnChangeShowCaseModeBase()
		{
			// The flag is flipped first, and the branch below builds the state it now names.
			isShowCaseMode = !isShowCaseMode;
			if (isShowCaseMode) {
				showCase.SetActive (true);
				bodyUI.SetActive(false);
				// The show case reuses the battle image already loaded into mainVisualImage.
				showCaseImage.overrideSprite = mainVisualImage.overrideSprite;
				pinchViewer.Initialize ();
			} else {
				showCaseImage.overrideSprite = null;
				pinchViewer.Finalize();
				showCase.SetActive (false);
				bodyUI.SetActive(true);
				// The selection is reset only when the common status panel was the one visible,
				// which matches what OnChangeStatus does.
				if (monsterAllStatusAreaObject.activeSelf && monsterCommonStatusAreaObject.activeSelf) {
					monsterStatusSetController.ResetSelected ();
				}
			}

		}
	}
}
