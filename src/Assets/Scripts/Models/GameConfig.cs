/*
 * Holds three audio volumes, each clamped into the VolumeMin to VolumeMax range on every set.
 */
namespace Selririx.Moefan.Models
{
	public class GameConfig
	{
		public readonly float VolumeMin = 0;
		public readonly float VolumeMax = 1;

		private float volumeBGM = 1;
		private float volumeSE = 1;
		private float volumeVoice = 1;

		public float VolumeBGM {
			get {
				return volumeBGM;
			}
			set {
				volumeBGM = NormalizeVolume( value );
			}
		}

		public float VolumeSE {
			get {
				return volumeSE;
			}
			set {
				volumeSE = NormalizeVolume( value );
			}
		}

		public float VolumeVoice {
			get {
				return volumeVoice;
			}
			set {
				volumeVoice = NormalizeVolume( value );
			}
		}
			
		private float NormalizeVolume( float volume )
		{
			// Example: 1.5 becomes 1, -0.2 becomes 0, and in-range values are kept.
			return UnityEngine.Mathf.Max( VolumeMin, UnityEngine.Mathf.Min( volume, VolumeMax ) );
		}
	}
}
