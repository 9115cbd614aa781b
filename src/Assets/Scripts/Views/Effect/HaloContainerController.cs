/*
 * In Start, rotates each direct child around this object's position about the z axis by a random
 * whole number of degrees, so the children begin at scattered angles.
 */
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views.Effect
{
    /// <summary>
    /// エフェクトを回す土台になるコントローラー
    /// </summary>
    public class HaloContainerController : SelririxMonoBehaviour
    {
        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            Vector3 rotateCenter = new Vector3(0, 0, 1);

            for (int i = 0; i < base.transform.childCount; i++)
            {
                Transform child = base.transform.GetChild(i);

                // Random.Range with integer arguments excludes the upper bound, so each angle is
                // from 1 to 359 degrees.
                child.transform.RotateAround(
                    base.transform.position,
                    rotateCenter,
                    UnityEngine.Random.Range(1, 360)
                );
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
