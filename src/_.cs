/*
 * Holds the shared services that every part of the game reaches through static fields. Each field
 * is assigned by the code that creates it: Game sets Game, Config, Sprite and Input, and
 * GameEngine sets Engine. A field stays null until that code has run.
 */
using System;
using System.Runtime;
using Masa.ScriptEngine;
using ObdaDor.Onryo.Engine.Data;
using Masa.Util;
using Masa.Util.Input;
using ObdaDor.Onryo.Chara;
using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Status;
using ObdaDor.Onryo.Engine.Graphic;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ObdaDor.Onryo
{
	public static class _
	{
		public static readonly int Version = 101;

		public static Game Game;
		public static GraphicManager Graphic;
		public static GameEngine Engine;
		public static STGEngine STG;
		public static InputManager Input;
		public static SpriteBatch Sprite;
		public static TextureManager Texture;
		public static Random Random;
		public static Random EfRand;
		public static TitleEngine Title;
		public static AudioManager Audio;
		public static ModelManager Model;
		public static Config.ConfigManager Config;
		public static FontManager Font;
		public static AchievementManager Achievements;
		public static TwitterManager Twitter;
		public static Logger Logger;
		public static PlayHistoryManager History;

		/// <summary>
		/// Reads the running STG engine, so it can only be used while STG is set.
		/// </summary>
		public static Difficulty Difficulty { get { return STG.Difficulty; } }

		/// <summary>
		/// Extension that draws the texture at (x, y) with a white tint, using the shared Sprite
		/// batch, which must already be begun.
		/// </summary>
		public static void Draw(this Texture2D tex,float x,float y)
		{
			Sprite.Draw(tex,new Vector2(x,y),Color.White);
		}

		/// <summary>
		/// Logger must be assigned before the first call.
		/// </summary>
		public static void Log(string txt)
		{
			Logger.Write(txt);
		}
	}
}
