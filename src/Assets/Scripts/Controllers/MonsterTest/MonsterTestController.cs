/*
 * Drives a debug screen for stepping through monsters and previewing each one's name, category,
 * icon and battle images, voices, emote animation timelines and home touch areas. Start builds the
 * monster list once, from the DAO records sorted by id and then fixed extra entries, before the
 * first UpdateInfo call. Every change of monster goes through UpdateInfo, which loads the images
 * and emote data and then resets the voice and both timeline counters. The per-item buttons only
 * move one counter and call the matching Set method, which wraps the counter into range and writes
 * the label text.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;

using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;

using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.MonsterTest
{
    /// <summary>
    /// The serialized public fields below must all be wired in the scene, since Start and
    /// UpdateInfo use each of them without null checks.
    /// </summary>
    public class MonsterTestController : SelririxMonoBehaviour
    {
        public EmotePlayer emotePlayer;

        public Text monsterIdText;
        public Text monsterNameText;
        public Text monsterCategoryText;
        public Text voicePlayButtonText;

        public Text emoteMainTimeLineText;
        public Text emoteDiffTimeLineText;
        public Toggle emoteDiffTimeToggle;

        public Image monsterBattleImage;
        public Image monsterBattleIconImage;
        public Image monsterIconImage;

        public Image allPanelImage;
        public Image bustPanelImage;

        /// <summary>
        /// One browsable entry; baseMonsterId, when nonzero, replaces id as the key for voices and
        /// emote data.
        /// </summary>
        public class MonsterTest
        {
            public long id;
            public string name;
            public string category;
            public long baseMonsterId;
            public bool isNPC;

            public MonsterTest(long id, string name, string category, long baseMonsterId, bool isNPC)
            {
                this.id = id;
                this.name = name;
                this.category = category;
                this.baseMonsterId = baseMonsterId;
                this.isNPC = isNPC;
            }
        }

        /// <summary>
        /// Mirrors the JSON layout read by ReadHomeScenario so JsonReader can fill it by field
        /// name; only touchRect is used on this screen.
        /// </summary>
        public class HomeTalkDebug
        {
            public class TouchRect
            {
                public Rect all;
                public Rect bust;
            }

            /// <summary>
            /// Values go straight into a RectTransform, so x and y are an anchored position and
            /// width and height are a size delta.
            /// </summary>
            public class Rect
            {
                public float x;
                public float y;
                public float width;
                public float height;
            }

            public class Action
            {
                public string timeLine;
                public string talk;
                public string voice;
            }

            public class ReactionSetting
            {
                public Action[] all;
                public Action[] bust;
            }

            public TouchRect touchRect;
            public ReactionSetting reactions;
            public Action[] greetings;
        }

        /// <summary>
        /// Position in monsterList; the navigation buttons keep it within 0..Count-1.
        /// </summary>
        private int index;
        /// <summary>
        /// One-based voice index. SetVoiceNumber sets it to 0 when the monster has no voices, and
        /// OnPlayVoice then does nothing.
        /// </summary>
        private int voiceNumber;
        /// <summary>
        /// One-based indexes into the emote player's label arrays, so label 0 is never selected;
        /// each Set method wraps them into 1..Length-1.
        /// </summary>
        private int emoteMainTimeLine;
        private int emoteDiffTimeLine;

        private System.Collections.Generic.List<MonsterTest> monsterList = new System.Collections.Generic.List<MonsterTest>();

        /// <summary>
        /// Initialize must run before UpdateInfo because UpdateInfo indexes monsterList at index 0.
        /// The fixed extra entries keep the list non-empty even if the DAO returns nothing.
        /// </summary>
        private void Start()
        {
            this.index = 0;
            this.voiceNumber = 1;
            this.emoteMainTimeLine = 1;
            this.emoteDiffTimeLine = 1;

            this.emoteDiffTimeToggle.isOn = false;
            Initialize();

            this.UpdateInfo();
        }

        #region Emote

        /// <summary>
        /// Turning the toggle off clears the emote player's diff timeline. Turning it on selects
        /// the label at the current diff index.
        /// </summary>
        public void ToggleDiffTimeLine()
        {
            if (this.emoteDiffTimeToggle.isOn)
            {
                this.SetEmoteDiffTimeLine();
            }
            else
            {
                this.emotePlayer.diffTimelineLabel = string.Empty;
                this.emoteDiffTimeLineText.text = "差分タイムライン無効";
            }
        }

        public void OnPrevEmoteDiffTimeLineButton()
        {
            // While diff timelines are disabled, the buttons leave the counter alone, so
            // re-enabling shows the last chosen label.
            if (!this.emoteDiffTimeToggle.isOn)
            {
                return;
            }

            this.emoteDiffTimeLine--;
            this.SetEmoteDiffTimeLine();
        }

        public void OnNextEmoteDiffTimeLineButton()
        {
            if (!this.emoteDiffTimeToggle.isOn)
            {
                return;
            }

            this.emoteDiffTimeLine++;
            this.SetEmoteDiffTimeLine();
        }

        private void SetEmoteDiffTimeLine()
        {
            // Count is the highest usable index, not the number of labels. With four labels, count
            // is 3 and the counter cycles 1, 2, 3.
            int count = this.emotePlayer.diffTimelineLabels.Count() - 1;

            // With one label or none there is nothing selectable past index 0. The method returns
            // without touching the player or the text, so the previous monster's text can remain.
            if (count <= 0)
            {
                return;
            }

            // Wraps both ways. With count 3, stepping back from 1 gives 0, which becomes 3;
            // stepping forward from 3 gives 4, which becomes 1.
            if (this.emoteDiffTimeLine < 1)
            {
                this.emoteDiffTimeLine = count;
            }
            else if (this.emoteDiffTimeLine > count)
            {
                this.emoteDiffTimeLine = 1;
            }

            string timeLine = this.emotePlayer.diffTimelineLabels[this.emoteDiffTimeLine];
            this.emotePlayer.diffTimelineLabel = timeLine;
            this.emoteDiffTimeLineText.text = string.Format("{0} ({1}/{2})", timeLine, this.emoteDiffTimeLine, count);
        }

        public void OnPrevEmoteMainTimeLineButton()
        {
            this.emoteMainTimeLine--;
            this.SetEmoteMainTimeLine();
        }

        public void OnNextEmoteMainTimeLineButton()
        {
            this.emoteMainTimeLine++;
            this.SetEmoteMainTimeLine();
        }

        private void SetEmoteMainTimeLine()
        {
            // Same rule as the diff timeline: the usable range is 1..Length-1, and with one label
            // or none the method returns early.
            int count = this.emotePlayer.mainTimelineLabels.Count() - 1;

            if (count <= 0)
            {
                return;
            }

            if (this.emoteMainTimeLine < 1)
            {
                this.emoteMainTimeLine = count;
            }
            else if (this.emoteMainTimeLine > count)
            {
                this.emoteMainTimeLine = 1;
            }

            string timeLine = this.emotePlayer.mainTimelineLabels[this.emoteMainTimeLine];
            this.emotePlayer.mainTimelineLabel = timeLine;
            this.emoteMainTimeLineText.text = string.Format("{0} ({1}/{2})", timeLine, this.emoteMainTimeLine, count);
        }

        #endregion

        #region Monster

        public void OnPrevButton()
        {
            // Steps back one and wraps from the first entry to the last.
            this.index--;
            if (this.index < 0)
            {
                this.index = monsterList.Count - 1;
            }
            this.UpdateInfo();
        }

        public void OnPrev10Button()
        {
            // Stepping back ten from an index below ten jumps to the last entry, not to a wrapped
            // remainder. For example, index 3 gives -7, which becomes Count-1.
            this.index = this.index - 10;
            if (this.index < 0)
            {
                this.index = monsterList.Count - 1;
            }
            this.UpdateInfo();
        }

        public void OnNextButton()
        {
            this.index++;
            if (this.index >= this.monsterList.Count)
            {
                this.index = 0;
            }
            this.UpdateInfo();
        }

        public void OnNext10Button()
        {
            // Likewise, overshooting the end lands on index 0, not on a remainder. With 100
            // entries, index 95 gives 105, which becomes 0.
            this.index = this.index + 10;
            if (this.index >= this.monsterList.Count)
            {
                this.index = 0;
            }
            this.UpdateInfo();
        }

        public void OnPrevVoiceButton()
        {
            // The counter is changed first and then clamped against this monster's voice count
            // before it is played.
            this.voiceNumber--;
            this.SetVoiceNumber();
            this.OnPlayVoice();
        }

        public void OnNextVoiceButton()
        {
            this.voiceNumber++;
            this.SetVoiceNumber();
            this.OnPlayVoice();
        }

        /// <summary>
        /// ボイスを再生します。
        /// </summary>
        public void OnPlayVoice()
        {
            MonsterTest m = this.monsterList[this.index];

            // A voiceNumber of 0 means SetVoiceNumber found no voices, so nothing is requested.
            if (this.voiceNumber != 0)
            {
                // A nonzero baseMonsterId selects that monster's voices; otherwise the entry's own
                // id is used.
                long id = m.baseMonsterId != 0 ? m.baseMonsterId : m.id;
                // The voice name is the number padded to three digits, so voice 7 is requested as
                // "007".
                var clip = MonsterResourceManager.Instance.ReadVoice(id, "{0:000}".Formats(this.voiceNumber), m.isNPC);
                AudioManager.PlayForVoice(clip);
            }
        }

        private void SetVoiceNumber()
        {
            MonsterTest m = this.monsterList[this.index];
            long id = m.baseMonsterId != 0 ? m.baseMonsterId : m.id;
            // The same base-id rule as OnPlayVoice, so the count and the clip lookup refer to the
            // same voice set.
            int count = MonsterResourceManager.Instance.CountVoice(id, m.isNPC);

            // With 5 voices, 0 wraps to 5 and 6 wraps to 1. With no voices, the counter is forced
            // to 0 and the label shows Play(0/0).
            if (count == 0)
            {
                this.voiceNumber = 0;
            }
            else if (this.voiceNumber < 1)
            {
                this.voiceNumber = count;
            }
            else if (this.voiceNumber > count)
            {
                this.voiceNumber = 1;
            }

            this.voicePlayButtonText.text = "Play({0}/{1})".Formats(this.voiceNumber, count);
        }

        private void UpdateInfo()
        {
            // Refreshes every view for the selected entry. Images and emote data load first, so
            // the timeline setters at the end read the new monster's labels.
            MonsterTest m = this.monsterList[this.index];

            this.monsterIdText.text = m.id.ToString();
            this.monsterNameText.text = m.name;
            this.monsterCategoryText.text = m.category;

            // baseId starts as the stored baseMonsterId and is replaced by the entry's id only in
            // the emote branch below, when it is zero.
            var baseId = m.baseMonsterId;
            // NPC entries have no icon. The sprite is cleared and alpha set to 0 so the Image does
            // not draw a blank white box.
            if (m.isNPC == true)
            {
                this.monsterIconImage.sprite = null;
                this.monsterIconImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

            }
            else
            {
                this.monsterIconImage.sprite = MonsterResourceManager.Instance.ReadIconImage(m.id);
                this.monsterIconImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }

            // Skill-heart entries show no battle art at all, whatever their NPC flag.
            if (m.category == "SkillHeart" || m.category == "AllSkillHeart")
            {
                this.monsterBattleImage.sprite = null;
                this.monsterBattleImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

                this.monsterBattleIconImage.sprite = null;
                this.monsterBattleIconImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                if (m.isNPC == true)
                {
                    this.monsterBattleIconImage.sprite = null;
                    this.monsterBattleIconImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

                    this.monsterBattleImage.sprite = null;
                    this.monsterBattleImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
                else
                {
                    // Only the Normal category has a battle icon. Every other non-NPC,
                    // non-skill-heart entry still gets the battle image.
                    if (m.category == "Normal")
                    {
                        this.monsterBattleIconImage.sprite = MonsterResourceManager.Instance.ReadBattleIconImage(m.id);
                        this.monsterBattleIconImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    }
                    else
                    {
                        this.monsterBattleIconImage.sprite = null;
                        this.monsterBattleIconImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                    }

                    this.monsterBattleImage.sprite = MonsterResourceManager.Instance.ReadBattleImage(m.id);
                    this.monsterBattleImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }

            // Emote data and the home scenario are loaded only for Normal monsters and NPCs. Every
            // other entry unloads the emote player, so the previous monster's animation is not
            // left showing.
            if (m.category == "Normal" || m.isNPC == true)
            {
                if (m.baseMonsterId == 0)
                {
                    baseId = m.id;
                }

                this.emotePlayer.LoadData( MonsterResourceManager.Instance.ReadEmote(baseId, m.isNPC));
                // The main timeline is first set to this fixed label. Further down,
                // SetEmoteMainTimeLine replaces it with the label at index 1 when the data has at
                // least two labels.
                this.emotePlayer.mainTimelineLabel = "ニュートラル";

                // NPCs have no home scenario to read, so their touch panels keep the rectangles of
                // the last monster that had one.
                if(m.isNPC == false)
                {
                    var json = Selririx.Moefan.Managers.MonsterResourceManager.Instance.ReadHomeScenario(baseId);
                    // The JSON must contain touchRect with both all and bust. Otherwise the
                    // SetRect calls below receive null.
                    var homeTalk = JsonReader.Deserialize<HomeTalkDebug>(json);
                    this.SetRect(this.allPanelImage, homeTalk.touchRect.all);
                    this.SetRect(this.bustPanelImage, homeTalk.touchRect.bust);
                }
            }
            else
            {
                this.emotePlayer.UnloadData();
            }

            // Each monster change restarts the voice at 1 and plays it at once. SetVoiceNumber
            // must run first so that a monster with no voices ends at 0 and stays silent.
            this.voiceNumber = 1;
            this.SetVoiceNumber();
            this.OnPlayVoice();

            this.emoteMainTimeLine = 1;
            this.SetEmoteMainTimeLine();

            this.emoteDiffTimeLine = 1;
            this.SetEmoteDiffTimeLine();

            // The diff toggle is switched off and the off branch is applied directly, so the diff
            // label is cleared before the next monster is shown.
            this.emoteDiffTimeToggle.isOn = false;
            this.ToggleDiffTimeLine();
        }
        
        /// <summary>
        /// Flips each touch panel between hidden (alpha 0) and half visible (alpha 0.5): red for
        /// the whole-body area and green for the bust area. The exact float comparison holds
        /// because this method is the only code here that sets these colors, and it uses exactly
        /// 0.5.
        /// </summary>
        public void OnPanelButton()
        {
            var col = this.allPanelImage.color;
            if (col.a == 0.5f)
            {
                this.allPanelImage.color = new Color(1.0f, 0, 0, 0);
            }
            else
            {
                this.allPanelImage.color = new Color(1.0f, 0, 0, 0.5f);
            }
            if (this.bustPanelImage.color.a == 0.5f)
            {
                this.bustPanelImage.color = new Color(0, 1.0f, 0, 0);
            }
            else
            {
                this.bustPanelImage.color = new Color(0, 1.0f, 0, 0.5f);
            }
        }

        /// <summary>
        /// Places a panel using the touch rectangle read from the home scenario JSON, applied as
        /// anchored position and size delta.
        /// </summary>
        public void SetRect(Image image, HomeTalkDebug.Rect rect)
        {
            image.rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
            image.rectTransform.sizeDelta = new Vector2(rect.width, rect.height);
        }

        #endregion Monster

        /// <summary>
        /// NPC entries use ids 1 and 2 and are flagged isNPC, so resource lookups go down the NPC
        /// path instead of the monster path.
        /// </summary>
        const int NPC_ID = 1; //NPC entitiyのID

        /// <summary>
        /// The list is filled once and never cleared, so calling this again would add duplicates.
        /// DAO monsters come first, sorted by id, and the fixed entries follow, so index order is
        /// not id order overall.
        /// </summary>
        private void Initialize()
        {
            var dao = new AlbumMonsterDao();
            var entityList = dao.Load()
                .Get()
                .OrderBy(a => a.monster.id)
                .ToList();

            foreach (var entity in entityList)
            {
                // Entries from the DAO keep their base monster id and are never NPCs.
                monsterList.Add(new MonsterTest(entity.monster.id, entity.monster.name, entity.monster.category, entity.monster.baseMonsterId, false));
            }

            // The fixed entries all have baseMonsterId 0, so their own id is used for voices and
            // emote data. None of them is Normal, so each one has its emote data unloaded when
            // shown.
            monsterList.Add(new MonsterTest(10001, "レッドミミック", "Enhancement", 0, false));
            monsterList.Add(new MonsterTest(10004, "ブルーミミック", "Enhancement", 0, false));
            monsterList.Add(new MonsterTest(10007, "グリーンミミック", "Enhancement", 0, false));
            monsterList.Add(new MonsterTest(10010, "ブラウンミミック", "Enhancement", 0, false));
            monsterList.Add(new MonsterTest(20001, "ゴールドミミック", "Gold", 0, false));
            monsterList.Add(new MonsterTest(30001, "神の偶像　銅", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30002, "神の偶像　銀", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30004, "ルビー", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30006, "サファイア", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30008, "エメラルド", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30010, "アンバー", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30012, "レインボームーン", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30014, "ファイア ブックス", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30017, "ウォータ ブックス", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30020, "エア ブックス", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30023, "ストーン ブックス", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30026, "火のマシンゴーレム", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30027, "水のマシンゴーレム", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30028, "風のマシンゴーレム", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(30029, "土のマシンゴーレム", "Evolution", 0, false));
            monsterList.Add(new MonsterTest(40001, "火妖精", "AttackPlus", 0, false));
            monsterList.Add(new MonsterTest(40002, "水妖精", "CurePlus", 0, false));
            monsterList.Add(new MonsterTest(40003, "風妖精", "HpPlus", 0, false));
            monsterList.Add(new MonsterTest(40004, "土妖精", "SpeedPlus", 0, false));
            // SkillHeart entries get no battle image or battle icon in UpdateInfo, only the icon,
            // the text fields and voice lookup.
            monsterList.Add(new MonsterTest(50001, "メテオドラゴン", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50002, "スキュラ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50004, "ワーキャット", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50005, "キマイラ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50006, "マーメイド", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50008, "アルラウネ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50009, "スフィンクス", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50010, "スノークイーン", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50011, "エンプーサ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50012, "カーバンクル", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50014, "サラマンダー", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50015, "ウンディーネ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50016, "シルフ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50017, "ノーム", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50020, "マミー", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50024, "パーン", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50026, "ミノタウロス", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50027, "イエティ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50028, "キラービー", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50029, "ラタトスク", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50031, "クラーケン", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50032, "ハーピー", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50033, "マンドレイク", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50038, "エキドナ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50039, "ウォータスライム", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50041, "ワータイガー", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50043, "ワンダートラベラー", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50044, "ダークストーカー", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50047, "ゴースト", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50049, "バフォメット", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50052, "グリーンパイレーツ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50058, "イフリート", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50065, "ゾンビ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50066, "ファイアーゴーレム", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50067, "アイスゴーレム", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50068, "グリーンゴーレム", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50069, "アースゴーレム", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50070, "スパークス", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50071, "スプラッシュ ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50072, "モルフォ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50073, "闇アゲハ", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50074, "炎のオーク", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50075, "海のオーク", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50076, "風のオーク", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50077, "山のオーク", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50078, "ゴブリンレッド", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50079, "ゴブリンブルー", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50080, "ゴブリングリーン", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50081, "ゴブリンイエロー", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50082, "レッドコボルト", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50083, "ブルーコボルト", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50084, "グリーンコボルト", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50085, "イエローコボルト", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50086, "レッドバット", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50087, "ブルーバット", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50088, "グリーンバット", "SkillHeart", 0, false));
            monsterList.Add(new MonsterTest(50089, "イエローバット", "SkillHeart", 0, false));

            // NPCs are appended last, so OnPrevButton from index 0 lands on the second NPC.
            monsterList.Add(new MonsterTest(NPC_ID, "リネア", "NPC", 0, true));
            monsterList.Add(new MonsterTest(NPC_ID + 1, "クロゥリア", "NPC", 0, true));
        }
    }
}
