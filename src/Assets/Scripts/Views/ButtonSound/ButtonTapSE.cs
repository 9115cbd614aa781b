/*
 * In Start, adds a click listener to the Button on the same object that plays the se key; the key
 * is read at click time, so changing se later changes the sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Framework;

namespace Selririx.Moefan.Views.ButtonSound
{
    public class ButtonTapSE : SelririxMonoBehaviour
    {
        public SEKey se;
        private Button button;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            this.button = base.GetComponent<Button>();
            this.button.onClick.AddListener(() =>
            {
                AudioManager.PlayForSE(this.se);
            });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
