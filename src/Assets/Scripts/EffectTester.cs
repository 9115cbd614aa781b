/*
 * Toggles a prefab effect on and off under a child container created in Start. Each DisplayEffect
 * call either destroys the shown effect or instantiates a new one.
 */
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;

namespace Selririx.Moefan
{
    public class EffectTester : SelririxMonoBehaviour
    {
        public GameObject prefab;

        private GameObject instanceComponent;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            instanceComponent = this.transform.CreateChild();
            instanceComponent.name = "InstanceComponent";
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Start must have run first, since it creates instanceComponent. Indexing children while
        /// destroying them works because Unity's Destroy takes effect at the end of the frame, so
        /// childCount does not change during the loop.
        /// </summary>
        public void DisplayEffect()
        {
            if (instanceComponent.transform.childCount > 0)
            {
                for (int i = 0; i < instanceComponent.transform.childCount; i++)
                {
                    Transform t = instanceComponent.transform.GetChild(i);
                    Destroy(t.gameObject);
                }
            }
            else
            {
                var instance = GameObject.Instantiate(prefab) as GameObject;
                instanceComponent.AppendChild(instance, false);
            }
        }

    }
}
