namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// ジングル（値は MON_MEXX_fix の番号）
	/// </summary>
	public enum MEKey
	{
		/// <summary>
		/// Values are the jingle resource numbers, so renumbering changes which jingle plays.
		/// </summary>
		GachaFinish = 1,
		GachaFinishForSuperRare = 2,
		EvolveFinish = 3,
		DateFinish = 4,
	}
}
