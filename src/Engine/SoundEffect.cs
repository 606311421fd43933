/*
 * Sound effect and music track identifiers; Enemy picks the Destroy entries by level, and No is
 * the zero value.
 */
using System.Timers;

namespace ObdaDor.Onryo.Engine
{
	public enum SoundEffect
	{
		No,
		Logo,
		DestroyZako,
		DestroySmall,
		DestroyMiddle,
		DestroyHuge,
		DestroyBoss,
		DestroyBossMode,
		HitNear,
		Damage,
		HitMasakadoWeak,
		HitMasakadoStrong,
		HitNanashiWeak,
		HitNanashiStrong,
		MenuEnter,
		MenuCancell,
		Unlock,
	}

	public enum BGMList
	{
		Title,
		Stage1,
		Stage2,
		Stage3,
		Stage4,
		Stage4Final,
		End,
	}
}
