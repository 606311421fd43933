/*
 * Enemy size levels; Enemy chooses death sound, effect, revenge and bullet clearing by these.
 */
using ObdaDor.Onryo.Engine;
using Microsoft.Xna.Framework;
using Masa.Util;


namespace ObdaDor.Onryo.Chara
{
	enum EnemyLevel
	{
		Zako = 0,
		Small = 1,
		Big = 2,
		Huge = 3,
		MidBoss = 11,
		Boss = 12,
		Bit = -1,
	}
}
