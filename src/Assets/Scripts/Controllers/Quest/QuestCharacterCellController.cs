/*
 * Drives one tappable image cell: assigning an Area or Quest swaps the sprite to one loaded from
 * Resources by that entity's id, SetColor tints it, and OnTap forwards to subscribers of onTap.
 */
namespace Selririx.Moefan.Controllers.Quest
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using Selririx.Moefan.Models.Entities;

	[RequireComponent (typeof (Image))]
	public class QuestCharacterCellController : Selririx.Framework.SelririxMonoBehaviour
	{
		Image image;
		Area area;
		Quest quest;

		Action onTapHandler;

		public event Action onTap {
			add {
				onTapHandler += value;
			}
			remove {
				onTapHandler -= value;
			}
		}

		void Awake ()
		{
			image = GetComponent<Image> ();
		}

		void Start ()
		{
		}

		void Update ()
		{
		}

		public Area Area {
			get {
				return area;
			}

			set {
				area = value;

				// The id is zero-padded to four digits, so id 7 loads "Images/Area/Quest/0007";
				// Awake must have run first so that image is set.
				var selectImg = Resources.Load<Sprite> (String.Format ("Images/Area/Quest/{0:0000}", area.id));
				image.sprite = selectImg;
			}
		}

		public Quest Quest {
			get {
				return quest;
			}

			set {
				quest = value;

				var selectImg = Resources.Load<Sprite> (String.Format ("Images/Area/Quest/{0:0000}", quest.id));
				image.sprite = selectImg;
			}
		}

		public void OnTap ()
		{
			onTapHandler ();
		}

		public void SetColor (Color color)
		{
			image.color = color;
		}
	}
}
