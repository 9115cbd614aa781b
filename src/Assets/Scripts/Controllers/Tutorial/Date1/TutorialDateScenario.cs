/*
 * Holds four story asset names, a stub Monster and a background value for a tutorial date, and
 * loads each story on demand. Each Read method resolves its name to a TextAsset through
 * ReadTextAssetByName and parses the text with JsonFx. Nothing is cached, so every call reloads
 * and re-parses the asset.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Requests;
using Selririx.Moefan.Models.Responses;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using UniRx;
using JsonFx.Json;

namespace Selririx.Moefan.Controllers.Tutorial.Date1
{
    public class TutorialDateScenario
    {
        private string beforeStory;
        private string osawariStory;
        private string afterStory;
        private string additionalStory;

        public Monster monster;
        public long background;

        public TutorialDateScenario(string beforeStory, string osawariStory, string afterStory, string additionalStory,
            int monsterId, string monsterName, long background)
        {
            this.beforeStory = beforeStory;
            this.osawariStory = osawariStory;
            this.afterStory = afterStory;
            this.additionalStory = additionalStory;
            this.background = background;

            // The Monster is built from the id and name alone, with baseMonsterId set to the same
            // value as id; no other Monster field is assigned here.
            this.monster = new Monster();
            this.monster.id = monsterId;
            this.monster.name = monsterName;
            this.monster.baseMonsterId = this.monster.id;
        }

        public Story ReadBeforeStory()
        {
            var storyTextAsset = ReadTextAssetByName(this.beforeStory);
            return JsonReader.Deserialize<Story>(storyTextAsset.text);
        }

        /// <summary>
        /// Unlike the other three readers, this one parses into DateTransactionService.OsawariJson
        /// rather than Story.
        /// </summary>
        public DateTransactionService.OsawariJson ReadOsawariStory()
        {
            var storyTextAsset = ReadTextAssetByName(this.osawariStory);
            return JsonReader.Deserialize<DateTransactionService.OsawariJson>(storyTextAsset.text);
        }

        public Story ReadAfterStory()
        {
            var storyTextAsset = ReadTextAssetByName(this.afterStory);
            return JsonReader.Deserialize<Story>(storyTextAsset.text);
        }

        public Story ReadAdditionalStory()
        {
            var storyTextAsset = ReadTextAssetByName(this.additionalStory);
            return JsonReader.Deserialize<Story>(storyTextAsset.text);
        }

        private TextAsset ReadTextAssetByName(string name)
        {
            // Each name is looked up in the Jsons/Tutorial/Date1 folder of Resources; if no asset
            // matches, Resources.Load returns null and the caller's .text access throws.
            return Resources.Load<TextAsset>("Jsons/Tutorial/Date1/{0}".Formats(name));
        }
    }
}
