/*
 * Overlay window that shows the terms text. SetText fills the label. OnCloseButton closes the
 * window and then invokes onCloseButton, which defaults to an empty action so no null check is
 * needed.
 */
using System;
using Selririx;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
  /**
   * <summary>
   * 利用規約-ウインドウコントローラ
   * </summary>
   */
  public class AgreementWindowController : OverlayWindowContentController
  {
    /// <summary>
    /// 利用規約テキスト
    /// </summary>
    public Text agreementText;
    /// <summary>
    /// [とじる]の時に発火させるイベント
    /// </summary>
    public Action onCloseButton = () => {};

    void Start()
    {
    }

    /// <summary>
    /// 利用規約のテキストを設定する
    /// </summary>
    public void SetText(string text)
    {
      agreementText.text = text;
    }

    /// <summary>
    /// [とじる]
    /// </summary>
    public void OnCloseButton()
    {
      // Closes first, so the handler runs after the window has been dismissed.
      Close();
      onCloseButton();
    }
  }
}
