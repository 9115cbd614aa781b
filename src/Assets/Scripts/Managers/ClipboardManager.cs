/*
 * Copies text to the Android clipboard by creating the named Java plugin object and calling its
 * copy method. A new object is created on every call.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;

namespace Selririx.Moefan.Managers
{
    public class ClipboardManager : Selririx.Framework.SceneSelririxMonoBehaviour<ClipboardManager>
    {
        static AndroidJavaObject clipBoardManager;

        public void SetClipBoard(string text)
        {
            clipBoardManager = new AndroidJavaObject("lh.plugin.clipboard.ClipBoardPlugin");
            clipBoardManager.Call("copy", text);
        }
    }
}
