/*
 * Models a story scene as data: a Setting with a background id and the characters on stage, and a
 * Scenario that is an ordered array of commands. Character and Command keep their kind, and a
 * character its position, as strings. TYPE and POSITION properties parse those strings on every
 * read and throw InvalidOperationException when a string does not match. The typed constructors
 * store enum names with ToString, so values built in code round-trip through those properties.
 */
using System;
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class Story
    {
        public Setting setting;
        public Scenario scenario;

        /// <summary>
        /// The parameterless constructors leave every field at its default, so a Story made this
        /// way has null setting and scenario until they are assigned.
        /// </summary>
        public Story() { }

        public Story(Setting setting, Scenario scenario)
        {
            this.setting = setting;
            this.scenario = scenario;
        }

        public class Setting
        {
            /// <summary>背景ID</summary>
            public long backgroundId;
            /// <summary>キャラクターセット</summary>
            public Character[] characters;

            public Setting() { }

            public Setting(long backgroundId, Character[] characters)
            {
                this.backgroundId = backgroundId;
                this.characters = characters;
            }
        }

        public class Character
        {
            public long id;
            public string name;
            public string type;
            public string position;

            public enum Type
            {
                /// <summary>NPC</summary>
                NPC,
                /// <summary>モンスター</summary>
                Monster,
            }

            /// <summary>
            /// GetPosition maps names by hand, so it must be extended whenever a member is added
            /// here; otherwise the new name throws when read back.
            /// </summary>
            public enum Position
            {
                Left,
                Center,
                Right,
                /// <summary>画面外（非表示）</summary>
                Hidden,
            }

            /// <summary>
            /// Reads TYPE, so this throws rather than returning false when type is neither NPC nor
            /// Monster.
            /// </summary>
            public bool IsNPC()
            {
                return TYPE == Type.NPC;
            }
            
            /// <summary>
            /// Matches only the exact, case-sensitive strings "NPC" and "Monster"; null or any
            /// other spelling throws InvalidOperationException.
            /// </summary>
            public Type TYPE
            {
                get
                {
                    switch (type)
                    {
                        case "NPC": return Type.NPC;
                        case "Monster": return Type.Monster;
                    }
                    throw new InvalidOperationException();
                }
            }

            public Position POSITION
            {
                get
                {
                    return GetPosition(position);
                }
            }

            /// <summary>
            /// Static so callers can convert a raw position string without a Character. It accepts
            /// only the four exact member names and throws InvalidOperationException for anything
            /// else, null included.
            /// </summary>
            public static Position GetPosition(string position)
            {
                switch (position)
                {
                    case "Left": return Position.Left;
                    case "Center": return Position.Center;
                    case "Right": return Position.Right;
                    case "Hidden": return Position.Hidden;
                }
                throw new InvalidOperationException();                
            }

            public Character() { }

            /// <summary>
            /// Enum arguments are kept as their names: Position.Hidden becomes "Hidden", which
            /// GetPosition maps back to the same member.
            /// </summary>
            public Character(long id, string name, Character.Type type, Character.Position position)
            {
                this.id = id;
                this.name = name;
                this.type = type.ToString();
                this.position = position.ToString();
            }
        }

        public class Scenario
        {
            /// <summary>
            /// Commands are held in the order given; this class does not reorder them by no.
            /// </summary>
            public Command[] commands;

            public Scenario() { }

            public Scenario(Command[] commands)
            {
                this.commands = commands;
            }
        }

        public class Command
        {
            public string type;
            public int no;
            public string value;
            public string tag;
            public float r;
            public float g;
            public float b;

            public enum Type
            {
                /// <summary>会話</summary>
                Talk,
                /// <summary>感情</summary>
                Emote,
                /// <summary>位置変更</summary>
                ChangePosition,
                /// <summary>位置変更(フォーカスなし)</summary>
                ChangePositionWithoutFocus,
                /// <summary>ボイス</summary>
                Voice,
                /// <summary>SE</summary>
                SE,
                /// <summary>アニメーション再生</summary>
                Animation,
                /// <summary>会話ウィンドウ移動</summary>
                MoveTalkWindow,
                /// <summary>画面の色変更</summary>
                SetBackgroundColor,
                /// <summary>会話ウィンドウ回転</summary>
                TurnTalkWindow,
                /// <summary>スキップボタン回転</summary>
                TurnSkipButton,
                /// <summary>ウェイト</summary>
                Wait,
                /// <summary>画面に被せるフィルターの色変更</summary>
                SetScreenColor,
                /// <summary>画面に一括でフィルターをかける</summary>
                FadeInScreen,
                /// <summary>フィルターアウト</summary>
                FadeOutScreen,
                /// <summary>背景変更</summary>
                SetBackground,
                /// <summary>振動（インパクト用）</summary>
                ImpactShake,
                /// <summary>振動開始</summary>
                BeginShake,
                /// <summary>振動終了</summary>
                EndShake,
                /// <summary>BGM再生</summary>
                SetBGM,
                /// <summary>BGM停止</summary>
                StopBGM,
            }

            public Command() { }

            /// <summary>
            /// type is stored as the enum name, so TYPE returns the same member that was passed in.
            /// </summary>
            public Command(Type type, int no, string value, string tag, float r, float g, float b)
            {
                this.type = type.ToString();
                this.no = no;
                this.value = value;
                this.tag = tag;
                this.r = r;
                this.g = g;
                this.b = b;
            }

            /// <summary>
            /// Unlike Character.TYPE, this parses through Enum&lt;Type&gt;.ParseOption and turns a
            /// failed parse into InvalidOperationException via GetOrException. Adding a member to
            /// Command.Type therefore needs no extra case here.
            /// </summary>
            public Type TYPE
            {
                get
                {
                    return Enum<Type>.ParseOption(type, true).GetOrException(new InvalidOperationException());
                }
            }
        }
    }

}
