/*
 * Puts a UI Image into a chosen sorting layer and order. Once, in Start, it makes sure the same
 * GameObject has a Canvas with overrideSorting on, then copies layerName and sortingOrder into
 * that Canvas.
 */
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
            Canvas canvas = target.GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = target.gameObject.AddComponent<Canvas>();
            }
            canvas.overrideSorting = true;
            canvas.sortingLayerName = layerName;
            canvas.sortingOrder = sortingOrder;
        }

	}
}
