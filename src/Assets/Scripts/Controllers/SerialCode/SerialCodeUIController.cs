/*
 * Builds a list of code-entry cells and sends what the player types to the server. Initialize
 * creates the present service, adds one friend-invitation cell and registers a back-key action
 * that loads the Home scene. RenderSerialCodeCampaigns then appends one cell per campaign. Each
 * cell's OnSubmit routes to SendSerialCodeRegister or SendInvitationRegister, which check the
 * input, send a request wrapped in a loading-indicator handler, and on success reserve a present
 * update, clear the cell and show a dialog. Initialize must run before any submit, because the
 * success path uses presentReceiveService.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;

namespace Selririx.Moefan.Controllers.SerialCode {

	public class SerialCodeUIController : Selririx.Framework.SelririxMonoBehaviour {
		public GameObject cellPrefab;
		public GameObject container;
		PresentReceiveService presentReceiveService;

		/// <summary>
		/// When this runs before RenderSerialCodeCampaigns, the invite cell is appended first and
		/// so sits above every campaign cell.
		/// </summary>
		public void Initialize() {
			var userPresentDao = new UserPresentDao();
			var userMonsterDao = new UserMonsterDao();
			presentReceiveService = new PresentReceiveService(userPresentDao, userMonsterDao);

			CreateInviteFriendCell();

			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(
				delegate {
					ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
				}
			);
		}

		public void RenderSerialCodeCampaigns(List<SerialCodeCampaign> campaigns) {
			foreach(SerialCodeCampaign campaign in campaigns) {
				CreateSerialCodeCampaignCell(campaign);
			}
		}

		void CreateSerialCodeCampaignCell(SerialCodeCampaign campaign) {
			GameObject instance = CreateCellInstance();
			container.AppendChild(instance);
			SerialCodeCellController controller = instance.GetComponent<SerialCodeCellController>();
			controller.Initialize(campaign.title, campaign.CloseTime);

			// The lambda captures this method's own campaign parameter, so each cell submits its
			// own campaign id even though RenderSerialCodeCampaigns builds the cells in a loop.
			controller.OnSubmit = delegate(SerialCodeCellController c) {
				SendSerialCodeRegister(c, campaign.id);
			};
		}

		void CreateInviteFriendCell() {
			GameObject instance = CreateCellInstance();
			container.AppendChild(instance);
			SerialCodeCellController controller = instance.GetComponent<SerialCodeCellController>();

			controller.Initialize("友達招待");

			controller.OnSubmit = delegate(SerialCodeCellController c) {
				SendInvitationRegister(c);
			};
		}

		void SendSerialCodeRegister(SerialCodeCellController controller, long campaignId) {
			string code = controller.InputText;
			// Null and empty input get a dialog and no request is sent; whitespace-only input is
			// still sent.
			if (code == null || code == string.Empty) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
					"確認", "シリアルコードを入力してください"
				);
				return;
			}
			var request = new SerialCodeRegisterApiRequest(campaignId, code);
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<SerialCodeRegisterResult>>(
				(res) => {
					ApiDataSimple<SerialCodeRegisterResult> data = res.GetApiResponse().Data;
					UserPresent userPresent = data.entry.userPresent;
					// On success the service reserves an update and the field is cleared before
					// the dialog opens.
					presentReceiveService.ReserveUpdate();

					controller.ResetInputText();

					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
						"成功", String.Format("報酬をGETしました。\nプレゼントBOXを確認してください。")
					);
				},
				(res) => {
					// Three known error codes each open their own dialog and return false; any
					// other code returns true, and that flag goes back to
					// ApiRequestHandlerWithLoadingIndicator.
					string errorCode = res.GetApiResponse().Error;
					if (errorCode == SerialCodeRegisterApiRequest.ErrorCodeInvalidCode) {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
							"確認", SerialCodeRegisterApiRequest.ErrorWordInvalidCode
						);
						return false;
					} else if (errorCode == SerialCodeRegisterApiRequest.ErrorCodeRegistered) {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
							"確認", SerialCodeRegisterApiRequest.ErrorWordRegistered
						);
						return false;
					} else if (errorCode == SerialCodeRegisterApiRequest.ErrorCodeConsumed) {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
							"確認", SerialCodeRegisterApiRequest.ErrorWordConsumed
						);
						return false;
					}
					return true;
				},
				null
			);
			request.Send();
		}

		void SendInvitationRegister(SerialCodeCellController controller) {
			string inviteCode = controller.InputText;
			// Uses the same empty-input rule and message as the campaign path.
			if (inviteCode == null || inviteCode == string.Empty) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
					"確認", "シリアルコードを入力してください"
				);
				return;
			}
			var request = new InvitationRegisterApiRequest(inviteCode);
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<InvitationRegisterResult>>(
				(res) => {
					ApiDataSimple<InvitationRegisterResult> data = res.GetApiResponse().Data;
					UserPresent userPresent = data.entry.userPresent;
					presentReceiveService.ReserveUpdate();

					controller.ResetInputText();

					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
						"成功", String.Format("報酬をGETしました。\nプレゼントBOXを確認してください。")
					);
				},
				(res) => {
					// Only two error codes are recognised here; every other code returns true, as
					// in SendSerialCodeRegister.
					string errorCode = res.GetApiResponse().Error;
					if (errorCode == InvitationRegisterApiRequest.ErrorCodeInvalidAliasId) {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
							"確認", InvitationRegisterApiRequest.ErrorWordInvalidAliasId
						);
						return false;
					} else if (errorCode == InvitationRegisterApiRequest.ErrorCodeRegistered) {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
							"確認", InvitationRegisterApiRequest.ErrorWordRegistered
						);
						return false;
					}
					return true;
				},
				null
			);
			request.Send();
		}

		/// <summary>
		/// Each call creates a new instance at the scene root; callers attach it to container with
		/// AppendChild before they read its SerialCodeCellController.
		/// </summary>
		GameObject CreateCellInstance() {
			return (GameObject)GameObject.Instantiate(cellPrefab);
		}
	}

}
