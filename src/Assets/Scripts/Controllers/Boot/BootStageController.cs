/*
 * Boot scene flow. Start creates the account service, initializes KPI tracking and applies the
 * resolution, then waits half a second. It hides the mask and fades in from black, and only then
 * starts GoToTitle. GoToTitle chooses the title-call voice, plays it and saves the chosen index.
 * After waiting fadeTime it fades out to white and loads the Title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Boot {
  public class BootStageController : SelririxMonoBehaviour {

    public Image maskImage;
    public AudioClip defaultAudioClip;

    private AccountService accountSerivce;
    /// <summary>
    /// Used for the fade-in, for the pause after the voice starts, and for the fade-out.
    /// </summary>
    public float fadeTime = 1.0f;

    IEnumerator Start() {
      accountSerivce = new AccountService(new AccountDao(), new TutorialReportStatusDao());
      ApplicationSelririxMonoBehaviour<KPIManager>.Instance.Initialize();
      SceneSelririxMonoBehaviour<ApplicationConfigManager>.Instance.ApplyResolution();
      yield return new WaitForSeconds(0.5f);
      maskImage.enabled = false;
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(fadeTime, Color.black, () => {
        StartCoroutine(GoToTitle());
      });
    }

    IEnumerator GoToTitle() {
      var index = 0;
      // 初めから始める時は、保存した音ではなく、確実に処理&描画する為に、初期値を使う
      //  上記は、同じモンスターのvoiceを選択した場合に、0.1秒以下でシーンが切り替わると、再生されない為
      if(accountSerivce.ExistDownloadResource())
      {
        // Random.Range with int bounds excludes the upper bound, so the index is 0, 1 or 2.
        // Without downloaded resources the index stays 0, and the clip assigned to
        // defaultAudioClip is used.
        index = UnityEngine.Random.Range(0, 3);
      }
      AudioClip targetAudioClip = null;
      switch (index) {
      case 0:// モフラー店長
        targetAudioClip = defaultAudioClip;
        break;
      case 1:// ウンディーネ
        targetAudioClip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(1, "001", true);
        break;
      case 2:// ゾンビ
        targetAudioClip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(2, "001", true);
        break;
      default:
        // Cannot be reached with the index values set above; it guards any case added later
        // without a clip.
        throw new System.InvalidOperationException("targetAudioClip-index is out of range: " + index);
      }

      AudioManager.PlayForVoice(targetAudioClip);
      // Saves the chosen index under TitleCallVoiceId, so it stays available after this scene is
      // left.
      ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<int>(MemoryStorageManager.StorageKey.TitleCallVoiceId, index);
      yield return new WaitForSeconds(fadeTime);
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(fadeTime, Color.white, () => {
        ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
      });
    }
  }
}
