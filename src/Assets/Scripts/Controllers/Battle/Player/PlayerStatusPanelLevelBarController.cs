/*
 * Declares a component with no members of its own. It adds no fields, methods or behavior to its
 * SelririxMonoBehaviour base.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Framework.Views;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Views.MonoBehaviours;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerStatusPanelLevelBarController : SelririxMonoBehaviour
	{
	}
}
