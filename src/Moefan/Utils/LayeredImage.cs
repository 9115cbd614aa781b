using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Utils
{
	[RequireComponent(typeof(Image))]
	[ExecuteInEditMode]
	public class LayeredImage : SelririxMonoBehaviour
	{
        [SortingLayer]
        [SerializeField]
        public string layerName;

        [SerializeField]
        public int sortingOrder = 0;

        void Start()
        {
            Image target = this.GetComponent<Image>();
            target.GetComponent<Renderer>().sortingLayerName = layerName;
            target.GetComponent<Renderer>().sortingOrder = sortingOrder;
        }

	}
}
