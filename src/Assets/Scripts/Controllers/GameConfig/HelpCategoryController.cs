/*
 * Header for one help category: the toggle button flips IsDocumentsOpened, which shows or hides
 * every registered HelpDocumentController and redraws the header text with a minus mark when open
 * and a plus mark when closed.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.GameConfig
{
	public class HelpCategoryController : SelririxMonoBehaviour
	{
		public Button toggleButton;
		public Text categoryNameText;

		private BoolReactiveProperty isDocumentsOpened;
		public bool IsDocumentsOpened {
			get {
				return isDocumentsOpened.Value;
			}
			set {
				isDocumentsOpened.Value = value;
			}
		}
		private StringReactiveProperty categoryName;
	
		private List<HelpDocumentController> helpDocumentController;
	
		private Text sizeFitDummyText;
		private readonly string MarkOpened = "－";
		private readonly string MarkClosed = "＋";
	
		void Awake ()
		{
			// Defaults to open; HelpAreaController changes it before this object's Start runs.
			isDocumentsOpened = new BoolReactiveProperty (true);
			categoryName = new StringReactiveProperty (String.Empty);
			helpDocumentController = new List<HelpDocumentController> ();
			// The Text on this object is given the same string as categoryNameText, so both stay
			// in step.
			sizeFitDummyText = GetComponent<Text> ();
		}
	
		void Start ()
		{
			toggleButton.OnClickAsObservable ().Subscribe (_ => IsDocumentsOpened = !IsDocumentsOpened);
			// A ReactiveProperty emits its current value on subscription, so this also applies the
			// state set before Start to documents already added; documents added later are updated
			// only on the next change.
			isDocumentsOpened.DistinctUntilChanged ().Subscribe (isOpened => {
				helpDocumentController.ForEach (d => d.IsOpened = isOpened);
			});
			isDocumentsOpened.DistinctUntilChanged ().Subscribe (_ => RefreshCategoryNameText ());
			categoryName.DistinctUntilChanged ().Subscribe (_ => RefreshCategoryNameText ());
		}
	
		public void Initialize (string categoryName)
		{
			this.categoryName.Value = categoryName;
		}
	
		public void AddDocument (HelpDocumentController helpDocumentController)
		{
			this.helpDocumentController.Add (helpDocumentController);
		}
	
		private void RefreshCategoryNameText ()
		{
			var mark = !IsDocumentsOpened ? MarkClosed : MarkOpened;
			var text = "{0} {1}".Formats (mark, categoryName.Value);
			sizeFitDummyText.text = text;
			this.categoryNameText.text = text;
		}
	}
}
