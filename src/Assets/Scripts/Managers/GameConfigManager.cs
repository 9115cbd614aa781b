/*
 * Holds the current game settings, loaded through GameConfigDao in Awake. It hands out a new
 * default GameConfig while none is loaded, and it writes changes by saving and then reloading, so
 * the held value is what Load returns after each save.
 */
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Managers
{
	public class GameConfigManager : Selririx.Framework.ApplicationSelririxMonoBehaviour<GameConfigManager>
	{
		private GameConfigDao gameConfigDao;
		private Option<GameConfig> gameConfig = new None<GameConfig>();
		private static object lockObject = new object ();

		public GameConfig CurrentGameConfig {
			get { return gameConfig.GetOrElse (new GameConfig ()); }
		}

		void Awake(){
			gameConfigDao = new GameConfigDao ();
			gameConfig = gameConfigDao.Load ();
		}

		public void SaveVolume(float volumeBGM, float volumeSE, float volumeVoice){
			// When nothing is loaded, this is a new GameConfig, so the volumes are set on defaults
			// and saved as the first stored config.
			var config = CurrentGameConfig;
			config.VolumeBGM = volumeBGM;
			config.VolumeSE = volumeSE;
			config.VolumeVoice = volumeVoice;
			Renew (config);
		}

		public void Renew(GameConfig gameConfig) {
			// The lock is static, so a save and its reload never interleave with another Renew
			// call on any instance.
			lock (lockObject) {
				gameConfigDao.Save (gameConfig);
				this.gameConfig = gameConfigDao.Load ();
			}
		}
	}
}
