/*
 * Wraps Unity's Application level loading to switch scenes: immediate, additive, reload, via the
 * Load scene, and asynchronous. LoadWithProgress stores the target in NextSceneName and then opens
 * the Load scene, leaving the target there for that scene's code to read; ClearNextSceneName
 * resets it. LoadAsync admits one asynchronous load at a time. It sets loadingSceneName under
 * lockObject, and the Wait coroutine clears it once the operation is done.
 */
using System;
using System.Collections;
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    ///　画面遷移を管理するクラス
    /// </summary>
	public class SceneManager : ApplicationSelririxMonoBehaviour<SceneManager>
    {
		/// <summary>
		/// Guards loadingSceneName between LoadAsync and the end of Wait.
		/// </summary>
		object lockObject = new object();
		/// <summary>
		/// 非同期読み込み中の遷移先名
		/// </summary>
		SceneNames? loadingSceneName;
		public SceneNames? NextSceneName { get { return this.nextSceneName; } }

		/// <summary>
		/// 遷移先名。Load関数で渡されたパラメータ
		/// </summary>
		SceneNames? nextSceneName;

        /// <summary>
        /// シーンの再読込
        /// </summary>
        public void Reload()
        {
            Application.LoadLevel(Application.loadedLevel);
        }

        /// <summary>
        /// シーンの読み込み
        /// </summary>
        /// <param name="sceneName">Scene名</param>
        public void Load(SceneNames sceneName)
        {
            // The enum member's name is used as the scene name, so each member must match a scene
            // name in the build.
            Application.LoadLevel(sceneName.ToString());
        }

		public void LoadWithProgress(SceneNames sceneName) {
			// Set before switching so the Load scene can find its target.
			this.nextSceneName = sceneName;
			Load (SceneNames.Load);
		}

		public void ClearNextSceneName() {
			this.nextSceneName = null;
		}

		/// <summary>
		/// シーンの加算的読み込み
		/// </summary>
		/// <param name="sceneName"></param>
		public void LoadAdditive (SceneNames sceneName)
		{
			Application.LoadLevelAdditive (sceneName.ToString ());
		}

		/// <summary>
		///　シーンの非同期読み込み
		/// </summary>
		/// <param name="sceneName">シーン名</param>
		public bool LoadAsync(SceneNames sceneName, Func<float,bool> loadingOperation)
        {
			lock(lockObject) {
				// While another asynchronous load is pending, the request is rejected and its
				// callback is never called.
				if (this.loadingSceneName.HasValue) {
					return false;
				}
				this.loadingSceneName = sceneName;

				AsyncOperation operation = Application.LoadLevelAsync(((Enum)sceneName).ToString());
				StartCoroutine(Wait(operation, loadingOperation));
				return true;
			}
        }

		IEnumerator Wait (AsyncOperation operation, Func<float, bool> loadingOperation) {
            // With activation held back, Unity keeps isDone false (progress stops at 0.9) until
            // activation is allowed. The loop therefore runs until loadingOperation returns true.
            operation.allowSceneActivation = false;
            bool isOperationDone = false;
            while (true) {
                // Called once per frame with the current progress. Once it returns true,
                // activation stays enabled even if later calls return false.
                isOperationDone = loadingOperation(operation.progress);
                if (isOperationDone) {
                    operation.allowSceneActivation = true;
                }

                if (operation.isDone) {
					break;
				}
				
				yield return new WaitForEndOfFrame();
			}
			// Clearing the pending name lets the next LoadAsync be accepted.
			lock(lockObject) {
				this.loadingSceneName = null;
			}
		}

	}
}
