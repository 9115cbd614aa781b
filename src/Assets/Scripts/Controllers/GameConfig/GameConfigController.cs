/*
 * Drives the settings window: three sliders edit BGM, SE and voice volumes, a field changes the
 * nickname, and buttons open help, credit or the serial-code scene. Start copies the stored
 * volumes from GameConfigManager into working fields and sets up the sliders. Each slider handler
 * updates its field, sets isChanged and applies all three working values to AudioManager, so a
 * change is heard before it is saved. Closing by button or by the Android back key runs OnSave,
 * which writes only when isChanged is set. OnCancel reloads the stored values, dropping unsaved
 * edits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Credit;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;

namespace Selririx.Moefan.Controllers.GameConfig
{
	public class GameConfigController : OverlayWindowContentController
	{

		#region public fields

		/// <summary>
		/// BGMのサウンバースライダー
		/// </summary>
		public Slider sliderBGM;
	
		/// <summary>
		/// SEのサウンドスライダー
		/// </summary>
		public Slider sliderSE;
	
		/// <summary>
		/// VOICEのサウンドスライダー
		/// </summary>
		public Slider sliderVoice;

		/// <summary>
		/// シリアルコードボタン
		/// </summary>
		public GameObject serialCodeButton;

		/// <summary>
		/// NicknameField
		/// </summary>
		public InputField nicknameField;

		/// <summary>
		/// ボリューム調整時に鳴らすSEのクリップを格納する
		/// </summary>
		public AudioClip seSoundSource;

		/// <summary>
		/// ボリューム調整時に鳴らすVOICEのクリップを格納する
		/// </summary>
		public AudioClip voiceSoundSource;

		/// <summary>
		/// 「クレジット」画面のオーバーレイテンプレート
		/// </summary>
		public GameObject creditPrefab;

		/// <summary>
		/// 「ヘルプ」画面のオーバーレイテンプレート
		/// </summary>
		public GameObject helpPrefab;

		#endregion

		#region private fields

		/// <summary>
		/// 変更後のBGMボリューム
		/// </summary>
		private float changedVolumeBGM;
		
		/// <summary>
		/// 変更後のSEボリューム
		/// </summary>
		private float changedVolumeSE;
		
		/// <summary>
		/// 変更後のVOICEボリューム
		/// </summary>
		private float changedVolumeVoice;
		
		/// <summary>
		/// 変更フラグ
		/// </summary>
		private bool isChanged;


		/// <summary>
		/// ConfigurationDao
		/// </summary>
		private ConfigurationDao configurationDao;


		/// <summary>
		/// AccountService
		/// </summary>
		private AccountService accountService;

		/// <summary>
		/// init SE Subscribe
		/// </summary>
		private bool initSESubscribe;

		/// <summary>
		/// init Voice Subscribe
		/// </summary>
		private bool initVoiceSubscribe;


		/// <summary>
		/// Tweenライブラリーのプレイヤー
		/// </summary>
		private BasicTweenPlayer tweenPlayer;

		#endregion

		#region Unity event

		/// <summary>
		/// ボリュームを取得
		/// </summary>
		void Start ()
		{
			// サウンドの初期化
			tweenPlayer = GetComponent<BasicTweenPlayer>();
			// The working copies start from the stored config; the slider handlers overwrite them
			// and Save persists them.
			changedVolumeBGM = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeBGM;
			changedVolumeSE = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeSE;
			changedVolumeVoice = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeVoice;

			//ニックネーム
			nicknameField.text = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.nickname;


			// ConfigurationDao
			configurationDao = new ConfigurationDao ();


			// Kept for OnChangeNickname, which sends the edited name through it.
			accountService = new AccountService (new AccountDao (), new TutorialReportStatusDao ());


			// 初期化
			if (!configurationDao.LoadOrException (null).serialCodeActive) {
				serialCodeButton.SetActive (false);
			}

			// These flags make OnChangeVolumeSE and OnChangeVolumeVoice build their preview-sound
			// subscriptions once per window rather than on every slider move.
			initSESubscribe = false;
			initVoiceSubscribe = false;
			
			InitializeSlider (sliderBGM, changedVolumeBGM);
			InitializeSlider (sliderSE, changedVolumeSE);
			InitializeSlider (sliderVoice, changedVolumeVoice);
		
			// フェードインのアニメーションを開始する
			tweenPlayer.Play("FadeIn", null);

			//アンドロイドバックキー機能
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (() => {
				// Registered for the Android back key; pressing back saves and closes just as the
				// close button does.
				DoCloseProcess ();
			});	

		
		}

		#endregion

		#region interface
		/// <summary>
		/// Close-button handler: removes the back-key entry pushed in Start so it does not remain
		/// after the window closes, then saves and closes.
		/// </summary>
		public void OnClose()
		{
			//戻るアクションを削除
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction ();
			DoCloseProcess ();
		}

		/// <summary>
		/// 実処理
		/// </summary>
		private void DoCloseProcess ()
		{
			// Save runs before Close, so edits are written whether the window is left by the
			// button or by the back key.
			OnSave ();
			Close ();
		}

	
		/// <summary>
		/// 使用許諾画面の処理
		/// ヘルプ窓を開く
		/// </summary>
		public void OpenAgreement ()
		{
			// Opens the same help overlay as OnOpenHelp; the empty listener replaces the window's
			// default close action.
			var helpWindowController = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<HelpWindowController> (helpPrefab);
			helpWindowController.onCloseListener = () => {
				//何もしない
			};
		}
	
		/// <summary>
		/// ヘルプ窓を開く
		/// </summary>
		public void OnOpenHelp ()
		{
			var helpWindowController = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<HelpWindowController> (helpPrefab);
			helpWindowController.onCloseListener = () => {
				//何もしない
			};
		}
		
		/// <summary>
		/// クレジット窓を開く
		/// </summary>
		public void OnOpenCredit ()
		{
			// Opens the credit overlay through GlobalMenuManager from creditPrefab.
			var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<CreditWindowController> (creditPrefab);
		}

		/// <summary>
		/// シリアルコード画面へ遷移する。
		/// </summary>
		public void OnClickSerialCode()
		{
			// シリアルコード画面へ遷移する
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ClosePopupWindows();
			// Popups are closed first, then the serial-code scene is loaded and this window
			// closed; unlike OnClose, this path does not call OnSave.
			ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.SerialCode);
			Close ();
		}


		/// <summary>
		/// BGM のボリュームを変更する
		/// </summary>
		public void OnChangeVolumeBGM()
		{		
			// Only the working value changes here; SetChangedVolume then applies all three working
			// volumes so the BGM change is audible at once.
			changedVolumeBGM = sliderBGM.value;		

			//保存FLG
			isChanged = true;
			
			SetChangedVolume ();
		}
	
		/// <summary>
		/// SE のボリュームを変更する
		/// </summary>
		public void OnChangeVolumeSE() 
		{		
			changedVolumeSE = sliderSE.value;		

			//保存FLG
			isChanged = true;

			//音楽を鳴らす
			if(!this.initSESubscribe)
			{
				this.initSESubscribe=true;
				// The preview stream reads the slider on each change and drops repeated values.
				// After five frames with no new value it plays seSoundSource once at
				// changedVolumeSE, so dragging plays one sound when the slider settles rather than
				// one per step.
				sliderSE.OnValueChangedAsObservable()
					.Select(_ => sliderSE.value)
						.DistinctUntilChanged()
							.ThrottleFrame(5)
								.Subscribe(x => 
					{
						AudioManager.PlayForSE(seSoundSource,changedVolumeSE);
					});
			}
			
			SetChangedVolume ();
		}

		/// <summary>
		/// VOICE のボリュームを変更する
		/// </summary>
		public void OnChangeVolumeVoice()
		{		
			changedVolumeVoice = sliderVoice.value;		

			//保存FLG
			isChanged = true;
			
			//音楽を鳴らす
			if(!this.initVoiceSubscribe)
			{
				this.initVoiceSubscribe=true;
				// Same debounce as the SE stream: a voice sample plays at changedVolumeVoice once
				// the slider has rested for five frames.
				sliderVoice.OnValueChangedAsObservable()
					.Select(_ => sliderVoice.value)
						.DistinctUntilChanged()
							.ThrottleFrame(5)
								.Subscribe(x => 
					{
						AudioManager.PlayForVoice(voiceSoundSource,changedVolumeVoice);
					});
			}
			
			SetChangedVolume ();
		}
	
		
		/// <summary>
		/// ニックネームを変更
		/// </summary>
		public void OnChangeNickname()
		{			
			string nickname = nicknameField.text;

			// Sends the field text as typed. The success callback shows a completion dialog; the
			// failure callback shows the message GetErrorString gives for the error.
			accountService.ChangeNickname(nickname, () => {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認","ニックネームの変更が完了しました。");
			}, (AccountService.AccountError fail) => {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認",accountService.GetErrorString( fail ));
			});
		}
		
		/// <summary>
		/// キャンセル時にボリュームを元に戻す
		/// </summary>
		public void OnCancel()
		{
			// The working values go back to the stored config and isChanged is cleared, so a
			// following OnSave writes nothing; ResetVolume plays the stored volumes.
			changedVolumeBGM = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeBGM;
			changedVolumeSE = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeSE;
			changedVolumeVoice = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeVoice;
			isChanged = false;
			ResetVolume ();
		}

		/// <summary>
		/// ボリュームの設定を保存する
		/// </summary>
		public void OnSave ()
		{
			// Save does nothing unless a slider moved since the last save or cancel;
			// SetChangedVolume then reapplies the working volumes either way.
			Save ();
			SetChangedVolume ();
		}
	
		#endregion
	
	
		#region private methods
	
		/// <summary>
		/// スライダーの初期化を行う
		/// </summary>
		private void InitializeSlider (Slider slider, float volume)
		{
			// The range is set before the value because a Unity Slider clamps value into
			// minValue..maxValue. With the default 0..1 range, a stored volume of 7 under a
			// VolumeMax of 10 would otherwise be cut to 1.
			slider.maxValue = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeMax;
			slider.minValue = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeMin;
			slider.value = volume;
		}

	
		/// <summary>
		/// BGMとSEのボリュームを初期状態（DBから読み込んだ状態）に戻す
		/// </summary>
		private void ResetVolume()
		{
			// Applies the stored volumes without touching the working fields.
			SetVolume (ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeBGM, ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeSE, ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig.VolumeVoice);
		}

		/// <summary>
		/// BGMとSEのボリュームを設定変更中に設定した状態に戻す
		/// </summary>
		private void SetChangedVolume()
		{
			// Applies the working volumes, whether or not they have been saved.
			SetVolume (changedVolumeBGM, changedVolumeSE, changedVolumeVoice);
		}
	
		/// <summary>
		/// BGMとSEのボリュームを設定する
		/// </summary>
		private void SetVolume (float volumeBGM, float volumeSE, float volumeVoice)
		{
			AudioManager.SetVolumeBGM (volumeBGM);
			AudioManager.SetVolumeSE (volumeSE);
			AudioManager.SetVolumeVoice (volumeVoice);
		}

		/// <summary>
		/// GameConfigのbgmVolumeとseVolumeへデータベースへの保存 
		/// </summary>
		private void Save()
		{
			// BGM/SEのボリュームに変更があれば保存する
			if (isChanged) {
				// All three volumes are written together even if only one slider moved; clearing
				// the flag keeps a second close or save from writing again.
				ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.SaveVolume (changedVolumeBGM, changedVolumeSE, changedVolumeVoice);
				isChanged = false;
			}
		}

		#endregion
	}
}
