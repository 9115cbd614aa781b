namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// 音量を変えるスピーカーの種類
	/// </summary>
	public enum AudioSourceType
	{
		/// <summary>
		/// This selects the sources SetVolume changes. BGM covers the intro source and both loop
		/// sources.
		/// </summary>
		BGM,
		SE,
		Voice,
	}
}
