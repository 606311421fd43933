/*
 * Owns the XACT audio objects: one engine, a sound-effect and a music sound bank, one sound-effect
 * wave bank, and one wave bank slot per BGMList value that is filled the first time that track is
 * used. The current track lives in a single MusicSet. PrepareMusic replaces it and StartMusic
 * plays it. Start, Pause and Resume need a prepared track, while Stop, Halt and Finalize do
 * nothing without one. The constructor registers the instance as @_.Audio.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace ObdaDor.Onryo.Engine
{
	/// <summary>
	/// サウンドを管理する
	/// </summary>
	public class AudioManager
	{
		/// <summary>
		/// サウンドエンジン
		/// </summary>
		private AudioEngine Engine;
		/// <summary>
		/// サウンドバンク
		/// </summary>
		private SoundBank Sound;
		private SoundBank Music;
		private WaveBank se;
		/// <summary>
		/// Indexed by (int)BGMList, so the enum's values must run from zero without gaps to fit an
		/// array sized by their count.
		/// </summary>
		private WaveBank[] bgms;

		private MusicSet music;

		/// <summary>
		/// Every BGMList value that is played needs an entry here, or the lookup in MusicSet
		/// throws. Each name serves as both the cue name and the wave bank file name.
		/// </summary>
		private Dictionary<BGMList, string> BGMTitle;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AudioManager()
		{
			@_.Audio = this;

			this.Engine = new AudioEngine("data\\sound\\sound.xgs");

			this.Sound = new SoundBank(this.Engine, "data\\sound\\sound.xsb");
			this.Music = new SoundBank(this.Engine, "data\\sound\\bgm.xsb");
			this.se = new WaveBank(this.Engine, "data\\sound\\se.xwb");
			
			this.bgms = new WaveBank[Enum.GetValues(typeof(BGMList)).Length];
			this.BGMTitle = new Dictionary<BGMList, string>();
			this.BGMTitle.Add(BGMList.Stage1, "stage1");
			this.BGMTitle.Add(BGMList.Title, "title");
			this.BGMTitle.Add(BGMList.Stage2, "stage2");
			this.BGMTitle.Add(BGMList.Stage3, "stage3");
			this.BGMTitle.Add(BGMList.Stage4, "stage4");
			this.BGMTitle.Add(BGMList.Stage4Final, "stage4final");
			this.BGMTitle.Add(BGMList.End, "ending");

			this.SetVolume();
		}

		public void SetVolume()
		{
			// Config volumes are treated as 0 to 100 and scaled to 0 to 1, so 75 becomes 0.75.
			// Music uses the BGM volume, and the Default and Destroy categories share the SE
			// volume.
			this.Engine.GetCategory("Music").SetVolume((int)@_.Config.VolumeBGM / 100f);

			var setSeVolume = new Action<string>(category =>
			{
				this.Engine.GetCategory(category).SetVolume((int)@_.Config.VolumeSE / 100f);
			});

			setSeVolume("Default");
			setSeVolume("Destroy");
		}

		private WaveBank LoadWave(string name)
		{
			return new WaveBank(this.Engine, "data\\sound\\" + name + ".xwb");
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			// The XACT engine has to be updated regularly, once per frame, so that cues advance.
			this.Engine.Update();
		}

		/// <summary>
		/// 音楽を鳴らす
		/// </summary>
		/// <param name="m">音楽</param>
		public void PlayMusic(BGMList m)
		{
			this.PrepareMusic(m);
			this.StartMusic();
		}

		/// <summary>
		/// Disposes the current track's cue before loading the next.
		/// </summary>
		public void PrepareMusic(BGMList m)
		{
			this.FinalizeMusic();

			this.music = new MusicSet(m, this);
		}

		public void StartMusic()
		{
			// Throws if no track has been prepared, because music is null then.
			this.music.Play();
		}

		public void PauseMusic()
		{
			this.music.Pause();
		}

		public void ResumeMusic()
		{
			this.music.Resume();
		}

		public void StopMusic()
		{
			if (this.music != null)
				this.music.Stop();
		}

		public void HaltMusic()
		{
			if (this.music != null)
				this.music.ForceStop();
		}

		public void FinalizeMusic()
		{
			if (this.music != null)
			{
				this.music.Dispose();
				this.music = null;
			}
		}

		private class MusicSet : IDisposable
		{
			public WaveBank Wave { get; private set; }
			public Cue Cue { get; private set; }

			public MusicSet(BGMList title, AudioManager manager)
			{
				var name = manager.BGMTitle[title];

				// Each track's wave bank is loaded once, into its slot, and kept.
				this.Wave = manager.bgms[(int)title] ?? (manager.bgms[(int)title] = manager.LoadWave(name));
				this.Cue = manager.Music.GetCue(name);
			}

			public void Dispose()
			{
				// The cue is stopped and released; the wave bank stays loaded in its slot, because a
				// sound bank keeps playing from the wave bank it first found under the track's name.
				this.Cue.Stop(AudioStopOptions.Immediate);
				this.Cue.Dispose();

				this.Cue = null;
				this.Wave = null;
			}

			public void Play()
			{
				this.Cue.Play();
			}

			public void Pause()
			{
				this.Cue.Pause();
			}

			public void Resume()
			{
				this.Cue.Resume();
			}

			public void Stop()
			{
				// AsAuthored lets the cue end the way it was authored to release, while ForceStop
				// cuts it off at once.
				this.Cue.Stop(AudioStopOptions.AsAuthored);
			}

			public void ForceStop()
			{
				this.Cue.Stop(AudioStopOptions.Immediate);
			}
		}

		/// <summary>
		/// 効果音を鳴らす
		/// </summary>
		/// <param name="s">効果音</param>
		public void Play(SoundEffect s)
		{
			// Several effects share a cue: both Nanashi hits reuse the Masakado hit cues, and
			// Unlock reuses the logo cue. A value not listed here plays nothing.
			switch (s)
			{
				case SoundEffect.DestroyZako:
					Sound.PlayCue("zako_destroy");
					break;
				case SoundEffect.DestroySmall:
					Sound.PlayCue("small_destroy");
					break;
				case SoundEffect.DestroyMiddle:
					Sound.PlayCue("middle_destroy");
					break;
				case SoundEffect.DestroyHuge:
					Sound.PlayCue("huge");
					break;
				case SoundEffect.DestroyBoss:
					Sound.PlayCue("boss_destroy");
					break;
				case SoundEffect.DestroyBossMode:
					Sound.PlayCue("boss_middle");
					break;
				case SoundEffect.HitNear:
					Sound.PlayCue("near");
					break;
				case SoundEffect.Damage:
					Sound.PlayCue("damage");
					break;
				case SoundEffect.HitMasakadoStrong:
					Sound.PlayCue("mas_str_hit");
					break;
				case SoundEffect.HitMasakadoWeak:
					Sound.PlayCue("mas_weak_hit");
					break;
				case SoundEffect.HitNanashiWeak:
					Sound.PlayCue("mas_weak_hit");
					break;
				case SoundEffect.HitNanashiStrong:
					Sound.PlayCue("mas_str_hit");
					break;
				case SoundEffect.Logo:
					Sound.PlayCue("logo");
					break;
				case SoundEffect.MenuEnter:
					Sound.PlayCue("menu_enter");
					break;
				case SoundEffect.MenuCancell:
					Sound.PlayCue("menu_cancell");
					break;
				case SoundEffect.Unlock:
					Sound.PlayCue("logo");
					break;
			}
		}
	}
}
