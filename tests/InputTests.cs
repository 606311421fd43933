/*
 * Checks the keyboard input layer by building an InputManager from the default ConfigManager,
 * feeding it one KeyboardState per frame and comparing button states. One test records the packed
 * InputValue of a live manager each frame and feeds it to a second manager. It then checks that
 * the live gameplay state matches the first eight system buttons and that the replayed gameplay
 * state matches the live one. The other tests check the default key-to-button map, and that a
 * newly assigned KeyConfig takes effect on the next Update.
 */
using System.Linq;
using Config;
using Masa.Util.Input;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
	public class InputTests
	{
		static ConfigManager DefaultConfig()
		{
			var config = new ConfigManager();
			config.SetDefault();
			return config;
		}

		// As Game.InitInput sets it up, keyboard only.
		static InputManager MakeInput(ConfigManager config)
		{
			var input = new InputManager(null, ActiveDevice.Keyboard, config.LeverDead);
			input.PadConfig = config.GetPadConfig();
			input.KeyConfig = config.GetKeyboardConfig();
			return input;
		}

		static string Show(Button b)
		{
			// Joins the four fields into one string, such as "True False False 3", so whole button
			// states can be compared with Assert.Equal.
			return b.Push + " " + b.JustPush + " " + b.JustRelease + " " + b.PushTime;
		}

		static string[] Pushed(ControlState state)
		{
			// The names stand for positions in ControlState.Inputs, so the tests depend on that
			// order; Pushed keeps the names of the buttons whose Push is set, in input order.
			var names = new[] { "Up", "Down", "Left", "Right", "A", "B", "X", "Y", "Esc", "Debug" };
			return state.Inputs.Select((b, i) => b.Push ? names[i] : null).Where(n => n != null).ToArray();
		}

		[Fact]
		public void RecordedValuesPlayBackTheLiveGamePlayStates()
		{
			var config = DefaultConfig();
			var live = MakeInput(config);
			var replay = MakeInput(config);
			// Z is down on frames 0 to 2, up on frames 3 and 4, and down again on frame 5, which
			// gives a push time of 3, a release, and a fresh push.
			var frames = new[]
			{
				new[] { Keys.Z, Keys.Left },
				new[] { Keys.Z, Keys.Left, Keys.X },
				new[] { Keys.Z, Keys.Up, Keys.C, Keys.LeftShift, Keys.Escape },
				new[] { Keys.Down, Keys.Right },
				new Keys[0],
				new[] { Keys.Z },
			};
			for (int f = 0; f < frames.Length; f++)
			{
				live.Update(new KeyboardState(frames[f]));
				// After Update alone the gameplay state has not taken frame 0 yet; it changes only
				// through UpdateGamePlayFromControl or UpdateGamePlayFromValue.
				if (f == 0) Assert.False(live.GamePlayControlState.A.Push);
				// As Replay.Update records, then plays back.
				short value = live.InputValue;
				live.UpdateGamePlayFromControl();
				replay.UpdateGamePlayFromValue(value);

				// Only the first eight buttons are compared with the system state, leaving out the
				// two that Pushed names Esc and Debug, which frame 2 presses with Escape; live and
				// replay gameplay states are still compared in full.
				var system = live.ControlState.Inputs.Take(8).Select(Show);
				Assert.Equal(system, live.GamePlayControlState.Inputs.Take(8).Select(Show));
				Assert.Equal(live.GamePlayControlState.Inputs.Select(Show), replay.GamePlayControlState.Inputs.Select(Show));
				// Z was held on frames 0, 1 and 2, so the replayed A has been pushed for 3 frames.
				if (f == 2) Assert.Equal(3, replay.GamePlayControlState.A.PushTime);
				// Z is up on frame 3, so A reports the release on that frame.
				if (f == 3) Assert.True(replay.GamePlayControlState.A.JustRelease);
			}
			// The last frame presses Z again after the empty frame 4, so A is freshly pushed.
			Assert.True(replay.GamePlayControlState.A.JustPush);
		}

		[Fact]
		public void DefaultKeysDriveTheirButtons()
		{
			var input = MakeInput(DefaultConfig());
			var expected = new[]
			{
				(Keys.Up, "Up"), (Keys.Down, "Down"), (Keys.Left, "Left"), (Keys.Right, "Right"),
				(Keys.Z, "A"), (Keys.X, "B"), (Keys.C, "X"), (Keys.LeftShift, "Y"),
				(Keys.Escape, "Esc"), (Keys.F1, "Debug"),
			};
			foreach (var (key, button) in expected)
			{
				// Each new state holds only one key, which releases the key from the previous
				// pass, so exactly one button is pushed each time.
				input.Update(new KeyboardState(key));
				Assert.Equal(new[] { button }, Pushed(input.ControlState));
			}
		}

		[Fact]
		public void ARebindTakesEffectAtOnce()
		{
			var config = DefaultConfig();
			var input = MakeInput(config);
			// As PadConfigWindow rebinds and then hands the configs over.
			config.KeyButtons[(int)ButtonType.Bomb] = (int)Keys.Space;
			// Input only sees the change once GetKeyboardConfig is called again and its result is
			// assigned.
			input.KeyConfig = config.GetKeyboardConfig();
			input.Update(new KeyboardState(Keys.Space));
			Assert.Equal(new[] { "B" }, Pushed(input.ControlState));
			input.Update(new KeyboardState(Keys.X));
			// X is no longer bound to any button, so nothing is pushed.
			Assert.Empty(Pushed(input.ControlState));
		}
	}
}
