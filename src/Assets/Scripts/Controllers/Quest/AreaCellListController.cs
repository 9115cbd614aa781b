/*
 * Builds and tracks the area cells under this object: each SetAreaCellList call instantiates one
 * cell, binds its tap handler and records its controller, and UpdateAreaRemainTime refreshes every
 * tracked cell's timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Quest
{
	public class AreaCellListController : SelririxMonoBehaviour
	{
		public GameObject areaCellPrefab;
		private AreaDao areaDao;
		private List<AreaCellController> areaCellControllers;

		private void Awake()
		{
			areaDao = new AreaDao();
		}

		public void SetAreaCellList(Models.Entities.Area area, Action<AreaCellController> onTap)
		{
			// The controller list is created lazily, so the other methods treat null as empty.
			if (areaCellControllers == null)
			{
				areaCellControllers = new List<AreaCellController>();
			}

			var areaObj = InstantiateAsChild(areaCellPrefab);

			var areaController = areaObj.GetComponent<AreaCellController>();
			areaController.SetArea(area);
			areaController.onTap += onTap;
			areaCellControllers.Add(areaController);
		}

		public bool UpdateAreaRemainTime()
		{
			bool isCurrentSceneAreaExpired = false;

			if (areaCellControllers == null)
			{
				return isCurrentSceneAreaExpired;
			}

			// No early exit: every cell's timer is refreshed even after one reports expiry, and
			// the result is true if any did.
			foreach (var c in areaCellControllers)
			{
				if (c.UpdateRemainTime()) {
					isCurrentSceneAreaExpired = true;
				}
			}
			return isCurrentSceneAreaExpired;
		}

		public void Reset()
		{
			// Forgets the tracked controllers and destroys the cell objects; Destroy takes effect
			// at the end of the frame.
			if (areaCellControllers != null)
			{
				areaCellControllers.Clear();
			}

			foreach (Transform child in transform)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}

		public Option<Button> GetFirstAreaTapButtonOption()
		{
			if (areaCellControllers != null)
			{
				return areaCellControllers.FirstOption().Map(c => c.GetTapButton());
			}
			return new None<Button>();
		}
	}
}
