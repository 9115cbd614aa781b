/*
 * Shows battle messages line by line and hides them again. ShowMessage activates the window and
 * steps through DoShowMessage. That stores the message, raises onStartMessage, then writes the
 * title and each line's text in turn, waiting that line's interval between them. HideMessage
 * raises onFinishMessage with the stored message and deactivates the window. The window stays up
 * after the last line until HideMessage is called. FadeIn and FadeOut tween the window colour over
 * one second with the texts disabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Security;
using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Params;
using Selririx.Moefan.Loaders;
using Selririx.Moefan.Enums;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Repositories;
using Selririx.Moefan.Utils.Managers;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Requests;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle {
    /// <summary>
    /// 戦闘画面上のメッセージ表示関連を行うコントローラ
    /// </summary>
    public class MessageWindowController : SelririxMonoBehaviour {

        // メッセージウィンドウのイメージ
        public Image messageWindow;
        // タイトルキャラ名のテキスト
        public Text titleText;
        // メッセージテキスト
        public Text messageText;

        // 現在表示中のメッセージ
        Message message;

        // メッセージ表示開始時のイベント
        public event System.Action<Message> onStartMessage = (m) => {};
        // メッセージ表示終了時のイベント
        public event System.Action<Message> onFinishMessage = (m) => {};

        void Start () {
        }

        /// <summary>
        /// メッセージを表示する
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        /// <returns>コルーチン</returns>
        public IEnumerator ShowMessage (Message message)
        {
            // Stepping the inner enumerator and re-yielding each Current hands every
            // WaitForSeconds straight to the caller's coroutine, so this overload takes exactly as
            // long as the two-argument one with useFade false.
            var e = ShowMessage (message, false);
            while (e.MoveNext ())
                yield return e.Current;
        }

        /// <summary>
        /// フェードの有無を指定してメッセージを表示する
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="useFade">フェードを使うか</param>
        /// <returns>コルーチン</returns>
        public IEnumerator ShowMessage (Message message, bool useFade)
        {
            // The window is activated whatever useFade holds, so the texts are visible from the
            // first line.
            gameObject.SetActive (true);


            var showMessage = DoShowMessage (message);
            while (showMessage.MoveNext ())
                yield return showMessage.Current;
        }

        /// <summary>
        /// メッセージ表示の演出制御処理
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <returns>コルーチン</returns>
        IEnumerator DoShowMessage (Message message)
        {
            // 表示中のメッセージを保存しておく
            this.message = message;

            // The events start as empty lambdas, so raising them needs no null check when nobody
            // has subscribed.
            onStartMessage (message);

            // A message with no lines skips the loop, so the coroutine ends at once and the old
            // title and text stay on screen.
            foreach (var lineMessage in message) {

                titleText.text = message.GetTitle ();

                messageText.text = lineMessage.Text;

                // Each line stays up for its own interval; the next line overwrites the text with
                // no clearing in between, and nothing hides the window after the last wait.
                yield return new WaitForSeconds ((float)lineMessage.Interval.Seconds);
            }
        }

        /// <summary>
        /// メッセージを隠す
        /// </summary>
        public void HideMessage ()
        {
            HideMessage (false);
        }

        /// <summary>
        /// メッセージを隠す
        /// </summary>
        public void HideMessage (bool useFade)
        {
            // Passes the message stored by the last DoShowMessage, which is null if nothing has
            // been shown yet; with or without useFade the window is then deactivated at once.
            onFinishMessage (message);

            if (useFade)
            {
                gameObject.SetActive (false);
            }
            else
            {
                gameObject.SetActive (false);
            }

        }

        /// <summary>
        /// フェードイン
        /// </summary>
        /// <returns>コルーチン</returns>
        IEnumerator FadeIn ()
        {
            titleText.enabled = false;
            messageText.enabled = false;

            gameObject.SetActive (true);

            // The original colour is kept as the tween target before the window is made
            // transparent black, so after one second the window is back to its set colour.
            Color origin = messageWindow.color;
            messageWindow.color = new Color (0, 0, 0, 0);
            iTween.ColorTo (messageWindow.gameObject, iTween.Hash ("color", origin, "time", 1f));
            yield return new WaitForSeconds (1f);

            titleText.enabled = true;
            messageText.enabled = true;
        }

        /// <summary>
        /// フェードアウト
        /// </summary>
        /// <returns>コルーチン</returns>
        IEnumerator FadeOut ()
        {

            titleText.enabled = false;
            messageText.enabled = false;

            Color origin = messageWindow.color;

            iTween.ColorTo (messageWindow.gameObject, iTween.Hash ("color", new Color (0, 0, 0, 0), "time", 1f));
            yield return new WaitForSeconds (1f);

            // Restoring the colour after the fade leaves the window at full colour the next time
            // it is activated.
            messageWindow.color = origin;

            titleText.enabled = true;
            messageText.enabled = true;
            gameObject.SetActive (false);
        }
    }
}
