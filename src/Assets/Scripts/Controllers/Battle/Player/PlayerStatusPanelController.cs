/*
 * Declares a component with no members beyond its SelririxMonoBehaviour base.
 */
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerStatusPanelController : SelririxMonoBehaviour
	{
	}
}
