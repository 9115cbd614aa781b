/*
 * Looks up a saved date-finish result through the injected DAO and hands it to one of two
 * callbacks. The file also nests plain data classes for an Osawari configuration: a kind string,
 * character positions, touch rectangles for the all, face and bust areas, and the word actions for
 * entry and for touch or swipe reactions in each area. Both nested classes are only data holders
 * with no behaviour beyond the kind lookup.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services
{
    public class DateTransactionService
    {
        DateFinishResultDao dateFinishResultDao;
        
        public DateTransactionService(DateFinishResultDao dateFinishResultDao)
        {
            this.dateFinishResultDao = dateFinishResultDao;
        }

        /// <summary>
        /// Exactly one callback runs, synchronously, chosen by whether Load returns a defined
        /// Option; only the callback on the path taken is invoked, so that one must not be null.
        /// </summary>
        public void CheckUnplayedResult(Action<DateFinishResult> onExists, Action onNotExists)
        {
            Option<DateFinishResult> res = dateFinishResultDao.Load();
            if (res.IsDefined())
            {
                onExists(res.Get());
            }
            else
            {
                onNotExists();
            }
        }

        public class OsawariScene
        {
            /// <summary>
            /// 選択前か選択後か
            /// </summary>
            public enum Type
            {
                Before,
                After,
            }
        }

        public class OsawariJson
        {
            public string kind;
            public Character character;
            public Word word;

            /// <summary>
            /// 指定されたkindを enum Kindの形式に変換する。 
            /// </summary>
            public Kind GetKind()
            {
                // A null kind falls past the switch to the throw, the same as an unknown value.
                if (kind != null)
                {
                    // The match is exact and case-sensitive, so "nadenade" or "Osawari " throws
                    // InvalidOperationException rather than mapping to a Kind.
                    switch (kind)
                    {
                        case "Nadenade": return Kind.Nadenade;
                        case "Osawari": return Kind.Osawari;
                    }
                }
                throw new InvalidOperationException();
            }

            public class Character
            {
                public Position position;
                public TouchRect touchRect;
            }

            public class Position
            {
                public float zoomInMoveY;
                public float zoomUpMoveY;
            }

            public class TouchRect
            {
                /// <summary>
                /// The same three areas (all, face, bust) appear again in ReactionSetting, one
                /// reaction set per touch rectangle.
                /// </summary>
                public Rect all;
                public Rect face;
                public Rect bust;
            }

            public class Rect
            {
                public float x;
                public float y;
                public float width;
                public float height;
            }

            public class Word
            {
                public EntrySetting entry;
                public ReactionSetting reaction;
            }

            public class EntrySetting
            {
                /// <summary>
                /// Inside OsawariJson the name Action resolves to the nested Action class below,
                /// not System.Action, so these fields hold timeLine/talk/voice records.
                /// </summary>
                public Action first;
                public Action second;
                public Action third;
                public Action fourth;
            }

            public class ReactionSetting
            {
                public ReactionOperationSet all;
                public ReactionOperationSet face;
                public ReactionOperationSet bust;
            }

            public class ReactionOperationSet
            {
                public ReactionStageSet touch;
                public ReactionStageSet swipe;
            }

            public class ReactionStageSet
            {
                /// <summary>
                /// The arrays have no initializer and stay null unless assigned, so readers must
                /// expect a missing stage.
                /// </summary>
                public Action[] first;
                public Action[] second;
                public Action[] third;
            }

            public class Action
            {
                public string timeLine;
                public string talk;
                public string voice;
            }

            /// <summary>
            /// 最初の遷移のKindを表す。
            /// </summary>
            public enum Kind
            {
                Nadenade,
                Osawari,
            }

        }
    }
    
}
