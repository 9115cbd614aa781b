/*
 * Opens the serial code screen: it sets the global menu layout and initializes the UI. When the
 * configuration's serialCodeActive flag is off, it sends the player back to the title scene.
 * Otherwise it requests the campaign list and hands the returned entries to the UI controller to
 * render.
 */
using System.Collections.Generic;
using UnityEngine;

using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.SerialCode
{
    public class SerialCodeStageController : SelririxMonoBehaviour
    {
        public SerialCodeUIController uiController;
        private ConfigurationDao configurationDao;
        void Start()
        {
            // Runs first because it creates configurationDao, which the flag check below reads.
            Initialize();

            if (!configurationDao.LoadOrException().serialCodeActive)
            {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                return;
            }

            LoadSerialCodeCampaigns();
        }

        void LoadSerialCodeCampaigns()
        {
            SerialCodeCampaignListApiRequest request = new SerialCodeCampaignListApiRequest();
            // On response, the handler passes the entry list of the returned data straight to the
            // UI controller.
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<SerialCodeCampaign>>(res =>
                {
                    ApiDataList<SerialCodeCampaign> result = res.GetApiResponse().Data;
                    List<SerialCodeCampaign> list = result.entry;
                    uiController.RenderSerialCodeCampaigns(list);
                });
            request.Send();
        }

        void Initialize()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.SerialCode);
            configurationDao = new ConfigurationDao();

            uiController.Initialize();
        }
    }
}
