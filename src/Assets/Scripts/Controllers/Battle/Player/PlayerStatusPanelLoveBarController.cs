/*
 * Stores the player monster passed to Initialize. Exposes three callback delegates: love exp
 * added, love level added, and max love level reached. Each delegate starts as a no-op, so
 * invoking it needs no null check.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using System;

namespace Selririx.Moefan.Controllers.Battle
{
    public class PlayerStatusPanelLoveBarController : SelririxMonoBehaviour
    {
        private PlayerBattleMonster playerMonster;

        public GameObject loveLevelUpLogoPrefab;

        float loveLevelUpLogoPopingUpRatio = 0.4f;
        float loveLevelUpLogoPopingUpTime = 0.8f;
        float addingLoveExpTime = 2.0f;

        /// <summary>
        /// These are public fields, not events, so any caller can reassign or invoke them.
        /// PlayerStatusPanelLoveTextController adds its handlers with +=.
        /// </summary>
        public Action<long> onAddLoveExp = (long addedLoveExp) => {};
        public Action<long> onAddLoveLevel = (long _) => {};
        public Action onReachMaxLoveLevel = () => {};

        public void Initialize(PlayerBattleMonster playerMonster)
        {
            this.playerMonster = playerMonster;
        }
    }
}
