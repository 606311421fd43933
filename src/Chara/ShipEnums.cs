/*
 * Shot enums: AttackState names three attack states, ShotType lists shot kinds, and ShotAttribute
 * is a bit set.
 */
using System;
using ObdaDor.Onryo.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Masa.Util.Input;
using Masa.Util;
using ObdaDor.Onryo.Engine.Graphic;

namespace ObdaDor.Onryo.Chara
{
	public enum AttackState
	{
		Wait,
		Weak,
		Strong,
	}
	
	/// <summary>
	/// Values are single bits so they combine: Pierce | Once is 5, and Normal (0) means none.
	/// </summary>
	[Flags]
	public enum ShotAttribute
	{
		Normal,
		/// <summary>
		/// 貫通
		/// </summary>
		Pierce = 1,
		/// <summary>
		/// 対弾
		/// </summary>
		AntiBullet = 2,
		/// <summary>
		/// 一度限り
		/// </summary>
		Once = 4,
	}

	public enum ShotType
	{
		M_Weak,
		M_Strong,
		M_Strong_N,
		M_Bom,
		N_Weak,
		Z_Weak,
		Z_Strong,
		Z_Near,
	}
}
