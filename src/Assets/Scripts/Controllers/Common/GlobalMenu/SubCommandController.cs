/*
 * Shows and hides a set of sub-command panels keyed by SubCommand, and handles the buttons inside
 * them. The panels come from a serialized table that maps commands to GameObjects. Start hides
 * them all, Show leaves only the chosen one active, and commands missing from the table are
 * ignored or report false. The scene buttons hide every panel and fire onClose before loading
 * their scene. The album button opens an overlay and starts the album sub-tutorial if the saved
 * status says it isn't finished.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Album;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Album;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    /// <summary>
    /// Serializable so the command-to-panel pairs can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class SubCommandTable : TableBase<SubCommand, GameObject, SubCommandPair> {}

    [Serializable]
    public class SubCommandPair : KeyAndValue<SubCommand, GameObject>
    {
        public SubCommandPair(SubCommand key, GameObject value)
            : base(key, value)
        {
        }
    }

    public class SubCommandController : Selririx.Framework.SelririxMonoBehaviour
    {
        public GameObject albumOverlayPrefab;
        public SubTutorialAlbumController subTutorialAlbumController;

        public SubCommandTable subCommandTable;

        /// <summary>
        /// Starts with an empty handler so it can be invoked with no subscribers and no null check.
        /// </summary>
        public event Action onClose = () => { };

        private void Start()
        {
            this.AllHide();
        }

        public bool IsActive(SubCommand command)
        {
            var r = this.subCommandTable.GetTable().GetValueOption(command);
            if (r.IsDefined())
            {
                var go = r.Get();
                return go.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Flips the mapped panel and returns its new active state; an unmapped command changes
        /// nothing and returns false.
        /// </summary>
        public bool Toggle(SubCommand command)
        {
            var r = this.subCommandTable.GetTable().GetValueOption(command);
            if (r.IsDefined())
            {
                var go = r.Get();
                go.SetActive(!go.activeSelf);
                return go.activeSelf;
            }
            return false;
        }

        public void Show(SubCommand command)
        {
            var r = this.subCommandTable.GetTable().GetValueOption(command);
            if (r.IsDefined())
            {
                //すべて非表示にする
                this.subCommandTable.GetList().ForEach(t => t.Value.SetActive(false));
                // Activated after the sweep so it is the only panel left visible.
                r.Get().SetActive(true);
            }
        }

        /// <summary>
        /// Hides every panel, the named one included; an unmapped command leaves all panels as they
        /// were.
        /// </summary>
        public void Hide(SubCommand command)
        {
            var r = this.subCommandTable.GetTable().GetValueOption(command);
            if (r.IsDefined())
            {
                //すべて非表示にする
                this.subCommandTable.GetList().ForEach(t => t.Value.SetActive(false));
                r.Get().SetActive(false);
            }
        }

        public void AllHide()
        {
            //すべて非表示にする
            this.subCommandTable.GetList().ForEach(t => t.Value.SetActive(false));
        }

        public void OnMonsterListButtonDown()
        {
            // Panels are hidden and listeners notified of the close before the scene load starts.
            this.AllHide();
            this.onClose();
            SceneManager.Instance.Load(SceneNames.MonsterList);
        }

        public void OnEnhancementButtonDown()
        {
            this.AllHide();
            this.onClose();
            SceneManager.Instance.Load(SceneNames.EnhancementMonster);
        }

        public void OnEvolutionButtonDown()
        {
            this.AllHide();
            this.onClose();
            SceneManager.Instance.Load(SceneNames.EvolutionMonster);
        }

        public void OnAlbumButtonDown()
        {
            GlobalMenuManager.Instance.OpenOverlay<AlbumMonsterController>(albumOverlayPrefab);
            // Loads the status, or creates a new one if none is saved, after the overlay is
            // opened; the album sub-tutorial starts only while finishedAlbum is false.
            var dao = new SubTutorialStatusDao();
            var status = dao.LoadOrNew();
            if (!status.finishedAlbum)
            {
                this.subTutorialAlbumController.StartSubTutorial();
            }
        }
    }
}
