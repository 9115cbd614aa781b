/*
 * Declares a component with no members beyond its SelririxMonoBehaviour base.
 */
using UnityEngine;
using Selririx.Moefan.Views.MonoBehaviours;
using Selririx.Moefan.Managers;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerStatusPanelLevelTextController : SelririxMonoBehaviour
	{
	}
}
