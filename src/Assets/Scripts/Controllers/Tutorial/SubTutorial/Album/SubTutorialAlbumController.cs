/*
 * Runs the album sub-tutorial with every EmotePlayer object moved out of the way. Their x is
 * shifted by the hidden offset before the talk, then shifted back by the opposite amount after
 * finishedAlbum has been saved.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Album
{
    public class SubTutorialAlbumController : SubTutorialSimpleController
    {
        readonly float EmoteHiddenLocalPositionX = -200.0f;

        public void StartSubTutorial() {
            var emotes = GetEmotes();
            SetEmotesLocalPositionX(emotes, EmoteHiddenLocalPositionX);
            StartSubTutorial("SubTutorial/Album/sub_tutorial_album_01",
                             s => {
                                 s.finishedAlbum = true;
                                 return s;
                             },
                             () => DoSetEmotesLocalPositionX(emotes, -1 * EmoteHiddenLocalPositionX));
        }

        List<GameObject> GetEmotes() {
            return FindObjectsOfType<EmotePlayer>().
                Select(emotePlayer => emotePlayer.gameObject).ToList();
        }

        /// <summary>
        /// Adds x to the current local x instead of setting it: an x of 50 becomes -150 with the
        /// hidden offset and returns to 50 with its negation.
        /// </summary>
        void SetEmotesLocalPositionX(List<GameObject> emotes, float x) {
            emotes.ForEach(emote => {
                var localPosition = emote.transform.localPosition;
                localPosition.x += x;
                emote.transform.localPosition = localPosition;
            });
        }

        IEnumerator DoSetEmotesLocalPositionX(List<GameObject> emotes, float x) {
            SetEmotesLocalPositionX(emotes, x);
            yield return null;
        }
    }
}
