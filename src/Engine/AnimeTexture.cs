/*
 * Steps a character's image through its texture's list of frames, one Update per game frame, and
 * draws the cell that the current frame names.
 */
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Engine
{
	/// <summary>
	/// アニメーションの1コマ．Indexのセルを Count フレーム表示する
	/// </summary>
	public struct AnimeFrame
	{
		public readonly int Index;
		public readonly int Count;

		public AnimeFrame(int index, int count)
		{
			Index = index;
			Count = count;
		}
	}

	/// <summary>
	/// GameTexture の Frame を順に再生するキャラクター1体分の画像
	/// </summary>
	public class AnimeTexture
	{
		GameTexture texture;
		int frame;
		int count;

		public AnimeTexture(GameTexture tex)
		{
			texture = tex;
		}

		/// <summary>
		/// With no frames, cell 0 is drawn, which matches Update doing nothing in that case.
		/// </summary>
		int Index { get { return texture.Frame.Length == 0 ? 0 : texture.Frame[frame].Index; } }

		public void Update()
		{
			if (texture.Frame.Length == 0)
			{
				return;
			}
			count++;
			// With counts {3, 2}, frame 0 shows for three Updates and frame 1 for two, then play
			// wraps to frame 0; a Count of 0 or less advances on every call.
			if (count >= texture.Frame[frame].Count)
			{
				count = 0;
				frame = (frame + 1) % texture.Frame.Length;
			}
		}

		public void Draw(Vector2 center, float angle = float.NaN, float rate = 1)
		{
			texture.Draw(center, Index, angle, rate);
		}

		public void Draw(Vector2 center, Color c, float angle = float.NaN, float rate = 1, float alpha = 1)
		{
			// alpha scales all four channels of c, so it fades the tint as well as the opacity.
			texture.Draw(center, Index, c * alpha, angle, rate);
		}
	}
}
