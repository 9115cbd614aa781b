/*
 * Coordinates the global menu's header, body, footer, center area, gray panel and sub-command
 * panel for each layout, and routes its button presses to scene loads or overlay windows.
 * SetLayout records the layout and snaps each part visible or hidden, and OnMenuDown then animates
 * the parts that layout allows. The shared state is the current layout and defaultMenuOn, which is
 * true only for Home and decides whether closing sub-commands also hides the gray panel. While a
 * toggle animation runs, untouchPanel is active and stays on until the footer tween's callback
 * turns it off.
 */
using UnityEngine;
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.PresentBox;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Debug = Selririx.Moefan.Controllers.Common.Debug;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
public class GlobalMenuController : SelririxMonoBehaviour {
	public Canvas canvas;
	public FooterController footerController;
	public BodyController bodyController;
	public HeaderController headerController;
	public AbsoluteController absoluteController;
	public GrayPanelController grayPanelController;
	public SubCommandController subCommandController;
	public GameObject untouchPanel;
	public OverlayWindowContainerController overlayContainer;
	public GameObject presentBoxPrefab;
	public GameObject overlayWebViewWindowPrefab;

	//tutorial link objects
	public GameObject mainQuestGameObject;
	public Button mainQuestButton;
	public GameObject gachaGameObject;
	public Button gachaButton;
	public GameObject monstersGameObject;
	public Button monstersButton;
	public GameObject monsterListGameObject;
	public Button monsterListButton;
	public GameObject menuGameObject;
	public Button menuButton;
	public GameObject optionGameObject;
	public Button optionButton;

	//Layoutの区別をして、適宜非表示
	private GlobalMenuManager.Layout layout;
	/// <summary>
	/// Layout in effect before the most recent SetLayout call.
	/// </summary>
	private GlobalMenuManager.Layout prevLayout;

	private BannerDownloadService bannerDownloadService;
	private NoticeReadService noticeReadService;
	private ConfigurationDao configurationDao;

	/// <summary>
	/// Set by SetLayout, true only for Home. Closing a sub-command, opening notices or closing the
	/// monster menu hides the gray panel only when this is true.
	/// </summary>
	private bool defaultMenuOn = false;

	private void Awake ()
	{ 
		Debug.Log("global menu controller start");
		InitializeComponents ();
		// Subscribed after the services exist, so the handler can run once Awake finishes.
		subCommandController.onClose += OnCloseSubCommand;
	}
	
	/// <summary>
	/// Builds a new container on each call from the inspector references.
	/// </summary>
	public GlobalMenuTutorialContainer GetGlobalMenuTutorialContainer ()
	{
		return new GlobalMenuTutorialContainer(mainQuestGameObject,mainQuestButton,
			gachaGameObject,gachaButton,
			monstersGameObject,monstersButton,
			monsterListGameObject,monsterListButton,
			menuGameObject,menuButton,
			optionGameObject,optionButton
		);
	}

	private void InitializeComponents ()
	{
		var bannerDao = new BannerDao();
		bannerDownloadService = new BannerDownloadService(bannerDao);
		noticeReadService = new NoticeReadService();
		configurationDao = new ConfigurationDao();
	}

	public void InitializeBanner ()
	{
		Debug.Log("Initialize Banners");
		// When serialCodeActive is false, banners whose action is Scene with an action value named
		// SerialCode are dropped. Banners with a null action or actionValue are always kept.
		var newList = bannerDownloadService.FindOpenedListByCategory(Banner.Category.Home);
		var setting = configurationDao.LoadOrException();
		if(setting.serialCodeActive) {
			bodyController.InitializeBanner(newList);
		}else {
			bodyController.InitializeBanner(newList.FilterNot(b => {
				if(b.action != null && b.actionValue != null) {
					var action = b.GetAction();
					var value = b.GetActionValue();
					//SerialCode
					return action == Banner.Action.Scene && value.GetName() == Banner.ActionValue.Name.SerialCode;
				} else {
					return false;
				}
			}));
		}
	}

	public void DestroyBanner ()
	{
		Debug.Log("Destory Banners");
		bodyController.DestroyBanner();
	}

	private void OnCloseSubCommand ()
	{
		if (grayPanelController.IsDisplay () && defaultMenuOn) {
			grayPanelController.Toggle ();
		}
	}

	public void SetPresentCount (long count)
	{
		bodyController.SetPresentCount (count);
	}

	public void SetFriendReceivedPetitionCount (long count)
	{
		footerController.SetFriendReceivedPetitionCount (count);
	}

