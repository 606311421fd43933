using System;
using ObdaDor.Onryo.Engine.Status;

namespace ObdaDor.Onryo
{
	/// <summary>
	/// 各種テーブル
	/// </summary>
	public static class Tables
	{
		/// <summary>
		/// 魂胆のデータ
		/// </summary>
		/// <param name="i">魂胆番号</param>
		/// <returns></returns>
		public static string ShipName( int i )
		{
			switch( (ShipType)i )
			{
				case ShipType.Masakado: return "Masakado";
				case ShipType.Nanashi: return "Nanashi";
				case ShipType.Michizane: return "Michizane";
				default: throw new Exception( "Unknown Ship Type" );
			}
		}

		/// <summary>
		/// 魂胆のデータ 日本語
		/// </summary>
		/// <param name="i">魂胆番号</param>
		/// <returns></returns>
		public static string ShipNameJapanese( int i )
		{
			switch( (ShipType)i )
			{
				case ShipType.Masakado: return "将門";
				case ShipType.Nanashi: return "七死";
				case ShipType.Michizane: return "道真";
				default: throw new Exception( "Unknown Ship Type" );
			}
		}

		/// <summary>
		/// 魂胆のデータ
		/// </summary>
		/// <param name="i">魂胆番号</param>
		/// <returns></returns>
		public static string ShipName( ShipType i )
		{
			// Casting back to int lets both overloads share one table.
			return ShipName( (int)i );
		}
	}
}
