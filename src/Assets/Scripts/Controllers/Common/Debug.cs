/*
 * Passes screen-side log messages straight through to Unity's own log.
 */
namespace Selririx.Moefan.Controllers.Common
{
	/// <summary>
	/// 画面まわりの動作ログ（UnityEngine.Debug に書く）
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			UnityEngine.Debug.Log(message);
		}
	}
}
