/*
 * Declares empty Awake, Start and Update hooks on a SelririxMonoBehaviour.
 */
using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Models.Battle.Ability
{
	public class DebuffAbilityCommand : SelririxMonoBehaviour {

		void Awake()
		{
		
		}

		void Start () {
		
		}
		
		void Update () {
		
		}

	}
}
