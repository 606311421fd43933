/*
 * Fixed window size, width 640 and height 480, as compile-time constants.
 */
namespace ObdaDor.Onryo
{
	/// <summary>
	/// ウィンドウの大きさ
	/// </summary>
	public static class MainWindow
	{
		public const int WindowWidth = 640;
		public const int WindowHeight = 480;
	}
}
