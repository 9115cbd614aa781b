/*
 * Places the story cast into three fixed slots (left, center and right), each driven by a
 * StoryCharacterController. Initialize numbers the characters from 1 in array order, loads their
 * emote data through MonsterResourceManager and gives it to the controller at each one's starting
 * position. ChangePosition, Focus and PlayEmotion then refer to actors by that number. Emote bytes
 * are cached under a key made from the character id and NPC flag, and the cache survives
 * Initialize, so the same cast is not read again. Awake must run first because it fills the slot
 * map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using static Selririx.Moefan.Models.Entities.Story;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common.Story
{
    public class StoryCharactersController : SelririxMonoBehaviour
    {
        public StoryCharacterController leftCharacter;
        public StoryCharacterController centerCharacter;
        public StoryCharacterController rightCharacter;

        /// <summary>
        /// Keys are the 1-based actor numbers, and each Actor's position changes as ChangePosition
        /// moves it.
        /// </summary>
        private Dictionary<int, Actor> actorMap = new Dictionary<int, Actor>();
        /// <summary>
        /// Emote cache keyed by CreateEmoteKey. No code here clears it, so it keeps every distinct
        /// character loaded.
        /// </summary>
        private Dictionary<string, byte[]> emoteMap = new Dictionary<string, byte[]>();
        private Dictionary<Character.Position, StoryCharacterController> characterControllerMap = new Dictionary<Character.Position, StoryCharacterController>();

        private void Awake()
        {
            // Hidden has no entry, so FindCharacterController returns null for it and callers skip
            // that actor.
            characterControllerMap.Add(Character.Position.Left, leftCharacter);
            characterControllerMap.Add(Character.Position.Center, centerCharacter);
            characterControllerMap.Add(Character.Position.Right, rightCharacter);
        }

        public void Initialize(Character[] characters)
        {
            // Resets only the actors; emoteMap keeps its earlier entries.
            actorMap.Clear();

            for (int i = 0; i < characters.Length; i++)
            {
                Character character = characters[i];

                bool isNpc = character.TYPE == Character.Type.NPC;
                string emoteKey = CreateEmoteKey(character);

                // A character that is already cached, including one repeated in this array, reuses
                // the stored bytes, so the Add below never meets a duplicate key.
                Option<byte[]> emoteCache = emoteMap.GetValueOption(emoteKey);
                byte[] emoteData = null;
                if (emoteCache.IsDefined())
                {
                    emoteData = emoteCache.Get();
                    Debug.Log("Emote Cache Found! -- " + emoteKey);
                }
                else
                {
                    emoteData = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadEmote(character.id, isNpc);
                    emoteMap.Add(emoteKey, emoteData);
                    Debug.Log("Add Emote Cache! -- " + emoteKey);
                }

                actorMap.Add(i + 1, new Actor(character, emoteKey));
            }

            foreach (var pair in actorMap)
            {
                Actor actor = pair.Value;
                // An actor that starts Hidden gets no controller and is not loaded into any slot.
                StoryCharacterController characterController = FindCharacterController(actor.position);
                if (characterController != null)
                {
                    characterController.SetCharacter(GetEmoteData(actor.emoteData));
                    characterController.PlayEmotion("ニュートラル");
                }
            }
        }

        private string CreateEmoteKey(Character character)
        {
            // GetEmoteData splits this key on '_' and parses both halves back, so the key must
            // keep the id_bool form.
            return "{0}_{1}".Formats(character.id, character.IsNPC());
        }
        
        private byte[] GetEmoteData(string key)
        {
            Option<byte[]> emoteCache = emoteMap.GetValueOption(key);
            if (emoteCache.IsDefined())
            {
                return emoteCache.Get();
            }

            // This is the fallback for a key that is not cached: a key of 1203_False reloads id
            // 1203 as a non-NPC and caches the result.
            string[] splitedEmoteKey = key.Split('_');
            long id = long.Parse(splitedEmoteKey[0]);
            bool isNpc = bool.Parse(splitedEmoteKey[1]);

            byte[] emoteData = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadEmote(id, isNpc);
            emoteMap.Add(key, emoteData);
            return emoteData;
        }

        public void SetDisplay(bool display)
        {
            foreach (StoryCharacterController character in characterControllerMap.Values)
            {
                character.SetDisplay(display);
            }
        }

        public void FadeIn(Action callback = null)
        {
            // Every slot fades in, but only the last one enumerated receives callback, so the
            // callback runs once, when that slot's fade ends.
            int count = characterControllerMap.Values.Count;
            int index = 0;
            foreach (StoryCharacterController character in characterControllerMap.Values)
            {
                if (index == count - 1)
                {
                    character.FadeIn(callback);
                }
                else
                {
                    character.FadeIn();
                }
                index++;
            }
        }

        /// <summary>
        /// Returns true only when the same number of characters have the same ids at the same
        /// current positions in the same order. Type is not compared, and positions changed by
        /// ChangePosition count.
        /// </summary>
        public bool ActorEquals(Character[] characters)
        {
            if (actorMap.Count != characters.Length)
            {
                return false;
            }

            for (int i = 0; i < characters.Length; i++)
            {
                Character character = characters[i];

                if (!actorMap.ContainsKey(i + 1))
                {
                    return false;
                }

                Actor actor = actorMap[i + 1];

                if (actor.id != character.id)
                {
                    return false;
                }

                if (actor.position != character.POSITION)
                {
                    return false;
                }
            }

            return true;
        }

        public void ChangePosition(int no, Character.Position position, Action callback, bool focus = true)
        {
            // An unknown actor number finishes at once through callback, so a caller that waits on
            // the callback still goes on.
            if (!actorMap.ContainsKey(no))
            {
                callback();
                return;
            }

            // すでに配置されている場合は、１度非配置状態とする
            foreach (Actor exitActor in actorMap.Values)
            {
                // Marks whoever holds the target slot as Hidden, because that slot's controller is
                // reused for the incoming actor. If the moving actor already stands there, it is
                // marked Hidden too, so the hide step below is skipped and it is reloaded in
                // place.
                if (exitActor.position == position)
                {
                    exitActor.position = Character.Position.Hidden;
                }
            }

            Actor actor = actorMap[no];

            // 非表示状態にする
            if (actor.position != Character.Position.Hidden)
            {
                // Blanks the slot the actor leaves so that the character does not show in two
                // places.
                StoryCharacterController exitCharacterController = FindCharacterController(actor.position);
                exitCharacterController.SetDisplay(false);
            }

            // 移動
            actor.position = position;

            // キャラクランス設定
            StoryCharacterController characterController = FindCharacterController(actor.position);
            // A move to Hidden finds no controller, so the actor only leaves the stage and
            // callback runs at once.
            if (characterController != null)
            {
                characterController.SetDisplay(false);
                // Reloads the emote data because the slot may have held a different character
                // until now.
                characterController.SetCharacter(GetEmoteData(actor.emoteData));
                characterController.Focus(focus);
                characterController.FadeIn(callback);
            }
            else
            {
                callback();
            }
        }

        /// <summary>
        /// Highlights the actor with number no and dims every other placed actor. An unknown number
        /// dims them all, and Hidden actors are skipped.
        /// </summary>
        public void Focus(int no)
        {
            foreach (KeyValuePair<int, Actor> pair in actorMap)
            {
                StoryCharacterController characterController = FindCharacterController(pair.Value.position);
                if (characterController != null)
                {
                    if (pair.Key != no)
                    {
                        characterController.Focus(false);
                    }
                    else
                    {
                        characterController.Focus(true);
                    }
                }
            }
        }

        public StoryCharacterController FindCharacterController(Character.Position position)
        {
            if (characterControllerMap.ContainsKey(position))
            {
                return characterControllerMap[position];
            }

            return null;
        }

        /// <summary>
        /// Unknown numbers and Hidden actors are ignored without error.
        /// </summary>
        public void PlayEmotion(int no, string label)
        {
            if (!actorMap.ContainsKey(no))
            {
                return;
            }
            Actor actor = actorMap[no];

            StoryCharacterController characterController = FindCharacterController(actor.position);
            if (characterController != null)
            {
                characterController.PlayEmotion(label);
            }
        }
            
        /// <summary>
        /// Copies a Character's fields when Initialize runs; ChangePosition later updates position.
        /// </summary>
        private class Actor
        {
            public long id;
            public Character.Type type;
            public Character.Position position;
            /// <summary>
            /// Holds the emote cache key rather than the bytes, and GetEmoteData resolves it when a
            /// slot is loaded.
            /// </summary>
            public string emoteData;

            public Actor(Character character, string emoteData)
            {
                id = character.id;
                type = character.TYPE;
                position = character.POSITION;
                this.emoteData = emoteData;
            }
        }
    }
}
