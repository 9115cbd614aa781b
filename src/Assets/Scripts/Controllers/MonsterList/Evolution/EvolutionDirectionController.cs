/*
 * Sets up the evolution scene: it picks a background sprite from the before monster's element and
 * hands both monster states to the studio controller, which also runs the render step. Initialize
 * must come before Render.
 */
using System;
using System.ComponentModel;
using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList.Evolution
{

    public class EvolutionDirectionController: SelririxMonoBehaviour
    {
        public Studio2Controller studio2Controller;
        public Image backgroundImage;
        public Sprite fireBackgroundSprite;
        public Sprite waterBackgroundSprite;
        public Sprite aireBackgroundSprite;
        public Sprite earthBackgroundSprite;

        public void Initialize(WrappedUserMonster beforeUserMonster, WrappedUserMonster afterUserMonster, bool isFirst)
        {
            backgroundImage.sprite = SelectBackgroundSprite(beforeUserMonster.UserMonster.monster.GetElement());
            studio2Controller.Initialize(beforeUserMonster, afterUserMonster, isFirst);
        }

        public void Render(Action onFinish)
        {
            studio2Controller.Render(() => onFinish());
        }

        /// <summary>
        /// Maps the four supported elements to their sprites. Any other element throws
        /// InvalidEnumArgumentException, which stops Initialize before the studio controller is set
        /// up.
        /// </summary>
        private Sprite SelectBackgroundSprite(Element element)
        {
            switch (element)
            {
                case Element.Fire:
                    return fireBackgroundSprite;
                case Element.Water:
                    return waterBackgroundSprite;
                case Element.Air:
                    return aireBackgroundSprite;
                case Element.Earth:
                    return earthBackgroundSprite;
                default:
                    throw new InvalidEnumArgumentException("unsupported element");
            }
        }
    }
}
