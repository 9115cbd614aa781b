/*
 * Registers a singleton manager with an empty Awake and no other members.
 */
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;

namespace Selririx.Moefan.Managers
{
    public class ApplePaymentManager : ApplicationSelririxMonoBehaviour<ApplePaymentManager>
    {
        void Awake()
        {
        }
    }
}
