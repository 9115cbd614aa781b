/*
 * Chooses an enemy slot prefab from the aspect of a monster's battle sprite, creates it under this
 * object, records the chosen size and shifts the slot's parent sideways by a size-dependent offset
 * according to which side of the layout it sits on. GetEnemySize returns None until Initalize has
 * run.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
    public class EnemyLayoutSetting : SelririxMonoBehaviour
    {
        private EnemySize enemySize = EnemySize.None;

        public void Initalize(Monster monster)
        {
            long imageId = monster.GetBattleImageId();
            Sprite monsterSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(imageId);

            float width = monsterSprite.rect.width;
            float height = monsterSprite.rect.height;
            int positionOffset = 0;
            int criteriaX = 50;
            GameObject monsterSlot = null;

            // Wider than tall gives XLarge, equal sides give Large, and taller sprites split on
            // height/width: 100x160 gives 1.6, at least 1.40, so Middle, while 100x120 gives 1.2,
            // so Small.
            if (width > height)
            {
                enemySize = EnemySize.XLarge;
                monsterSlot = base.InstantiateAsChild(SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadEnemyObject(EnemySize.XLarge));
                positionOffset = 0;
            }
            else if (width == height)
            {
                enemySize = EnemySize.Large;
                monsterSlot = base.InstantiateAsChild(SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadEnemyObject(EnemySize.Large));
                positionOffset = 80;
            }
            else
            {
                float restionRatio = height / width;
                if (restionRatio >= 1.40f)
                {
                    enemySize = EnemySize.Middle;
                    monsterSlot = base.InstantiateAsChild(SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadEnemyObject(EnemySize.Middle));
                    positionOffset = 0;
                }
                else
                {
                    enemySize = EnemySize.Small;
                    monsterSlot = base.InstantiateAsChild(SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadEnemyObject(EnemySize.Small));
                    positionOffset = 180;
                }
            }

            // レイアウトに合わせて調整
            Vector3 currentPosition = monsterSlot.transform.parent.transform.localPosition;

            // Parents strictly within 50 units of x = 0 are not moved, parents left of -50 get the
            // offset negated and all others keep it, so a Small slot's parent at x = 200 moves to
            // 380 and one at x = -200 moves to -380.
            if (currentPosition.x < criteriaX && currentPosition.x > (-criteriaX))
            {
                // 調整しない
                positionOffset = 0;
            }
            else if (currentPosition.x < (-criteriaX))
            {
                // 左は逆方向に調整
                positionOffset *= -1;
            }

            // Only x changes; y and z are written back unchanged.
            monsterSlot.transform.parent.transform.localPosition = new Vector3(currentPosition.x + positionOffset, currentPosition.y, currentPosition.z);
        }

        public EnemySize GetEnemySize()
        {
            return this.enemySize;
        }

        public enum EnemySize
        {
            XLarge = 0,
            Large = 1,
            Middle = 2,
            Small = 3,
            None = 4,
        }
    }
}
