/*
 * Shows the monster's love level as text. Awake caches the Text on the same GameObject. Start
 * subscribes to the love bar controller's level-up and max-level delegates, so that reference must
 * be assigned before Start. On a level-up, it writes and recolors the level and spawns a child
 * number that grows to 2.4× while fading out over 0.6 s before being destroyed. On reaching the
 * maximum, it shows the max image and hides the level text.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Managers;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
        public class PlayerStatusPanelLoveTextController : SelririxMonoBehaviour
    {
        public PlayerStatusPanelLoveBarController playerStatusPanelLoveBarController;
        public GameObject loveUpNumPrefab;
        public Color loveUpNumColor;
        public Image loveLevelMaxImage;

        PlayerBattleMonster playerMonster;
        Text text;
        float enlargingNumScale = 2.4f;
        float enlargingNumTime = 0.6f;

        void Awake()
		{
			text = GetComponent<Text>();
		}

		void Start()
		{
            playerStatusPanelLoveBarController.onAddLoveLevel += OnAddLoveLevel;
            playerStatusPanelLoveBarController.onReachMaxLoveLevel += OnReachMaxLoveLevel;
		}

		public void Initialize(PlayerBattleMonster playerMonster)
		{
			this.playerMonster = playerMonster;
		}

		void SetLoveLevel(long level)
		{
            this.text.text = level.ToString();
		}

		void SetLoveLevelColor(Color color)
		{
			this.text.color = color;
		}

        void ShowMaxLoveLevel()
		{
			this.loveLevelMaxImage.gameObject.SetActive(true);
		}

		void HideLoveLevel()
		{
			// text was taken from this object, so this deactivates this component's own
			// GameObject.
			this.text.gameObject.SetActive(false);
		}

		public void OnReachMaxLoveLevel()
		{
            ShowMaxLoveLevel();
			HideLoveLevel();
		}

        public void OnAddLoveLevel(long level)
		{
			SetLoveLevel(level);
			SetLoveLevelColor(loveUpNumColor);
			DoEnlargeNum(level);
		}

        void DoEnlargeNum(long level)
        {
            var loveUpNum = InstantiateAsChild(loveUpNumPrefab);
            loveUpNum.GetComponent<Text>().text = level.ToString();
            // The scale tween (easeOutExpo) and the linear fade to alpha 0 run in parallel over
            // the same 0.6 s.
            iTween.ScaleTo(loveUpNum, iTween.Hash(new object[] {
                "x", enlargingNumScale,
                "y", enlargingNumScale,
                "time", enlargingNumTime,
                "easetype", iTween.EaseType.easeOutExpo}));
            iTween.FadeTo(loveUpNum, iTween.Hash(new object[] {
                "alpha", 0.0f,
                "time", enlargingNumTime,
                "easetype", iTween.EaseType.linear
            }));

            // Destroying after the same 0.6 s removes the number as both tweens finish.
            Destroy(loveUpNum, enlargingNumTime);
        }
    }
}
