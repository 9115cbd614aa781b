/*
 * Fills the change-leader popup with a cell for the given monster. The cell is created from a
 * prefab, parented under the grid object, set to load its image automatically and then given the
 * monster.
 */
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Models.Entities;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class ChangeLeaderMonsterPopupWindowController : Framework.SelririxMonoBehaviour
	{
		public GameObject userMonsterCellPrefab; // Instantiate元

		public GameObject userMonsterCellGridObject; // セルを敷き詰める対象のGridLayoutGroupがアタッチされたゲームオブジェクト

		public void SetMonster(WrappedUserMonster monster)
		{
			GameObject userMonsterCell = Instantiate(userMonsterCellPrefab); // Instantiate元から子要素を生成
			// Passing false keeps the cell's local layout values, so the grid layout positions it
			// instead of the prefab's world placement.
			userMonsterCell.transform.SetParent(userMonsterCellGridObject.transform, false); // Viewの表示対象に
			UserMonsterCellController userMonsterCellController = userMonsterCell.GetComponent<UserMonsterCellController>(); // 子要素のセルスクリプトを取得
			userMonsterCellController.AutoImageLoad = true; // 画像ロードを自動的に行うように設定（ローディング処理内で対応中の為）
			userMonsterCellController.SetMonster(monster); // 子要素にモンスター情報を注入
		}
	}
}
