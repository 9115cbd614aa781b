/*
 * Switches the quest screen background between a default look, which is a static image plus a
 * particle effect, and a per-area background prefab; ChangeArea swaps in the prefab and ReturnArea
 * restores the default.
 */
namespace Selririx.Moefan.Controllers.Quest
{
	using UnityEngine;
	using Selririx.Moefan.Models.Entities;

	public class QuestTopBackgroundController : Selririx.Framework.SelririxMonoBehaviour
	{


		public GameObject backgroundField;
		public UnityEngine.UI.Image areaBackgroundImage;
		public ParticleSystem areaBackgroundParticle;

		private Area area;
		private GameObject backgroundBackgroundObject;

		public void ChangeArea (Area area)
		{
			this.area = area;

			// The prefab comes from QuestResourceManager by the area's backgroundImageId with the
			// variant "normal", and is parented to backgroundField without keeping its world
			// position.
			GameObject backgroundPrefab =  Selririx.Framework.ApplicationSelririxMonoBehaviour
				<Selririx.Moefan.Managers.QuestResourceManager>.Instance.ReadAreaBackground( area.backgroundImageId, "normal" );

			this.backgroundBackgroundObject = Instantiate (backgroundPrefab) as GameObject;
    			this.backgroundBackgroundObject.gameObject.transform.SetParent (this.backgroundField.transform, false);

			areaBackgroundImage.enabled = false;
			areaBackgroundParticle.Stop ();
			areaBackgroundParticle.Clear ();
		}

		public void ReturnArea () 
		{
			areaBackgroundImage.enabled = true;
			areaBackgroundParticle.Play ();
			if (this.backgroundBackgroundObject != null) Destroy (this.backgroundBackgroundObject.gameObject);
		}
	}
}
