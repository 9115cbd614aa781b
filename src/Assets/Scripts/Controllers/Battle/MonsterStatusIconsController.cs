/*
 * Keeps a row of icons in step with a battling monster's statuses. Initialize stores a getter for
 * the current statuses and builds the first row. RefreshIcons destroys every icon it made, reads
 * the statuses afresh and makes one icon for each status whose setting is shown, then sizes and
 * parents them. Each icon is hooked to its status's count and disable events, and a disable also
 * calls RefreshIcons, so the whole row is rebuilt. The icon's onDie removes these hooks again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Utils.Repositories;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using JsonFx.Json;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Battle.Status;
using UniLinq;

namespace Selririx.Moefan.Controllers.Battle
{
    [RequireComponent(typeof(RectTransform))]
    public class MonsterStatusIconsController : SelririxMonoBehaviour
    {
        /// <summary>
        /// ステータスアイコンのプレハブ
        /// </summary>
        public GameObject monsterStatusIconPrefab;

        /// <summary>
        /// ステータスアイコンのホルダ
        /// </summary>
        public GameObject iconHolder;

        /// <summary>
        /// ステータスアイコン描画時の水平方向の間隔（スペースを考慮したアイコンの水平方向のローカル座標上の幅）
        /// </summary>
        public int monsterStatusIconSpaceLocalWidth = 6;

        public bool placeInCenter = true;

        public Vector2 iconSize = new Vector2(55, 55);

        Vector2 monsterStatusIconLocalSize;

        /// <summary>
        /// 戦闘しているモンスターの付与されている状態異常
        /// </summary>
        Func<List<ExistentExtraStatus>> existentExtraStatusesGetter;

        /// <summary>
        /// 作成したモンスターステータスアイコンのコントローラのリスト
        /// </summary>
        List<MonsterStatusIconController> monsterStatusIconControllers;

        /// <summary>
        /// Example: a prefab with sizeDelta (50, 50) and scale (0.5, 0.5) gives a cached local size
        /// of (25, 25).
        /// </summary>
        void Awake()
        {
            /*
             * プレハブサイズをキャッシュしておく
             * エディタからはプレハブサイズの計算ができないので
             */

            // RectTransformを取得
            RectTransform iconPrefabRect = monsterStatusIconPrefab.GetComponent<RectTransform>();

            // スケール値を取得
            Vector3 statusIconScale = iconPrefabRect.localScale;

            // 矩形サイズを取得
            Vector2 statusIconSize = iconPrefabRect.sizeDelta;

            // スケールを考慮したローカル座標上のサイズ
            monsterStatusIconLocalSize = new Vector2(statusIconSize.x * statusIconScale.x, statusIconSize.y * statusIconScale.y);
        }

        /// <summary>
        /// The list must exist before RefreshIcons, which destroys the icons in it; calling
        /// RefreshIcons before Initialize finds a null list and a null getter.
        /// </summary>
        public void Initialize(Func<List<ExistentExtraStatus>> existentExtraStatusesGetter)
        {
            this.existentExtraStatusesGetter = existentExtraStatusesGetter;
            monsterStatusIconControllers = new List<MonsterStatusIconController>();
            RefreshIcons();
        }

        void RemoveIcons(List<MonsterStatusIconController> monsterStatusIconControllers)
        {
            // アイコンをすべて消す
            monsterStatusIconControllers.ForEach(c => {
                // Unity destroys the objects at the end of the frame, so each icon's onDie
                // unhooking runs then, not during this call.
                Destroy(c.gameObject);
            });
        }

        // 状態異常が付与されている状態をアイコンで描画する
        public void RefreshIcons()
        {
            // アイコンをすべて消す
            RemoveIcons(monsterStatusIconControllers);

            // アイコンを作る
            var statuses = existentExtraStatusesGetter();
            // ToList runs CreateIcon for every kept status right away and in order, so the new
            // icons exist before they are placed.
            var newIcons = statuses.Filter(s => s.ExtraStatus.Setting().IsShow)
                                   .Select(status => CreateIcon(status)).ToList();

            // アイコンを置く
            PlaceIcons(newIcons);
            // 作ったアイコンコントローラを保持しておく
            monsterStatusIconControllers = newIcons;
        }

        /// <summary>
        /// ステータスのアイコンを作る
        /// </summary>
        MonsterStatusIconController CreateIcon(ExistentExtraStatus status)
        {
            // StatusIconを読み込んで設定する
            var icon = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadMonsterStatusIcon(status.ExtraStatus.Setting().ImageId);

            // ステータスアイコンのプレハブを子として作る
            var c = InstantiateAsChild(monsterStatusIconPrefab).GetComponent<MonsterStatusIconController>();
            var isBarrier = status.ExtraStatus is BarrierStatus;
            c.Initialize(icon, status.EffectCount, status.ExtraStatus.Setting().IsBuff, status.ExtraStatus.Setting().IsDebuff, isBarrier);

            status.onChangeEffectCount += c.OnChangeSecond;

            status.onDisable += c.OnDisableStatus;

            // Every icon adds RefreshIcons to its own status, so disabling that status hides its
            // icon and rebuilds the row, leaving the icon out if the getter no longer returns that
            // status.
            status.onDisable += RefreshIcons;

            // The handler captures this status and this icon, so destroying the icon removes
            // exactly the three handlers added above.
            c.onDie += () => {
                // アイコンが破棄された時は、
                // ステータスのイベントの登録を解除する
                if (status != null) {
                    status.onChangeEffectCount -= c.OnChangeSecond;
                    status.onDisable -= c.OnDisableStatus;
                    status.onDisable -= RefreshIcons;
                }
            };
            // 表示
            c.Show();
            return c;
        }

        void PlaceIcons(List<MonsterStatusIconController> monsterStatusIconControllers)
        {
            monsterStatusIconControllers.ForEach(c => {
                // iconSize overrides the prefab's size for every icon.
                c.rectTransform.sizeDelta = iconSize;
                if (iconHolder != null) {
                    // Passing false keeps each icon's local position, rotation and scale under the
                    // new parent; with no iconHolder the icons stay where InstantiateAsChild put
                    // them.
                    c.transform.SetParent(iconHolder.transform, false);
                }
            });
        }
    }
}
