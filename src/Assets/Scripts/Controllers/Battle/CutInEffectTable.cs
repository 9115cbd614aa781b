/*
 * Maps a battle element to the cut-in prefab spawned for it; the table class adds nothing to its
 * base, and each pair stores one element with its prefab.
 */
using System;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle {
    /// <summary>
    /// 属性からカットインのプレファブを検索するテーブル
    /// </summary>
    [Serializable]
    public class CutInEffectTable : TableBase<Models.Element, GameObject, CutInEffectPair> {
    }

    /// <summary>
    /// 属性とカットインのプレファブの組
    /// </summary>
    [Serializable]
    public class CutInEffectPair : KeyAndValue<Models.Element, GameObject> {
        public CutInEffectPair (Models.Element key, GameObject value) : base (key, value)
        {
        }
    }
}
