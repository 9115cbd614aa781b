/*
 * Shows a total plus value as "+n" text and hides it when the value is zero or less. The
 * Visibility and TotalPlusValue setters refresh the text only while the component is visible.
 * needUpdate limits rebuilding to values that actually changed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Format = Selririx.Moefan.Utils.Extensions.StringExtensions;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class PlusValueInfoController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Text totalPlusValueText;

        private bool visibility;
        public bool Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                if (visibility)
                {
                    UpdateView();
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// Set by the TotalPlusValue setter when the value changes, and cleared once UpdateView has
        /// rewritten the text.
        /// </summary>
        private bool needUpdate = false;
        private long totalPlusValue = 0;
        public long TotalPlusValue
        {
            get { return totalPlusValue; }
            set
            {
                if (totalPlusValue != value)
                {
                    needUpdate = true;
                }
                totalPlusValue = value;
                // While the component is hidden, the new value is only stored and the pending flag
                // stays set until Visibility is turned on.
                if (Visibility)
                {
                    UpdateView();
                    Show();
                }
            }
        }

        void Awake()
        {
            // Starting from -1 makes a first assignment of 0 count as a change, so the text gets
            // written.
            totalPlusValue = -1;
            visibility = false;
            ResetView();
        }

        private void ResetView()
        {
            Hide();
        }

        private void UpdateView()
        {
            if (!needUpdate) return;
            // UpdateView hides the text first, and both callers call Show afterwards.
            ResetView();
            
            // Zero or negative values give an empty text.
            if (totalPlusValue > 0)
            {
                totalPlusValueText.text = System.String.Format("+{0}", totalPlusValue);
            }
            else
            {
                totalPlusValueText.text = System.String.Empty;
            }
            needUpdate = false;
        }

        void Show()
        {
            totalPlusValueText.enabled = true;
        }

        void Hide()
        {
            totalPlusValueText.enabled = false;
        }
    }
}
