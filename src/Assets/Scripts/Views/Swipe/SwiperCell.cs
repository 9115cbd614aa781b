/*
 * Holds SmoothDiff, which Swiper writes on every layout pass as the cell's distance in cells from
 * the current fractional position and then uses for scaling and draw order.
 */
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views.Swipe
{
    public class SwiperCell : SelririxMonoBehaviour
    {
        public float SmoothDiff
        {
            get
            {
                return smoothDiff;
            }
            set
            {
                smoothDiff = value;
            }
        }

        void Awake()
        {

        }

        void Start()
        {

        }

        void Update()
        {
        
        }

        float smoothDiff;
    }
}
