/*
 * On Start, loads the area background for backgroundId and backgroundType (default "normal")
 * through QuestResourceManager and instantiates it as this object's child.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Background
{
    public class SetBackgroundController : SelririxMonoBehaviour
    {
        public long backgroundId;
        public string backgroundType = "normal";

        void Start()
        {
            var background = QuestResourceManager.Instance.ReadAreaBackground(backgroundId, backgroundType);
            this.InstantiateAsChild(background);
        }
    }
}