	public void ShowPresentBox ()
	{
		OpenOverlay<PresentBoxController> (presentBoxPrefab);
	}

	public T OpenOverlay<T>(GameObject prefab) where T : OverlayWindowContentController
	{
		return overlayContainer.Open<T>(prefab);
	}

	public void AllCloseOverlay ()
	{
		overlayContainer.AllClose();
	}

	public void OnMainQuestButtonDown ()
	{
		ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.QuestTop);
	}

	/// <summary>
	/// Differs from OnMainQuestButtonDown only in storing SpecialQuestTransition as true before
	/// loading the same QuestTop scene.
	/// </summary>
	public void OnSpecialQuestButtonDown ()
	{
		ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(QuestService.SpecialQuestTransition, true);
		ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.QuestTop);
	}

	public void OnTitleDown()
	{
		ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
	}

	public void OnHomeButtonDown ()
	{
		ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Home);
	}

	public void OnQuestButtonDown ()
	{
		ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.QuestTop);
	}
	
	public void OnDateButtonDown ()
	{
		ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.DateTop);
	}
	
	/// <summary>
	/// Does nothing while the footer is hidden. When the Monster sub-command is toggled on, the
	/// MonsterList button is focused and the gray panel shown. When it is toggled off, focus goes
	/// back to the current layout's button and the gray panel hides only on Home.
	/// </summary>
	public void OnMonsterButtonDown ()
	{
		var isDisplayed = footerController.IsDisplayed;
		if (!isDisplayed) {
			return;
		}

		if (subCommandController.Toggle(SubCommand.Monster)) {
			footerController.SetButtonActive (GlobalMenuManager.Layout.MonsterList);
			if (!grayPanelController.IsDisplay ()) {
				grayPanelController.Show ();
			}
		} else {
			footerController.SetButtonActive (layout);
			if (grayPanelController.IsDisplay () && defaultMenuOn) {
				grayPanelController.Hide ();
			}
		}
	}

	public void OnNoticeButtonDown ()
	{
		OnNoticeButtonDown(configurationDao.LoadOrException().noticeTopUrl);
	}

	/// <summary>
	/// Hides sub-commands and focuses Notice before the web view opens. The overlay goes through
	/// the GlobalMenuManager singleton, and notices are marked read when the window opens, not when
	/// it closes.
	/// </summary>
	public void OnNoticeButtonDown (string url, Action onClose = null)
	{
		subCommandController.AllHide();
		footerController.SetButtonActive(GlobalMenuManager.Layout.Notice);
		if (grayPanelController.IsDisplay () && defaultMenuOn) {
			grayPanelController.Toggle ();
		}
		var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<OverlayWebViewWindowController>(overlayWebViewWindowPrefab);
		controller.Initialize (url);
		if(onClose != null) {
			controller.onClose += onClose;
		}
		noticeReadService.SetAsRead();
	}

	public void OnGachaButtonDown ()
	{
		ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Gacha);
	}

	public void OnFriendButtonDown ()
	{
		ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Friend);
	}
	
	public void OnAddMagicalStoneButtonDown ()
	{
		// The first callback does nothing, and the second loads the Title scene.
		ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPaymentWindow(() => {}, () => {
			ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
		});
	}

	/// <summary>
	/// Leaves the layout field and button focus unchanged.
	/// </summary>
	public void ClearLayout ()
	{
		subCommandController.AllHide();
		grayPanelController.SetDisplay(false);
	}

	/// <summary>
	/// Button focus and the gray panel change before the switch, so an unlisted layout throws after
	/// they are already updated. Home shows all four parts and None hides them all. Every other
	/// listed layout shows only the center area, with the footer hidden.
	/// </summary>
	public void SetLayout (GlobalMenuManager.Layout layout)
	{
		prevLayout = this.layout;
		this.layout = layout;
		footerController.SetButtonActive(layout);
		grayPanelController.SetDisplay(false);
		switch (this.layout) {
			case GlobalMenuManager.Layout.Home:defaultMenuOn = true; SetDisplayAll(true);break;
			case GlobalMenuManager.Layout.Date:defaultMenuOn = false;SetDisplay (false, false, false, true);break;
			case GlobalMenuManager.Layout.MonsterList:defaultMenuOn = false;SetDisplay (false, false, false, true);break;
			case GlobalMenuManager.Layout.Gacha:defaultMenuOn = false;SetDisplay (false, false, false, true);break;
			case GlobalMenuManager.Layout.Quest:defaultMenuOn = false;SetDisplay (false, false, false, true);break;
			case GlobalMenuManager.Layout.Friend:defaultMenuOn = false;SetDisplay (false, false, false, true);break;
			case GlobalMenuManager.Layout.SerialCode:defaultMenuOn = false;SetDisplay (false, false, false, true);break;
			case GlobalMenuManager.Layout.Notice:defaultMenuOn = false;SetDisplay (false, false, false, true);break;
			case GlobalMenuManager.Layout.None:defaultMenuOn = false;SetDisplayAll(false);break;
			default:throw new InvalidOperationException(); 
		}
	}

	public void OnMenuDown ()
	{
		// Sub-commands are hidden first, so the monster check below starts from a closed panel.
		subCommandController.AllHide();
		switch (layout) {
			case GlobalMenuManager.Layout.Home:
				// The input blocker is raised before the animation and lowered in its completion
				// callback, so taps are ignored until the footer tween ends.
				untouchPanel.SetActive(true);
				SwitchAllToggle(delegate {
					untouchPanel.SetActive(false);
				});
				break;
			case GlobalMenuManager.Layout.MonsterList:
				untouchPanel.SetActive(true);
				SwitchFooterToggle(delegate {
					untouchPanel.SetActive(false);
				});
				break;
			case GlobalMenuManager.Layout.Gacha:
				untouchPanel.SetActive(true);
				SwitchFooterToggle(delegate {
					untouchPanel.SetActive(false);
				});
				break;
			case GlobalMenuManager.Layout.Quest:
				untouchPanel.SetActive(true);
				SwitchFooterToggle(delegate {
					untouchPanel.SetActive(false);
				});
				break;
			case GlobalMenuManager.Layout.Date:
				untouchPanel.SetActive(true);
				SwitchFooterToggle(delegate {
					untouchPanel.SetActive(false);
				});
				break;
			case GlobalMenuManager.Layout.Friend:
				untouchPanel.SetActive(true);
				SwitchFooterToggle(delegate {
					untouchPanel.SetActive(false);
				});
				break;
			case GlobalMenuManager.Layout.SerialCode:
				untouchPanel.SetActive(true);
				SwitchFooterToggle(delegate {
					untouchPanel.SetActive(false);
				});
				break;
			case GlobalMenuManager.Layout.Notice:
				untouchPanel.SetActive(true);
				SwitchFooterToggle(delegate {
					untouchPanel.SetActive(false);
				});
				break;
			case GlobalMenuManager.Layout.None:break;
			default:throw new InvalidOperationException(); 
		}

		// IsDisplayed already holds the state the toggle is heading to, so this reopens the
		// Monster sub-command when the footer is opening with its Monster button focused.
		if(footerController.IsDisplayed && footerController.IsActiveButton(GlobalMenuManager.Layout.MonsterList)) {
			subCommandController.Toggle(SubCommand.Monster);
		}
	}
	
	/// <summary>
	/// Toggles the footer, header and body together. The gray panel hides if shown; otherwise it
	/// shows only when the footer is opening with the MonsterList button focused.
	/// </summary>
	private void SwitchAllToggle (Action callback)
	{
		footerController.Toggle(callback);
		headerController.Toggle();
		bodyController.Toggle();

		if(grayPanelController.IsDisplay()) {
			grayPanelController.Hide();
		} else if(footerController.IsDisplayed && footerController.IsActiveButton(GlobalMenuManager.Layout.MonsterList)) {
			grayPanelController.Show();
		}

	}

	private void SwitchFooterToggle (Action callback)
	{
		// IsDisplayed is read before Toggle flips it, so the gray panel shows as the footer opens
		// and hides as it closes.
		if(footerController.IsDisplayed) {
			grayPanelController.Hide();
		} else {
			grayPanelController.Show();
		}
		footerController.Toggle(callback);
	}

	/// <summary>
	/// Lowers the input blocker here, rather than waiting for the footer toggle's callback.
	/// </summary>
	public void ClearFooterToggle ()
	{
		untouchPanel.SetActive(false);
		footerController.StopToggle();
	}
	
	private void SetDisplayAll (bool display)
	{
		SetDisplay (display, display, display, display);
	}

	/// <summary>
	/// The last argument drives the absolute controller, which holds the center layout.
	/// </summary>
	private void SetDisplay (bool headerDisplay, bool bodyDisplay, bool footerDisplay, bool centerLayoutDisplay)
	{
		headerController.SetDisplay(headerDisplay);
		bodyController.SetDisplay(bodyDisplay);
		footerController.SetDisplay(footerDisplay);
		absoluteController.SetDisplay(centerLayoutDisplay);
	}
}
}
