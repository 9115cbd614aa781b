/*
 * Destroys its own GameObject timeout seconds after Start, using a coroutine.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;

namespace Selririx.Moefan.Utils
{
    public class TimeoutDestroy : SelririxMonoBehaviour
    {
        public float timeout;

        void Start()
        {
            // A timeout of zero or less starts no timer, so the object stays.
            if (timeout > 0.0f)
            {
                StartCoroutine(Timeout());
            }
        }

        IEnumerator Timeout()
        {
            yield return new WaitForSeconds(timeout);
            Destroy(gameObject);
        }
    }
}
