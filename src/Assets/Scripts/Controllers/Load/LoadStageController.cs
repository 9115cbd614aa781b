/*
 * Shows the loading screen while the next scene loads asynchronously. On Start it picks a random
 * tip and a random monster from the configuration and fills in the monster's name, rarity stars,
 * maximum stats, skill icons and element-coloured background. It then starts the async load and a
 * coroutine that fills the progress bar on a timer. The progress callback handed to the scene load
 * reports the coroutine's completion flag, so the bar's timing sets when loading is reported as
 * done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Models.Entities.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Load
{
    public class LoadStageController : SelririxMonoBehaviour
    {
        #region プロパティ定義

        public Slider slider;
        public Text tipsTitleText;
        public Text tipsDescriptionText;
        public Image monsterImage;
        public Text monsterNameText;

        public List<Image> rarityStars;

        public Color colorFire;
        public Color colorWater;
        public Color colorAir;
        public Color colorEarth;

        public Image backgroundImage;

        public Text levelText;
        public Text lifePointText;
        public Text attackPowerText;
        public Text curePowerText;
        public Text speedText;

        public Image skill1Image;
        public Image skill2Image;
        public Image skill3Image;

        public Image leaderSkillImage;

        /// <summary>
        /// Timed bar value from 0 upward, advanced only by the Load coroutine and read by the
        /// progress callback.
        /// </summary>
        private float progress;
        /// <summary>
        /// Set to true 0.1 s after progress reaches 1. The progress callback returns it.
        /// </summary>
        private bool complete = false;

        private ConfigurationDao configurationDao;

        private List<Configuration.Tip> tips;
        private List<Monster> monsters;

        #endregion

        #region フェーズ
        
        /// <summary>
        /// Unity calls Awake before Start, so the DAO exists by the time Initialize reads the
        /// configuration.
        /// </summary>
        private void Awake()
        {
            // オブジェクトインスタンスを初期化
            configurationDao = new ConfigurationDao();
        }
        private void Start()
        {
            Initialize();
            StartLoad();
        }

        #endregion

        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            // 設定取得
            Configuration conf = configurationDao.LoadOrException();
            // 設定からレコードリスト取得
            this.tips = conf.loadingTips;
            // Both lists must hold at least one entry, since the choice methods index element 0
            // even when the count is 0.
            this.monsters = conf.loadingImageMonsters;

            // ランダムでチップを選ぶ
            Configuration.Tip tip = this.ChoiceTip();
            tipsTitleText.text = tip.title;
            tipsDescriptionText.text = tip.description;

            // ランダムでモンスターを選ぶ
            Monster monster = this.ChoiceMonster();
            monsterImage.sprite = MonsterResourceManager.Instance.ReadBattleImage(monster.GetBattleImageId());
            monsterNameText.text = monster.name;
            // All stars are turned off first so that only the first rarity-many remain on. For
            // example, rarity 3 enables stars 0 to 2. A rarity larger than the list size throws on
            // indexing.
            foreach (Image rarityStar in rarityStars)
            {
                rarityStar.enabled = false;
            }

            for (int i = 0; i < monster.rarity; i++)
            {
                rarityStars[i].enabled = true;
            }

            // パラメータダオのインスタンス化
            MonsterParameterDao monsterParameterDao = new MonsterParameterDao();
            // DBからパラメータの検索
            MonsterParameter monsterParameter = monsterParameterDao.FindBy(monster).Get();
            // モンスターのレベルステータスをモンスターのレベルテキストコンポーネントにセット
            this.levelText.text = monsterParameter.GetMaxLevel().ToString();

            // モンスターのステータスをモンスターのステータステキストコンポーネント（体力ほか）にセット
            lifePointText.text = monster.maxLifePoint.ToString();
            attackPowerText.text = monster.maxAttackPower.ToString();
            curePowerText.text = monster.maxCurePower.ToString();
            speedText.text = monster.maxSpeed.ToString();

            // スキル
            SetSkillImage(skill1Image, monster.skill1);
            SetSkillImage(skill2Image, monster.skill2);
            SetSkillImage(skill3Image, monster.skill3);

            // リーダースキル
            // リーダースキルテキストコンポーネントにモンスターのリーダースキルをセット
            SetSkillImage(leaderSkillImage, monster.leaderSkill);

            // 属性ごとに背景色を設定
            this.backgroundImage.color = this.SelectBackgroundColor(monster.GetElement());
        }
        /// <summary>
        /// A missing skill hides its image instead of leaving the previous sprite visible.
        /// </summary>
        private void SetSkillImage(Image image, Skill skill)
        {
            if (skill != null)
                image.overrideSprite = BattleResourceManager.Instance.LoadSkillIcon(skill);
            else
                image.enabled = false;
        }
        #endregion

        #region Tips/Monster選択系

        /// <summary>
        /// ランダムでチップを選ぶ
        /// </summary>
        /// <returns>ロードTipモデル</returns>
        private Configuration.Tip ChoiceTip()
        {
            // カウント数分からランダムで1つ選択
            int ran = UnityEngine.Random.Range(0, this.tips.Count);
            return this.tips[ran];
        }

        /// <summary>
        /// ランダムでモンスターを選ぶ
        /// </summary>
        /// <returns></returns>
        private Monster ChoiceMonster()
        {
            // カウント数分からランダムで1つ選択
            int ran = UnityEngine.Random.Range(0, this.monsters.Count);
            return this.monsters[ran];
        }

        #endregion


        /// <summary>
        /// 属性ごとに背景色を選択する
        /// </summary>
        /// <param name="element">属性</param>
        /// <returns>Colorモデル。背景色選択結果</returns>
        private Color SelectBackgroundColor(Models.Element element)
        {
            // Only the four elements have colours. Any other value throws
            // InvalidEnumArgumentException, which aborts Initialize.
            switch(element)
            {
                case Element.Fire:
                    return this.colorFire;
                case Element.Air:
                    return this.colorAir;
                case Element.Water:
                    return this.colorWater;
                case Element.Earth:
                    return this.colorEarth;
                default:
                    // 不正な値を受け取った場合のエラー
                    throw new System.ComponentModel.InvalidEnumArgumentException("un supported element");
            }
        }

        /// <summary>
        /// ロード開始
        /// </summary>
        private void StartLoad()
        {
            // 読込み更新時のコールバック
            Func<float, bool> loadingUpdateCallBack = delegate (float value)
             {
                 // スライダーの値を更新
                 this.slider.value = progress;
                // 読込み完了した場合はtrueを返却
                return complete;
             };

            // 未使用メモリを解放
            GC.Collect();
            Resources.UnloadUnusedAssets();

            // 次に遷移するシーン名が存在しない
            if (!SceneManager.Instance.NextSceneName.HasValue)
            {
                // タイトルへ遷移する
                SceneManager.Instance.Load(SceneNames.Title);
                return;
            }

            // 次に遷移するシーン名をもとに非同期ロード開始
            if (SceneManager.Instance.LoadAsync(SceneManager.Instance.NextSceneName.Value, loadingUpdateCallBack))
            {
                SceneManager.Instance.ClearNextSceneName();
            }

            // ロードバーの更新を開始
            StartCoroutine(this.Load());
        }

        /// <summary>
        /// ロードバー更新
        /// </summary>
        private IEnumerator Load()
        {
            // ロードバーの進捗が100％になるまで更新
            while (progress < 1f)
            {
                // 進捗度を徐々に進める
                progress += Time.deltaTime/2;
                yield return new WaitForEndOfFrame();
            }

            // ロードバーが100％になったら完了する為0.1秒停止
            yield return new WaitForSeconds(0.1f);

            // ロード完了フラグを立てる
            this.complete = true;
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
