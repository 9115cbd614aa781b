/*
 * In Start, fetches the BasicTweenPlayer on the same object and plays it with animationContainer
 * as the play property's animation container, so that component must be on this object when Start
 * runs.
 */
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;

namespace Selririx.Moefan.Views.Effect
{
    /// <summary>
    /// 回すエフェクトの本体
    /// </summary>
    public class HaloController : SelririxMonoBehaviour
    {
        private BasicTweenPlayer player;
        public GameObject animationContainer;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            this.player = base.GetComponent<BasicTweenPlayer>();

            AbstractTweenPlayer.PlayProperty p = new AbstractTweenPlayer.PlayProperty();
            p.AnimationContainer = this.animationContainer;

            this.player.Play(p);
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
