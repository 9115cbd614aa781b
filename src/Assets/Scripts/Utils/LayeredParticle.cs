/*
 * Applies a sorting layer name and order to the renderer of this ParticleSystem and of every
 * ParticleSystem below it, once in Start. SortingLayerAttribute is an empty PropertyAttribute that
 * marks the layerName fields of these Layered components.
 */
using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Utils
{
    [ExecuteInEditMode]
    [RequireComponent (typeof(ParticleSystem))]
    public class LayeredParticle : SelririxMonoBehaviour
    {
        [SortingLayer]
        [SerializeField]
        public string layerName;

        [SerializeField]
        public int sortingOrder = 1;

        void Awake()
        {
        }

        void Start()
        {
            this.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = layerName;
            this.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder;

            //  それでも、子のParticleSystemの描画レイヤーが変更されない場合は子にいちいち設定していく
            ParticleSystem[] children = GetComponentsInChildren<ParticleSystem>();
            // GetComponentsInChildren also returns this object's own ParticleSystem, so the root
            // renderer is set a second time here.
            for (int i = 0; i < children.Length; i++)
            {
                children[i].GetComponent<Renderer>().sortingLayerName = layerName;
                children[i].GetComponent<Renderer>().sortingOrder = sortingOrder;
            }
        }
    }

    internal class SortingLayerAttribute : PropertyAttribute
    {
        public SortingLayerAttribute()
        {
        }
    }
}
