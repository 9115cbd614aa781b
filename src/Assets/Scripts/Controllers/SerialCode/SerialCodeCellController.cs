/*
 * Shows one serial-code campaign row with its title, an expiry line and an input field. It reports
 * a press of the submit button through OnSubmit, passing the row itself so the owner can read
 * InputText.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.SerialCode
{
    public class SerialCodeCellController : SelririxMonoBehaviour
    {
        public Text titleText;
        public Text expiryText;
        public InputField inputField;
        public Button submitButton;

        public string InputText
        {
            get { return inputField.text; }
            // The setter is private, so outside code can only clear the field, through
            // ResetInputText.
            private set { inputField.text = value; }
        }

        /// <summary>
        /// Read at click time, so it may be assigned before or after Initialize, and a null value
        /// makes the click do nothing.
        /// </summary>
        public Action<SerialCodeCellController> OnSubmit
        {
            get;
            set;
        }

        public void Initialize(string title)
        {
            Initialize(title, new None<DateTime>());
        }

        public void Initialize(string title, DateTime closeTime)
        {
            Initialize(title, new Some<DateTime>(closeTime));
        }

        private void Initialize(string title, Option<DateTime> closeTime)
        {
            titleText.text = title;

            if (closeTime.IsDefined())
            {
                DateTime closeTimeValue = closeTime.GetOrException();

                // A close time in year 2100 or later gets the same no-limit text as a missing
                // close time.
                if (closeTimeValue.Year >= 2100)
                {
                    expiryText.text = "期限：無期限";
                }
                else
                {
                    // One minute is taken off so the text names the last minute still inside the
                    // period, and a close time of midnight displays as 23:59 of the previous day.
                    DateTime closeTimeValueReduce = closeTimeValue.AddMinutes(-1);
                    expiryText.text = string.Format("期限：{0}年{1}月{2}日{3}時{4}分まで", closeTimeValueReduce.Year,
                                                                                                closeTimeValueReduce.Month,
                                                                                                closeTimeValueReduce.Day,
                                                                                                closeTimeValueReduce.Hour,
                                                                                                closeTimeValueReduce.Minute);
                }
            }
            else
            {
                expiryText.text = "期限：無期限";
            }

			// Each call to Initialize adds another listener, so a row initialized twice calls
			// OnSubmit twice per click.
			submitButton.onClick.AddListener(() =>
				{
					if (OnSubmit != null)
					{
						OnSubmit(this);
					}
				});
        }

        public void ResetInputText()
        {
            InputText = string.Empty;
        }
    }
}
