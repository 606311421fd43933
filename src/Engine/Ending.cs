/*
 * Plays the ending for one ship: a background texture, scenario text typed out one character every
 * 7 updates, and a staff roll that scrolls leftward. The text comes from a .dat file that
 * EncryptFiles makes from a .txt by XOR with CryptKey, and OpenCryptedFile undoes it with the same
 * XOR. Update's counter drives both the typing and the scroll.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Masa.Util;

using ObdaDor.Onryo.Engine.Status;

namespace ObdaDor.Onryo.Engine
{
	/// <summary>
	/// エンディング
	/// </summary>
	class Ending
	{
		/// <summary>
		/// 背景の色
		/// </summary>
		private readonly Color backColor = new Color(new Vector3(0.7f));

		/// <summary>
		/// パス
		/// </summary>
		const string Path = @"data/script/end/";
		
		/// <summary>
		/// 背景テクスチャ
		/// </summary>
		Texture2D texture;

		/// <summary>
		/// 文字の間隔cout
		/// </summary>
		readonly int Interval = 7;
		/// <summary>
		/// テキスト
		/// </summary>
		string text;
		/// <summary>
		/// スタッフロール
		/// </summary>
		string staff;
		/// <summary>
		/// カウンター
		/// </summary>
		int count;
		/// <summary>
		/// 全体の文字数
		/// </summary>
		readonly int TotalCharaCount;

		/// <summary>
		/// データファイルを暗号化
		/// </summary>
		public static void EncryptFiles()
		{
			// シナリオファイルリスト
			var names = new string[] { "mas", "nan", "zan" };

			// それぞれ変換
			foreach (string item in names.Select(i => Path + i))
			{
				var bytes = Encoding.UTF8.GetBytes(File.ReadAllText(item + ".txt"));
				File.WriteAllBytes(item + ".dat", bytes.Select(i => (byte)(i ^ CryptKey)).ToArray());
			}
		}

		/// <summary>
		/// 暗号化したファイルを開く
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		string OpenCryptedFile(string fileName)
		{
			var bytes = File.ReadAllBytes(fileName);

			return Encoding.UTF8.GetString(bytes.Select(i => (byte)(i ^ CryptKey)).ToArray());
		}

		/// <summary>
		/// Both directions use this byte, and XOR with the same byte twice restores the input, so
		/// changing it means the .dat files must be made again.
		/// </summary>
		static byte CryptKey = 92;

		public Ending(ShipType type)
		{
			switch (type)
			{
				case ShipType.Masakado:
					texture = @_.Texture.Game["end_mas"];
					OpenFile("mas");
					break;

				case ShipType.Nanashi:
					texture = @_.Texture.Game["end_nan"];
					OpenFile("nan");
					break;

				case ShipType.Michizane:
					texture = @_.Texture.Game["end_mit"];
					OpenFile("zan");
					break;
			}

			// type must be one of the three cases above, because text is assigned only there.
			TotalCharaCount = text.Length;

			// Reversing and then folding puts the lines back in file order, joined by five spaces,
			// so a, b, c become "a     b     c". An empty roll.txt makes Aggregate throw.
			staff = File.ReadAllLines(Path + "roll.txt").Reverse().Aggregate((joined, line) => line + "     " + joined);
		}

		/// <summary>
		/// ファイルを開く
		/// </summary>
		/// <param name="file"></param>
		private void OpenFile(string file)
		{
			text = OpenCryptedFile(Path + file + ".dat");
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		public void Update()
		{
			count++;
			if (count > 30)
			{
				if (@_.Input.ControlState.A.JustPush)
				{
					// With 100 characters the full text shows at count 700. The first press before
					// that jumps straight there, and a press after it ends the ending.
					if (count > TotalCharaCount * Interval)
					{
						@_.STG.EndEnding();
					}
					else
					{
						count = TotalCharaCount * Interval;
					}
				}
			}
		}

		/// <summary>
		/// 描画処理
		/// </summary>
		public void Draw()
		{
			@_.Sprite.Begin();

			@_.Sprite.Draw(texture, Vector2.Zero, backColor);

			@_.Font.DrawString(
				FontType.Ending,
				new string(text.Take(count / Interval).ToArray()),
				new Vector2(20, 20),
				Color.White);

			@_.Font.DrawString(
				FontType.Ending,
				staff,
				new Vector2(Math.Max(MainWindow.WindowWidth - count * 2, -2120), 430),
				Color.White);

			@_.Sprite.End();
		}
	}
}
