/*
 * Sets the sorting layer name and order on this GameObject's Renderer and on every Renderer in its
 * children, once in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Utils
{
    [RequireComponent(typeof(Renderer))]
    [ExecuteInEditMode]
    public class LayeredRenderer : SelririxMonoBehaviour
    {
        [SortingLayer]
        [SerializeField]
        public string layerName;

        [SerializeField]
        public int sortingOrder = 0;

        void Awake()
        {
        }

        void Start()
        {
            renderer.sortingLayerName = layerName;
            renderer.sortingOrder = sortingOrder;

            // GetComponentsInChildren also returns this object's own Renderer and, by default,
            // skips inactive children.
            Renderer[] children = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < children.Length; i++)
            {
                children[i].GetComponent<Renderer>().sortingLayerName = layerName;
                children[i].GetComponent<Renderer>().sortingOrder = sortingOrder;
            }
        }

        void Update()
        {
        }
    }
}
