/*
 * Starts the logger, then either hands off to the config tool or runs the game. If config.xml is
 * missing, it writes defaults and launches config.exe, returning on success and going on to the
 * game if the launch throws. Exceptions from the game are logged and flushed before being
 * rethrown.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ObdaDor.Onryo
{
	/// <summary>
	/// The main class.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			using (Logger log = @_.Logger = new Logger())
			{
				// ロガー初期化
				@_.Log("実行を開始しました");

				if (!File.Exists("config.xml"))
				{
					@_.Log("設定ツールを起動します");

					MessageBox.Show("設定ファイルが存在しないため、設定ツールを起動します。");
					Config.ConfigManager.MakeDefaultConfig();
					@_.Log("デフォルト設定を適用しました");

					try
					{
						System.Diagnostics.Process.Start("config.exe");
						return;
					}
					catch (Exception)
					{
						@_.Log("設定ツールの起動に失敗");
						MessageBox.Show("設定ツールの起動に失敗したため、そのままゲームを起動します");
					}
				}


				@_.Log("ゲーム本体を起動開始");
				try
				{
					using (Game game = new Game())
					{
						@_.Log("Gameインスタンスの生成に成功");
						game.Run();
						@_.Log("正常終了しました");
					}
				}
				catch (Exception ex)
				{
					@_.Log("未キャッチの例外発生");
					@_.Log(ex.ToString());
					@_.Logger.Flush();
					throw ex;
				}
			}
		}
	}
}
