/*
 * Plays a story scenario as a chain of commands, turning each command into a small player object
 * that drives the character, talk panel, screen and background controllers. Initialize or
 * ResetStory builds a container holding the story and a command index. Play stores the completion
 * callback, starts the first command and, if a BGM key was set, starts that BGM. Each command
 * player signals when it is done; that signal reports the command, advances the index and starts
 * the next one, until the index passes the last command and PlayEnd clears the state and runs the
 * completion callback. PressedNext forwards taps to the current player, and Skip ends playback at
 * once.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System;
using Selririx.Moefan.Utils;
using Command = Selririx.Moefan.Models.Entities.Story.Command;
using Character = Selririx.Moefan.Models.Entities.Story.Character;
using System.Collections;
using Selririx.Moefan.Controllers.Quest;

namespace Selririx.Moefan.Controllers.Common.Story
{
	public class StoryPlayerController : SelririxMonoBehaviour
	{
		#region inspector

		public StoryCharactersController characterController;

		public StoryBackgroundController backgroundController;

		public StoryTalkPanelController talkController;

		public StoryScreeenController screenController;

		public Camera storyCamera;

		public GameObject storyUICanvas;

		public UnityEngine.UI.Button skipButton;

		public UnityEngine.UI.Button nextButton;

		#endregion inspector

		/// <summary>
		/// Guards container, callback, nextCommandCallback and commandPlayer. C# lock is re-entrant
		/// on the same thread, so Play can call PlayNextCommand and PlayEnd while holding it
		/// without deadlocking.
		/// </summary>
		private object lockObj = new object();

		/// <summary>
		/// Used by the one-argument Initialize.
		/// </summary>
		private Vector3 defaultPosition = new Vector3(0, 0, -28.0f);

		/// <summary>
		/// Non-null while a story is loaded. Initialize and ResetStory do nothing while it is set,
		/// and PlayEnd clears it.
		/// </summary>
		private CommandPlayerContainer container = null;

		/// <summary>
		/// The player for the command now running. Completion closures compare against it, so a
		/// completion from a dropped player is ignored.
		/// </summary>
		private CommandPlayer commandPlayer = null;

		/// <summary>
		/// Non-null while a story is playing. Play refuses to start again until PlayEnd clears it.
		/// </summary>
		private Action callback = null;

		private Action<Command> nextCommandCallback = null;

		/// <summary>
		/// Stays null until SetBGMKey is called. PlayEnd does not clear it, so a key that was set
		/// is played again by every later Play.
		/// </summary>
		private Selririx.Moefan.Utils.Option<Selririx.Moefan.Managers.BGMKey> storyBGMKey = null;

		private float defaultCameraDepth = 0f;

		public void Initialize(Selririx.Moefan.Models.Entities.Story story)
		{
			Initialize(story, defaultPosition, defaultCameraDepth);
		}

		/// <summary>
		/// Returns at once if a story is already loaded. Otherwise it shows background and
		/// characters, builds the container, clears the background colour to fully transparent,
		/// then enables the camera at the given depth and moves this object to the given position.
		/// </summary>
		public void Initialize(Selririx.Moefan.Models.Entities.Story story, Vector3 position, float cameraDepth)
		{
			if (container != null)
			{
				return;
			}
			SetDisplay(true, true);
			container = new CommandPlayerContainer(this, characterController, talkController, screenController, backgroundController, story);
			this.SetBackgroundColorTransparent(0.0f);

			Character[] actors = container.story.setting.characters;
			// Characters are rebuilt only when the story's cast differs from the one already set
			// up, so a repeated cast keeps its existing character objects.
			if (!characterController.ActorEquals(actors))
			{
				characterController.Initialize(actors);
			}

			this.storyCamera.enabled = true;
			this.storyCamera.depth = cameraDepth;
			this.transform.position = position;
		}

		/// <summary>
		/// Loads a story like Initialize, but leaves the background colour, characters, camera and
		/// position as they are.
		/// </summary>
		public void ResetStory(Selririx.Moefan.Models.Entities.Story story)
		{
			if (container != null)
			{
				return;
			}
			SetDisplay(true, true);
			container = new CommandPlayerContainer(this, characterController, talkController, screenController, backgroundController, story);
		}

		/// 背景画像の設定 
		/// 背景画像は、フル解像度であっても画面サイズに合わせて縮小される
		public void SetBackgroundImage(string path)
		{
			backgroundController.SetImage(path);
		}

		public void SetBackgroundColor(Color color)
		{
			backgroundController.SetBackgroundColor(color);
		}

		/// <summary>
		/// Only stores the key; the BGM starts at the next Play.
		/// </summary>
		public void SetBGMKey(Selririx.Moefan.Managers.BGMKey bgmKey)
		{
			storyBGMKey = new Selririx.Moefan.Utils.Some<Selririx.Moefan.Managers.BGMKey>(bgmKey);
		}

		public void StopBGM()
		{
			// Passes true here, while the StopBGM story command passes false.
			Selririx.Moefan.Managers.AudioManager.Stop(true);
		}

		public void SetBackgroundArea(long backgroundImageId, string type = "normal")
		{
			backgroundController.SetBackgroundArea(backgroundImageId, type);
		}

		public void RemoveBackgroundArea()
		{
			backgroundController.RemoveBackgroundArea();
		}

		/// 黒の背景色画像を設定する 
		public void SetBackgroundColorBlack()
		{
			this.SetBackgroundColor(Color.black);
		}

		/// 透明の背景色画像を設定する 
		public void SetBackgroundColorTransparent(float alpha = 0.0f)
		{
			this.SetBackgroundColor(new Color(0.0f, 0.0f, 0.0f, alpha));
		}

		/// 半透明の背景色画像を設定する 
		public void SetBackgroundColorHalfTransparent()
		{
			this.SetBackgroundColorTransparent(0.5f);
		}

		/// 背景、キャラクタの表示・非表示
		public void SetDisplay(bool bg, bool chara)
		{
			backgroundController.gameObject.SetActive(bg);
			characterController.SetDisplay(chara);
		}

		public void CharactersFadeIn(Action callback = null)
		{
			this.characterController.FadeIn(callback);
		}

		public void TurnSkipButton(bool on)
		{
			this.skipButton.gameObject.SetActive(on);
		}

		/// UI フェードイン
		public void FadeInUI(Action callback)
		{
			this.talkController.FadeIn(callback);
		}

		/// UI フェードアウト
		public void FadeOutUI(Action callback)
		{
			this.talkController.FadeOut(callback);
		}

		/// UI アクティブ化
		public void SetUIActive(bool active)
		{
			this.talkController.gameObject.SetActive(active);
			this.nextButton.gameObject.SetActive(active);
		}

		/// <summary>
		/// Requires Initialize or ResetStory first, because PlayNextCommand reads the container. A
		/// second call while a story is playing is ignored. The BGM starts after the first command
		/// has been started.
		/// </summary>
		public void Play(Action callback, Action<Command> nextCommandCallback = null)
		{
			lock (lockObj)
			{
				if (this.callback != null)
				{
					return;
				}
				this.callback = callback;
				if (nextCommandCallback == null)
				{
					// A no-op replaces a missing callback, so PlayNextCommand can always invoke
					// it.
					this.nextCommandCallback = (Command e) => { };
				}
				else
				{
					this.nextCommandCallback = nextCommandCallback;
				}
				this.PlayNextCommand();

				if (this.storyBGMKey != null && this.storyBGMKey.IsDefined())
				{
					AudioManager.PlayForBGMByBGMKey(this.storyBGMKey.Get());
				}
			}
		}

		/// ストーリー読み込み終了時の処理
		public void Skip()
		{
			lock (lockObj)
			{
				if (container != null && callback != null)
				{
					this.PlayEnd();
				}
			}
		}

		/// 次のテキストへ進む
		public void PressedNext()
		{
            lock (lockObj)
            {
                if (commandPlayer != null)
                {
                    commandPlayer.OnPressNext();
                }
            }
		}

		/// <summary>
		/// When the index has passed the last command, playback ends here.
		/// </summary>
		private void PlayNextCommand()
		{
			if (!container.HasNextCommand())
			{
				this.PlayEnd();
				return;
			}

			lock (lockObj)
			{
				commandPlayer = CommandPlayerFactory.GetInstance(container);
				// Captures this command's player so the closure can tell whether Skip, PlayEnd or
				// a newer command has since replaced commandPlayer.
				CommandPlayer player = commandPlayer;
				if (commandPlayer != null)
				{
					commandPlayer.Play(() =>
					{
						if (commandPlayer != player)
						{
							return;
						}
						// The callback sees the finished command before Increment moves on.
						// Commands that complete synchronously recurse straight into the next one,
						// so a run of instant commands plays in one call stack until a command
						// that waits.
						this.nextCommandCallback(container.CurrentCommand());
						container.Increment();
						this.PlayNextCommand();
					});
				}
			}
		}

		/// <summary>
		/// Copies the callback, then resets all playback state before invoking it. The callback
		/// therefore finds the player idle and can initialize and play another story.
		/// </summary>
		private void PlayEnd()
		{
			lock (lockObj)
			{
				var tmpCallback = callback;

				container = null;
				callback = null;
				nextCommandCallback = null;
				commandPlayer = null;

				if (tmpCallback != null)
				{
					tmpCallback();
				}
			}
		}
			
		public GameObject GetStoryCharacterObject(Character.Position position)
		{
			return this.characterController.FindCharacterController(position).gameObject;
		}

		#region CommandPlayer

		/// コマンドプレイヤーの取得をクラスから隠蔽するファクトリ
		private class CommandPlayerFactory
		{
			/// <summary>
			/// Builds a new player for the current command's type, or returns null for a type not
			/// listed.
			/// </summary>
			public static CommandPlayer GetInstance(CommandPlayerContainer container)
			{
				Command command = container.CurrentCommand();
				switch (command.TYPE)
				{
					case Command.Type.Talk:
						return new TalkCommandPlayer(container);
					case Command.Type.Emote:
						return new EmoteCommandPlayer(container);
					case Command.Type.ChangePosition:
						return new ChangePositionCommandPlayer(container);
					case Command.Type.ChangePositionWithoutFocus:
						return new ChangePositionWithoutFocusCommandPlayer(container);
					case Command.Type.Voice:
						return new VoiceCommandPlayer(container);
					case Command.Type.SE:
						return new SECommandPlayer(container);
					case Command.Type.SetBGM:
						return new SetBGMCommandPlayer(container);
					case Command.Type.StopBGM:
						return new StopBGMCommandPlayer(container);
					case Command.Type.Animation:
						return new AnimationCommandPlayer(container);
					case Command.Type.MoveTalkWindow:
						return new MoveTalkWindowCommandPlayer(container);
					case Command.Type.SetBackgroundColor:
						return new SetBackgroundColorCommandPlayer(container);
					case Command.Type.TurnTalkWindow:
						return new TurnTalkWindowCommandPlayer(container);
					case Command.Type.TurnSkipButton:
						return new TurnSkipButtonCommandPlayer(container);
					case Command.Type.Wait:
						return new WaitCommandPlayer(container);
					case Command.Type.SetScreenColor:
						return new SetScreenColorCommandPlayer(container);
					case Command.Type.FadeInScreen:
						return new FadeInScreenCommandPlayer(container);
					case Command.Type.FadeOutScreen:
						return new FadeOutScreenCommandPlayer(container);
					case Command.Type.SetBackground:
						return new SetBackgroundCommandPlayer(container);
					case Command.Type.ImpactShake:
						return new ImpactShakeCommandPlayer(container);
					case Command.Type.BeginShake:
						return new BeginShakeCommandPlayer(container);
					case Command.Type.EndShake:
						return new EndShakeCommandPlayer(container);
						
				}
				return null;
			}
		}

		/// ストーリー再生に必要なデータを保持するコンテナ
		private class CommandPlayerContainer
		{
			public StoryPlayerController playerController;
			public StoryCharactersController characterController;
			public StoryTalkPanelController talkController;
			public StoryScreeenController screenController;
			public StoryBackgroundController backgroundController;
			public Selririx.Moefan.Models.Entities.Story story;
			/// <summary>
			/// Starts at 0. HasNextCommand is true while the index is below commands.Length. For
			/// example, with 3 commands, indices 0, 1 and 2 play, and after the third Increment the
			/// index is 3 and playback ends. CurrentCommand indexes the array directly, so it must
			/// only be called while HasNextCommand is true.
			/// </summary>
			private int commandIndex = 0;

			public CommandPlayerContainer(
				StoryPlayerController playerController,
				StoryCharactersController characterController,
				StoryTalkPanelController talkController,
				StoryScreeenController screenController,
				StoryBackgroundController backgroundController,
				Selririx.Moefan.Models.Entities.Story story
			)
			{
				this.playerController = playerController;
				this.characterController = characterController;
				this.talkController = talkController;
				this.screenController = screenController;
				this.backgroundController = backgroundController;
				this.story = story;
			}

			public bool HasNextCommand()
			{
				return commandIndex < story.scenario.commands.Length;
			}

			public void Increment()
			{
				commandIndex++;
			}

			public Command CurrentCommand()
			{
				return story.scenario.commands[commandIndex];
			}
		}

		/// ストーリーの各コマンド再生処理クラス
		private abstract class CommandPlayer
		{
			protected CommandPlayerContainer container;

			/// <summary>
			/// Implementations must eventually invoke callback; the chain only advances to the next
			/// command when they do.
			/// </summary>
			public abstract void Play(Action callback);

			public CommandPlayer(CommandPlayerContainer container)
			{
				this.container = container;
			}

			/// <summary>
			/// By default a tap on the next button is ignored.
			/// </summary>
			public virtual void OnPressNext()
			{
				
			}
		}

		/// Talkコマンドの再生処理クラス
		private class TalkCommandPlayer : CommandPlayer
		{
			private Action callback;

			public TalkCommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			/// <summary>
			/// command.no is a 1-based index into the story's characters, so no = 1 reads
			/// characters[0]. The callback is only stored here, so the command finishes when
			/// OnPressNext runs rather than when the text is shown.
			/// </summary>
			public override void Play(Action callback)
			{
				this.callback = callback;
				Command command = container.CurrentCommand();
				Character character = container.story.setting.characters[command.no - 1];
				container.characterController.Focus(command.no);
				container.talkController.DisplayOn(character.name, command.value);
			}

			public override void OnPressNext()
			{
				// Stops any voice still playing and plays the tap sound before moving on.
				AudioManager.StopVoice();
				AudioManager.PlayForSE(SEKey.CommonMessageWindowTap);
				if (callback != null)
				{
					callback();
				}
			}
		}
		/// Emoteコマンドの再生処理クラス
		private class EmoteCommandPlayer : CommandPlayer
		{
			public EmoteCommandPlayer(CommandPlayerContainer container) : base(container)
			{

			}

			/// <summary>
			/// Completes immediately after starting the emotion.
			/// </summary>
			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();

				container.characterController.PlayEmotion(command.no, command.value);
				callback();
			}
		}

		private class ChangePositionCommandPlayer : CommandPlayer
		{
			public ChangePositionCommandPlayer(CommandPlayerContainer container) : base(container)
			{

			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				Character.Position position = Character.GetPosition(command.value);
				// The completion callback is handed to the character controller, so the next
				// command waits for the move. The final true is what separates this from the
				// WithoutFocus variant, which passes false.
				container.characterController.ChangePosition(command.no, position, callback, true);
			}

		}

		private class ChangePositionWithoutFocusCommandPlayer : CommandPlayer
		{
			public ChangePositionWithoutFocusCommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				Character.Position position = Character.GetPosition(command.value);
				container.characterController.ChangePosition(command.no, position, callback, false);
			}
		}

		private class VoiceCommandPlayer : CommandPlayer
		{
			public VoiceCommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			/// <summary>
			/// Like Talk, command.no is 1-based. The clip is read by character id and
			/// command.value, and the next command starts without waiting for the voice to finish.
			/// </summary>
			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				Character character = container.story.setting.characters[command.no - 1];
				AudioClip clip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(character.id, command.value, character.IsNPC());
				AudioManager.PlayForVoice(clip);
				callback();
			}
		}

		private class SECommandPlayer : CommandPlayer
		{
			public SECommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				// The clip is looked up by the name in command.value, and the command completes at
				// once.
				AudioClip clip = SceneSelririxMonoBehaviour<StoryResourceManager>.Instance.ReadSE(command.value);
				AudioManager.PlayForSE(clip);
				callback();
			}
		}

		/// SetBGMコマンドの再生処理クラス
		private class SetBGMCommandPlayer : CommandPlayer
		{
			public SetBGMCommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();

				// command.value must be an integer string; int.Parse throws FormatException
				// otherwise.
				AudioManager.PlayForBGMByBGMId(int.Parse(command.value));
				callback();
			}
		}

		/// StopBGM コマンドの再生処理クラス
		private class StopBGMCommandPlayer : CommandPlayer
		{
			public StopBGMCommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();

				AudioManager.Stop(false);
				callback();
			}
		}

		/// Animationコマンドの再生処理クラス
		private class AnimationCommandPlayer : CommandPlayer
		{
			public AnimationCommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			/// <summary>
			/// FadeOut and FadeIn last 1 second and complete when the global fade finishes, while
			/// the talk panel fades alongside with an empty callback. Flash fades out for 0.1
			/// seconds, then back in for 0.1 seconds, and completes after the fade in, about 0.2
			/// seconds in all. Any other value throws NotSupportedException.
			/// </summary>
			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				AnimationType animationType = Enum<AnimationType>.Parse(command.value, true);
				switch (animationType)
				{
					case AnimationType.FadeOut:
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(1.0f, Color.black, callback);
						container.talkController.FadeOut(() => { });
						break;
					case AnimationType.Flash:
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.1f, () =>
						{
							ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.1f, callback);
						});
						break;
					case AnimationType.FadeIn:
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(1.0f, callback);
						container.talkController.FadeIn(() => { });
						break;
					default:
						throw new NotSupportedException("animationType: " + animationType);
				}
			}

			public enum AnimationType
			{
				FadeOut,
				Flash,
				FadeIn,
			}
		}

		/// MoveTalkWindowコマンドの再生処理クラス
		private class MoveTalkWindowCommandPlayer : CommandPlayer
		{
			public MoveTalkWindowCommandPlayer(CommandPlayerContainer container) : base(container)
			{

			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				// command.value is parsed into a PanelPosition; the window jumps there and the
				// command completes at once.
				container.talkController.Move(
					Enum<StoryTalkPanelController.PanelPosition>.Parse(command.value, true)
				);
				callback.Invoke();
			}
		}

		/// TurnTalkWindow コマンドの再生処理クラス
		private class TurnTalkWindowCommandPlayer : CommandPlayer
		{
			public TurnTalkWindowCommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				// Only the exact string "on" shows the window; any other value hides it.
				container.talkController.TurnDisplay(command.value == "on" ? true : false);
				callback();
			}
		}

		/// TurnSkipButton コマンドの再生処理クラス
		private class TurnSkipButtonCommandPlayer : CommandPlayer
		{
			public TurnSkipButtonCommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				// As with TurnTalkWindow, only the exact string "on" shows the button.
				container.playerController.TurnSkipButton(command.value == "on" ? true : false);
				callback();
			}
		}

		/// Wait コマンドの再生処理クラス
		private class WaitCommandPlayer : CommandPlayer
		{
			public WaitCommandPlayer(CommandPlayerContainer container) : base(container)
			{
				
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				// command.value is a number of seconds.
				float waitSecond = float.Parse(command.value);

				// Command players are not MonoBehaviours, so the coroutine runs on the story
				// player controller.
				container.playerController.StartCoroutine(this.Wait(callback, waitSecond));
			}

			private IEnumerator Wait(Action callback, float waitSecond)
			{
				yield return new WaitForSeconds(waitSecond);
				callback();
			}

			// 次のテキストへ進んでもスキップされないようにNextボタンをブロックする
			public override void OnPressNext()
			{

			}
		}

		/// SetScreenColor コマンドの再生処理クラス
		/// r, g, b 要素指定 0~255の整数で 半透明黒演出画像の色指定 
		private class SetScreenColorCommandPlayer : CommandPlayer
		{
			public SetScreenColorCommandPlayer(CommandPlayerContainer container) : base(container)
			{
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				// Each channel from 0 to 255 is scaled to 0–1. For example, 255, 128, 0 gives (1,
				// about 0.502, 0). The three-argument Color constructor sets alpha to 1.
				Color color = new Color(command.r / 255.0f, command.g / 255.0f, command.b / 255.0f);
				container.screenController.SetColor(color);
				callback();
			}
		}
			
		/// FadeInScreen コマンドの再生処理クラス
		private class FadeInScreenCommandPlayer : CommandPlayer
		{
			public FadeInScreenCommandPlayer(CommandPlayerContainer container) : base(container)
			{
			}

			/// <summary>
			/// command.value is the fade time in seconds, and the next command waits for the fade
			/// to finish.
			/// </summary>
			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				float time = float.Parse(command.value);
				container.screenController.FadeIn(time, callback);
			}
		}

		/// FadeOutScreen コマンドの再生処理クラス
		private class FadeOutScreenCommandPlayer : CommandPlayer
		{
			public FadeOutScreenCommandPlayer(CommandPlayerContainer container) : base(container)
			{
			}

			/// <summary>
			/// Fades to the colour last given by SetScreenColor, waiting for the fade like
			/// FadeInScreen.
			/// </summary>
			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				float time = float.Parse(command.value);
				container.screenController.FadeOut(time, callback);
			}
		}

		/// SetBackground コマンドの再生処理クラス
		private class SetBackgroundCommandPlayer : CommandPlayer
		{
			public SetBackgroundCommandPlayer(CommandPlayerContainer container) : base(container)
			{
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();

				// command.value must be an integer id; long.Parse throws otherwise. The area type
				// is always "normal".
				long backgroundId = long.Parse(command.value);
				container.playerController.SetBackgroundArea(backgroundId, "normal");
				callback();
			}
		}

		/// ImpactSheke コマンドの再生処理クラス
		private class ImpactShakeCommandPlayer : CommandPlayer
		{
			public ImpactShakeCommandPlayer(CommandPlayerContainer container) : base(container)
			{
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				// The next command starts only once the impact completes.
				container.backgroundController.Impact(callback);
			}
		}

		/// BeginShake コマンドの再生処理クラス
		private class BeginShakeCommandPlayer : CommandPlayer
		{
			public BeginShakeCommandPlayer(CommandPlayerContainer container) : base(container)
			{
			}

			/// <summary>
			/// Starts a continuing shake and completes at once; the shake lasts until an EndShake
			/// command.
			/// </summary>
			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();

				StoryBackgroundController.ShakePower power = Enum<StoryBackgroundController.ShakePower>.Parse(command.value, true);
				container.backgroundController.StartShake(power);
				callback();
			}
		}

		/// EndShake コマンドの再生処理クラス
		private class EndShakeCommandPlayer : CommandPlayer
		{
			public EndShakeCommandPlayer(CommandPlayerContainer container) : base(container)
			{
			}

			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				container.backgroundController.StopShake();
				callback();
			}
		}

		/// SetBackgroundColor コマンドの再生処理クラス
		private class SetBackgroundColorCommandPlayer : CommandPlayer
		{
			public enum BackgroundColorType
			{
				Black,
				Transparent,
				HalfTransparent,
			}

			public SetBackgroundColorCommandPlayer(CommandPlayerContainer container) : base(container)
			{
			}

			/// <summary>
			/// Maps the value to one of three presets, and any other value throws
			/// NotSupportedException.
			/// </summary>
			public override void Play(Action callback)
			{
				Command command = container.CurrentCommand();
				BackgroundColorType type = Enum<BackgroundColorType>.Parse(command.value, true);
				switch (type)
				{
					case BackgroundColorType.Black:
						container.playerController.SetBackgroundColorBlack();
						break;
					case BackgroundColorType.Transparent:
						container.playerController.SetBackgroundColorTransparent();
						break;
					case BackgroundColorType.HalfTransparent:
						container.playerController.SetBackgroundColorHalfTransparent();
						break;
					default:
						throw new NotSupportedException("backgroundColorType: " + type);
				}
				callback();
			}
		}
		#endregion CommandPlayer
	}
}
