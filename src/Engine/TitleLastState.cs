/*
 * Holds what the title menu needs after a battle: the main menu index and the practice and replay
 * windows to show again.
 */
using ObdaDor.Onryo.Engine.Status;

namespace ObdaDor.Onryo.Engine
{
    /// <summary>
    /// バトル終了後タイトルへ遷移した際に，タイトルメニューへ渡す引数のクラスです．
    /// </summary>
	public class TitleLastState
	{
		public readonly int MainIndex;
        public readonly PracticeWindow Practice;
        public readonly ReplaySelectWindow Replay;

		public TitleLastState(int main, PracticeWindow practice, ReplaySelectWindow replay)
		{
			MainIndex = main;
			Practice = practice;
			Replay = replay;
		}
	}
}
