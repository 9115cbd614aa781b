/*
 * Picks the first scene to load from the current user's tutorial status, so starting the game
 * resumes the tutorial at its saved step. Some steps first move the stored status forward or back,
 * then load the scene for the new step. The two tutorial battle steps enter battle only when a
 * QuestTransaction is held in memory storage. Otherwise they roll the status back to the preceding
 * quest step.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.GameStart {
	public class GameStartController : SelririxMonoBehaviour
	{
		void Awake()
		{
			// Routing happens once, when this object wakes; nothing else in this controller runs
			// afterwards.
			TutorialTransition();
		}

		#region チュートリアル

		// チュートリアルによってシーンの遷移先を変化させる
		void TutorialTransition()
		{
			// Each status maps to one scene, and only the Battle scene is loaded through
			// LoadWithProgress; Load is used for every other scene.
			switch (UserDataManager.Instance.CurrentUser.tutorialStatus) {
			case User.TutorialStatus.Story1:
				SceneManager.Instance.Load(SceneNames.TutorialStory1);
				break;

			case User.TutorialStatus.Battle1:
				SceneManager.Instance.LoadWithProgress(SceneNames.Battle);
				break;

			case User.TutorialStatus.Date1:
				SceneManager.Instance.Load(SceneNames.TutorialDate1);
				break;

			case User.TutorialStatus.Home1:
				SceneManager.Instance.Load(SceneNames.Home);
				break;

			case User.TutorialStatus.Quest1:
				SceneManager.Instance.Load(SceneNames.QuestTop);
				break;

			case User.TutorialStatus.Battle2:
				// Battle2 needs a QuestTransaction in memory storage under the QuestTransaction
				// key; when present it is saved back under that same key before the battle loads.
				Option<QuestTransaction> questTransaction = MemoryStorageManager.Instance.Load<QuestTransaction>( MemoryStorageManager.StorageKey.QuestTransaction);
				if (questTransaction.IsDefined())
				{
					MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestTransaction, questTransaction.Get());
					SceneManager.Instance.LoadWithProgress(SceneNames.Battle);
				}
				else
				{
					// 開始時にエラーが起った
					UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Quest1);
					// Reached only after the status has been reset to Quest1, so the quest screen
					// opens on the earlier step.
					SceneManager.Instance.Load(SceneNames.QuestTop);
				}
				break;

			case User.TutorialStatus.BattleResult1:
				// BattleResult1 has no scene of its own here: the status moves on to Quest2 and
				// the quest top opens, the same as the Quest2 case.
				UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Quest2);
				SceneManager.Instance.Load(SceneNames.QuestTop);
				break;

			case User.TutorialStatus.Quest2:
				SceneManager.Instance.Load(SceneNames.QuestTop);
				break;
			
			case User.TutorialStatus.TeamOrganization1:
				SceneManager.Instance.Load(SceneNames.QuestPreparation);
				break;
				
			case User.TutorialStatus.Battle3:
				// Same flow as Battle2, but a missing transaction rolls the status back to Quest2
				// instead of Quest1.
				Option<QuestTransaction> questTransaction2 = MemoryStorageManager.Instance.Load<QuestTransaction>( MemoryStorageManager.StorageKey.QuestTransaction);
				if (questTransaction2.IsDefined())
				{
					MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestTransaction, questTransaction2.Get());
					SceneManager.Instance.LoadWithProgress(SceneNames.Battle);
				}
				else
				{
					// 開始時にエラーが起った
					UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Quest2);
					SceneManager.Instance.Load(SceneNames.QuestTop);
				}
				break;

			case User.TutorialStatus.Home2:
				SceneManager.Instance.Load(SceneNames.Home);
				break;
				
			case User.TutorialStatus.Gacha1:
				SceneManager.Instance.Load(SceneNames.Gacha);
				break;

			case User.TutorialStatus.Gacha1Result:
				// Gacha1Result advances the status to MonsterList1 before opening the monster
				// list, so the next start takes the MonsterList1 branch.
				UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.MonsterList1);
				SceneManager.Instance.Load(SceneNames.MonsterList);
				break;

			case User.TutorialStatus.MonsterList1:
				SceneManager.Instance.Load(SceneNames.MonsterList);
				break;

			case User.TutorialStatus.MonsterList2:
				SceneManager.Instance.Load(SceneNames.MonsterList);
				break;
				
			case User.TutorialStatus.Clear:
				SceneManager.Instance.Load(SceneNames.Home);
				break;

			// Any status not listed above goes to Home, the same as Clear.
			default:
				SceneManager.Instance.Load(SceneNames.Home);
				break;
			}
		}

		#endregion チュートリアル
	}
}
