/*
 * Shows the player's pending presents as a scrollable list of cells, lets them be claimed one at a
 * time or all at once through a receive service, and swaps the same scroll view over to a
 * received-history list fetched from an API. Start builds the DAO and the service, sets the
 * present-box layout, then fills the list from the local store. After each receive attempt the
 * list is rebuilt from the store. The back-key stack gets one action that closes the window, plus
 * a second one while history is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;

namespace Selririx.Moefan.Controllers.PresentBox
{
	public class PresentBoxController : OverlayWindowContentController
	{
		public ScrollRect scrollRect;
		public GameObject presentContent;
		public GameObject presentCellPrefab;
		public GameObject historyContent;
		public GameObject historyCellPrefab;
		public Button allReceiveButton;
		public Button historyButton;
		public Text labelText;
		public Text nonPresentText;
		public Sprite historyButtonImage;
		public Sprite presentBoxButtonImage;
		public Text description;
		/// <summary>
		/// Rows read by the last LoadPresents, expired ones included even though they get no cell;
		/// AllReceive sends the ids of these rows.
		/// </summary>
		private List<UserPresent> userPresents;
		private UserPresentDao userPresentDao;
		private PresentReceiveService presentReceiveService;
		private RectTransform contentRectTransform;
		private RectTransform historyContentRectTransform;
		/// <summary>
		/// True only once history data has arrived and its list is in the scroll view;
		/// OnHistoryButton branches on it.
		/// </summary>
		private bool isHistoryDisplay;
		private readonly string LabelPresentBox = "受け取りBOX";
		private readonly string LabelHistory = "受け取り履歴";
		private readonly string LimitPresentBox = "受け取りBOXに一度に表示される件数は100件までです";
		private readonly string LimitReceive = "受け取り履歴に一度に表示される件数は100件までです";

		/// <summary>
		/// Initialize runs first so the present-box layout and cached RectTransforms are set before
		/// cells are added.
		/// </summary>
		private void Start()
		{
			userPresentDao = new UserPresentDao();
			var userMonsterDao = new UserMonsterDao();
			presentReceiveService = new PresentReceiveService(userPresentDao, userMonsterDao);
			Initialize();
			LoadPresents();

			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
				Close();
			});
		}

		private void Initialize()
		{
			contentRectTransform = presentContent.GetComponent<RectTransform>();
			historyContentRectTransform = historyContent.GetComponent<RectTransform>();
			isHistoryDisplay = false;
			HistoryToPresentBox();
		}

		/// <summary>
		/// Sends every row from the last load in one request, with the summary popup enabled.
		/// </summary>
		public void AllReceive()
		{
			var ids = userPresents.Map((v) => { return StructUtil.Wrap(v.id); });
			Receive(ids, true);
		}

		/// <summary>
		/// Builds the callbacks handed to the receive service. On success with a popup, renew is
		/// passed to the dialog; without one it runs at once. Failure also passes renew to its
		/// dialog. When the service calls breakAfterRenew is up to the service; it closes the
		/// window.
		/// </summary>
		private void Receive(List<long> ids, bool useSuccessPopup)
		{
			Action renew = () => {
				LoadPresents();
			};

			Action<UserPresentReceiveResult> success = (userPresentReceiveResult) => {
				if (useSuccessPopup)
				{
					// Example: results with statuses Receive, Receive, Skip give receiveCount 2
					// and skipCount 1, so the red full-inventory line is added; with no skips the
					// second part stays empty.
					var receiveStatus = userPresentReceiveResult.results.Map((result) => {
						return result.GetStatus();
					});

					var receiveCount = receiveStatus.Filter((status) => {
						return status == UserPresentReceiveResult.Result.Status.Receive;
					}).Count;

					var skipCount = receiveStatus.Filter((status) => {
						return status == UserPresentReceiveResult.Result.Status.Skip;
					}).Count;

					var receiveText = "{0}件のプレゼントを受け取りました".Formats(receiveCount);
					var skipText = string.Empty;
					if (skipCount > 0)
					{
						skipText = "<color=red>所持数がいっぱいなので{0}件のプレゼントを受け取れませんでした</color>".Formats(skipCount);
					}
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("結果", "{0}\n\n{1}".Formats(receiveText, skipText), renew);
				}
				else
				{
					renew();
				}
			};

			Action failure = () => {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("結果", "所持個数がいっぱいなので受け取れませんでした", renew);
			};

			Action breakAfterRenew = () => {
				Close();
			};

			presentReceiveService.Receive(ids, success, failure, breakAfterRenew);
		}

		/// <summary>
		/// Destroys the old cells and reloads from the DAO. The menu badge, the all-receive button
		/// and the empty text use the full row count, and one cell is then added for each unexpired
		/// present.
		/// </summary>
		private void LoadPresents()
		{
			foreach (Transform child in presentContent.transform)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}

			userPresents = userPresentDao.SelectAll();

			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetPresentCount(userPresents.Count);

			allReceiveButton.interactable = userPresents.Count > 0;
			nonPresentText.enabled = userPresents.Count < 1;

			foreach (var userPresent in userPresents)
			{
				if (IsExpiry(userPresent.expiryTime))
				{
					continue;
				}

				var obj = Instantiate(presentCellPrefab) as GameObject;
				var cellController = obj.GetComponent<PresentBoxCellController>();
				cellController.SetIcon(userPresent.GetItemKind(), userPresent.itemId);
				cellController.SetName(userPresent.name);
				cellController.SetCount(userPresent.itemCount);
				cellController.SetDescription(userPresent.description);
				cellController.SetExpiry(userPresent.expiryTime);

				// Copied to a local so each click handler captures its own id; a single receive
				// skips the summary popup.
				var presentId = userPresent.id;
				cellController.SetOnReceiveClick(() => {
					var ids = new List<long>();
					ids.Add(presentId);

					Receive(ids, false);

				});

				presentContent.AppendChild(obj);
			}
		}

		/// <summary>
		/// Null means the present never expires. Example: an expiry one second ahead gives a
		/// positive span and false, while one equal to or before DateTime.Now gives true. The
		/// string is parsed by DateTime.Parse and compared against local time.
		/// </summary>
		private bool IsExpiry(string expiry)
		{
			if (expiry == null)
			{
				return false;
			}

			var expiryTime = DateTime.Parse(expiry);
			var toTimeSpan = expiryTime - DateTime.Now;
			if (toTimeSpan.TotalMilliseconds > 0d)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Leaving history pops the back-key action that was pushed when history opened. Opening
		/// history waits for the API response before switching views and pushing that action.
		/// </summary>
		public void OnHistoryButton()
		{
			if (isHistoryDisplay)
			{
				HistoryToPresentBox();
				isHistoryDisplay = false;
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
			}
			else
			{
				var apiRequest = new UserPresentReceivedHistoryApiRequest();
				apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<UserPresentReceivedHistory>>(res => {
					var entry = res.GetApiResponse().Data.entry;
					PresentBoxToHistory(entry);
					isHistoryDisplay = true;

					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
						HistoryToPresentBox();
						isHistoryDisplay = false;
					});
				});
				apiRequest.Send();
			}
		}

		/// <summary>
		/// Hides the box-only controls, changes the button sprite to lead back, points the scroll
		/// view at the history content and scrolls to the top, where 1 is the top position.
		/// </summary>
		private void PresentBoxToHistory(List<UserPresentReceivedHistory> histories)
		{
			description.text = LimitReceive;
			allReceiveButton.gameObject.SetActive(false);
			nonPresentText.gameObject.SetActive(false);
			historyButton.image.overrideSprite = presentBoxButtonImage;
			labelText.text = LabelHistory;
			scrollRect.content = historyContentRectTransform;
			scrollRect.verticalNormalizedPosition = 1f;

			LoadHistories(histories);

			presentContent.SetActive(false);
			historyContent.SetActive(true);
		}

		/// <summary>
		/// Reverses PresentBoxToHistory without reloading the presents, so the existing cells are
		/// shown again.
		/// </summary>
		private void HistoryToPresentBox()
		{
			description.text = LimitPresentBox;
			allReceiveButton.gameObject.SetActive(true);
			nonPresentText.gameObject.SetActive(true);
			historyButton.image.overrideSprite = historyButtonImage;
			labelText.text = LabelPresentBox;
			scrollRect.content = contentRectTransform;
			scrollRect.verticalNormalizedPosition = 1f;
			presentContent.SetActive(true);
			historyContent.SetActive(false);
		}

		/// <summary>
		/// Clears the old history cells and adds one cell for each received entry, with no expiry
		/// filtering.
		/// </summary>
		private void LoadHistories(List<UserPresentReceivedHistory> histories)
		{
			foreach (Transform child in historyContent.transform)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}

			foreach (var history in histories)
			{
				var obj = Instantiate(historyCellPrefab) as GameObject;
				var cellController = obj.GetComponent<PresentHistoryCellController>();
				cellController.SetIcon(history.GetItemKind(), history.itemId);
				cellController.SetName(history.name);
				cellController.SetCount(history.itemCount);
				cellController.SetDescription(history.description);
				cellController.SetReceived(history.receivedTime);
				historyContent.AppendChild(obj);
			}
		}
	}
}
