/*
 * Builds a collapsible help list from the Jsons/helps text asset. For every category it adds a
 * header, then a title item and a description item for each document. All items are flat siblings
 * under helpContent in reading order, and each is registered on its header so the header can show
 * or hide them.
 */
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models;

namespace Selririx.Moefan.Controllers.GameConfig
{
	public class HelpAreaController : SelririxMonoBehaviour
	{
		public GameObject helpContent;
		public GameObject helpCategoryPrefab;
		public GameObject helpDocumentTitlePrefab;
		public GameObject helpDocumentDescriptionPrefab;
	
		void Start ()
		{
			var helpList = LoadHelpList ();
			helpList.helps.ForEach (help => {
				var helpCategoryController = Instantiate (helpCategoryPrefab).GetComponent<HelpCategoryController> ();
				// Initialize works right after Instantiate because the new object's Awake has
				// already created its reactive properties.
				helpCategoryController.Initialize (help.categoryName);
				helpContent.AppendChild (helpCategoryController.gameObject);

				help.documents.ForEach (document => {
					var helpDocumentTitleController = Instantiate (helpDocumentTitlePrefab).GetComponent<HelpDocumentController> ();
					helpDocumentTitleController.Initialize (document.title);
					helpContent.AppendChild (helpDocumentTitleController.gameObject);
					helpCategoryController.AddDocument (helpDocumentTitleController);

					var helpDocumentDescriptionController = Instantiate (helpDocumentDescriptionPrefab).GetComponent<HelpDocumentController> ();
					helpDocumentDescriptionController.Initialize (document.description);
					helpContent.AppendChild (helpDocumentDescriptionController.gameObject);
					helpCategoryController.AddDocument (helpDocumentDescriptionController);
				});

				// Starts the section collapsed; the header pushes this state to its registered
				// documents once its own Start subscribes.
				helpCategoryController.IsDocumentsOpened = false;
			});
		}

		/// <summary>
		/// ヘルプ一覧の読込
		/// </summary>
		/// <returns>The help list.</returns>
		private HelpList LoadHelpList ()
		{
			var textAsset = ApplicationSelririxMonoBehaviour<ResourceManager>.Instance.Load<TextAsset> ("Jsons/helps");
			var helpList = JsonReader.Deserialize<HelpList> (textAsset.ToString ());
			return helpList;
		}
	}
}
