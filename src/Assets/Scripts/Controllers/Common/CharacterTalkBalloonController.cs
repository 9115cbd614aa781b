/*
 * Shows a character stand image with an emote player and passes dialogue to a
 * TalkBalloonController. Awake loads the configuration that supplies the emote bust scale. A
 * monster ID selects the stand image and the emote data. The DisplayOn overloads differ by single
 * or multiple lines, an optional timeline label and an optional voice. Overloads that take a
 * timeline set it before the balloon opens and reset it to "ニュートラル" when the balloon's callback
 * fires. They then call the caller's callback if there is one. SetSlideXPosition moves the emote
 * player's canvas positioner and this object's anchored position by the same X amount.
 */
using System;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common {
  /// <summary>
  /// キャラクタ会話吹き出しコントローラ.
  /// </summary>
  public class CharacterTalkBalloonController : SelririxMonoBehaviour {
    // エモートプレイヤ.
    public EmotePlayer player;

    // キャラクタ立ち絵スプライトレンダラ.
    public Image characterSpriteRenderer;

    // 台詞吹き出しコントローラ.
    public TalkBalloonController talkBalloonController;

    // キャンバス相対ポジショナ.
    CanvasRelativePositioner canvasRelativePositioner;

    // コンフィグ.
    private Configuration configuration;
    
    /// <summary>
    /// 起動処理.
    /// </summary>
    void Awake() {
      var configurationDao = new ConfigurationDao();
      // Loaded once in Awake so SetCharacterEmote can read EmoteBustActionScale, and unwrapped
      // with LoadOrException.
      configuration = configurationDao.LoadOrException();
    }

    /// <summary>
    /// キャラクタ表示をモンスターに変更する.
    /// </summary>
    public void SetCharacterSprite(long monsterId) {
      // モンスターIDからキャラクタ立ち絵取得
      var sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadStandImage(monsterId);
      // Replaces only the stand image; the emote data is changed separately through
      // SetCharacterEmote.
      characterSpriteRenderer.sprite = sprite;
    }

    /// <summary>
    /// キャラクタ表情を新規データによるエモートに変更する.
    /// </summary>
    public void SetCharacterEmote(long monsterId, bool isNPC = false) {
      // モンスターIDから新規エモートデータ取得
      player.LoadData(ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadEmote(monsterId, isNPC));
      // The bust scale comes from configuration and is applied again after every emote load.
      player.bustScale = this.configuration.EmoteBustActionScale;
    }

    /// <summary>
    /// 現在のキャラクタ表示で、新規台詞を表示する.
    /// </summary>
    /// <param name="name">キャラクタの名前.</param>
    /// <param name="talk">台詞テキスト.</param>
    public void DisplayOn(string name, string talk, Action callback = null) {
      // The plain overloads leave the timeline untouched and pass the callback straight through,
      // so it may be null.
      this.talkBalloonController.DisplayOn(name, talk, callback);
    }

    /// <summary>
    /// 現在のキャラクタ表示で、新規複数台詞を表示する.
    /// </summary>
    /// <param name="name">キャラクタの名前.</param>
    /// <param name="talk">台詞テキストリスト.</param>
    public void DisplayOn(string name, string[] talk, Action callback = null) {
      this.talkBalloonController.DisplayOn(name, talk, callback);
    }

    /// <summary>
    /// 指定エモートで新規台詞を表示する.
    /// </summary>
    /// <param name="name">キャラクタの名前.</param>
    /// <param name="talk">台詞.</param>
    /// <param name="timeLine">タイムライン.</param>
    public void DisplayOn(string name, string timeLine, string talk, Action callback = null) {
      // A null or empty timeline keeps the current label. The label is still reset to "ニュートラル"
      // when the balloon finishes.
      if (timeLine != null && timeLine != string.Empty) {
        // タイムライン切替.
        player.mainTimelineLabel = timeLine;
      }
      //　新規台詞.
      this.talkBalloonController.DisplayOn(name, talk, () => {
        // タイムライン切替.
        player.mainTimelineLabel = "ニュートラル";
        // The caller's callback is optional and runs only after the label has been reset.
        if (callback != null) {
          callback();
        }
      });
    }

    /// <summary>
    /// 指定エモートで新規複数台詞を表示する.
    /// </summary>
    /// <param name="name">キャラクタの名前.</param>
    /// <param name="talk">台詞リスト.</param>
    /// <param name="timeLine">タイムライン.</param>
    public void DisplayOn(string name, string timeLine, string[] talk, Action callback = null) {
      // タイムライン切替.
      player.mainTimelineLabel = timeLine;
      //　新規台詞.
      this.talkBalloonController.DisplayOn(name, talk, () => {
        // タイムライン切替.
        player.mainTimelineLabel = "ニュートラル";
        // Unlike the single-string overload above, this one assigns timeLine even when it is null
        // or empty.
        if (callback != null) {
          callback();
        }
      });
    }

    /// <summary>
    /// 指定エモートで新規複数台詞を表示する.
    /// </summary>
    /// <param name="monsterId">キャラクタのモンスターID</param>
    /// <param name="name">キャラクタの名前.</param>
    /// <param name="talk">台詞リスト.</param>
    /// <param name="timeLine">タイムライン.</param>
    /// <param name="voice">音声ファイル名.</param>
    public void DisplayOn(long monsterId, string name, string timeLine, string[] talk, string voice, Action callback = null) {
      // タイムライン切替.
      player.mainTimelineLabel = timeLine;
      //　ボイス.
      if (!voice.IsEmpty()) {
        // The voice starts before the balloon opens, so audio and text begin together; an empty
        // voice name plays nothing.
        AudioClip voiceClip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(monsterId, voice, false);
        AudioManager.PlayForVoice(voiceClip);
      }
      //　新規台詞.
      this.talkBalloonController.DisplayOn(name, talk, () => {
        // タイムライン切替.
        player.mainTimelineLabel = "ニュートラル";
        if (callback != null) {
          callback();
        }
      });
    }

    /// <summary>
    /// 指定エモートで新規台詞を表示する.
    /// </summary>
    /// <param name="monsterId">キャラクタのモンスターID</param>
    /// <param name="name">キャラクタの名前.</param>
    /// <param name="talk">台詞.</param>
    /// <param name="timeLine">タイムライン.</param>
    /// <param name="voice">音声ファイル名.</param>
    public void DisplayOn(long monsterId, string name, string timeLine, string talk, string voice, Action callback = null) {
      // タイムライン切替.
      player.mainTimelineLabel = timeLine;
      //　ボイス.
      if (!voice.IsEmpty()) {
        // Same voice handling as the multi-line overload above, for a single line.
        AudioClip voiceClip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(monsterId, voice, false);
        AudioManager.PlayForVoice(voiceClip);
      }
      //　新規台詞.
      this.talkBalloonController.DisplayOn(name, talk, () => {
        // タイムライン切替.
        player.mainTimelineLabel = "ニュートラル";
        if (callback != null) {
          callback();
        }
      });
    }

    /// <summary>
    /// 台詞を非表示にする.
    /// </summary>
    public void DisplayOff() {
      // Logs on every call before hiding the balloon.
      Debug.Log("---------------- CharacterTalkBalloonController Call DisplayOff");
      this.talkBalloonController.DisplayOff();
    }

    /// <summary>
    /// スライドするときの X 座標を設定する.
    /// </summary>
    /// <param name="addX">加算する X 座標.</param>
    public void SetSlideXPosition(float addX) {
      // The positioner is fetched from the player object on the first slide and reused after that.
      if (this.canvasRelativePositioner == null) {
        this.canvasRelativePositioner = player.GetComponent<CanvasRelativePositioner>();
      }
      // The shift adds up across calls: two slides of 50 move both the positioner and the anchored
      // position 100 to the right, while y is unchanged.
      this.canvasRelativePositioner.relativePosition.x += addX;
      this.rectTransform.anchoredPosition = new Vector2(this.rectTransform.anchoredPosition.x + addX, this.rectTransform.anchoredPosition.y);
    }
  }
}
