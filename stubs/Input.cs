// Stands in for the input library (Masa.Util.Input): keyboard and pads read through MonoGame's
// Keyboard, GamePad and Joystick, the live and gameplay button states, and the per-frame input
// value that replays record.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

[assembly: InternalsVisibleTo("Tests")]

namespace Masa.Util.Input
{
	[Flags]
	public enum ActiveDevice
	{
		Keyboard = 1,
		Lever = 2,
		XPad = 4,
	}

	public class Button
	{
		public bool Push { get; private set; }
		public bool JustPush { get; private set; }
		public bool JustRelease { get; private set; }
		public int PushTime { get; private set; }

		internal void Set(bool push)
		{
			JustPush = push && !Push;
			JustRelease = !push && Push;
			Push = push;
			PushTime = push ? PushTime + 1 : 0;
		}
	}

	public class ControlState
	{
		// Up, Down, Left, Right, A, B, X, Y, Esc, Debug; the first eight are the gameplay buttons.
		internal const int Count = 10;
		internal const int GamePlayCount = 8;
		readonly Button[] all = Enumerable.Range(0, Count).Select(i => new Button()).ToArray();

		public Button Up { get { return all[0]; } }
		public Button Down { get { return all[1]; } }
		public Button Left { get { return all[2]; } }
		public Button Right { get { return all[3]; } }
		public Button A { get { return all[4]; } }
		public Button B { get { return all[5]; } }
		public Button X { get { return all[6]; } }
		public Button Y { get { return all[7]; } }
		public Button Esc { get { return all[8]; } }
		public Button Debug { get { return all[9]; } }
		public IEnumerable<Button> Inputs { get { return all; } }

		internal void Set(bool[] push)
		{
			for (int i = 0; i < Count; i++)
			{
				all[i].Set(push[i]);
			}
		}
	}

	// Slots: A, B, X, Y, start, Esc, Debug; a pad button number (see PadConfig.ButtonToInt), -1 = unbound.
	public class PadConfig
	{
		internal readonly int[] Slots;

		public PadConfig(int a, int b, int x, int y, int start, int esc, int debug)
		{
			Slots = new[] { a, b, x, y, start, esc, debug };
		}

		public static int ButtonToInt(Buttons button)
		{
			return Array.IndexOf(GamePadDevice.PadButtons, button);
		}
	}

	// Slots as PadConfig; each a (int)Keys, -1 = unbound.
	public class KeyboardConfig
	{
		internal readonly int[] Slots;

		public KeyboardConfig(int a, int b, int x, int y, int start, int esc, int debug)
		{
			Slots = new[] { a, b, x, y, start, esc, debug };
		}
	}

	public static class KeyBoard
	{
		public static string KeyToString(Keys key)
		{
			return key.ToString();
		}
	}

	public class PadState
	{
		internal readonly bool[] Pressed;
		// Up, Down, Left, Right.
		internal readonly bool[] Directions;

		internal PadState(bool[] pressed, bool[] directions)
		{
			Pressed = pressed;
			Directions = directions;
		}

		public IEnumerable<bool> GetButtons()
		{
			return Pressed;
		}
	}

	// One pad: a MonoGame GamePad (XPad) or a Joystick (Lever).
	public class GamePadDevice
	{
		// A pad button's number is its index here for an XPad. This is the order Linux gives an
		// XInput pad's raw buttons in, so the numbers also fit such a pad read as a lever.
		internal static readonly Buttons[] PadButtons =
		{
			Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.LeftShoulder, Buttons.RightShoulder,
			Buttons.Back, Buttons.Start, Buttons.BigButton, Buttons.LeftStick, Buttons.RightStick,
		};

		readonly int index;
		readonly bool lever;

		public PadState State { get; private set; }

		GamePadDevice(int index, bool lever)
		{
			this.index = index;
			this.lever = lever;
			State = new PadState(new bool[0], new bool[4]);
		}

		// Every pad, XPad or not, is a joystick in MonoGame.
		public static int GetPadNumber()
		{
			int n = 0;
			for (int i = 0; i <= Joystick.LastConnectedIndex; i++)
			{
				if (Joystick.GetCapabilities(i).IsConnected) n++;
			}
			return n;
		}

		internal static List<GamePadDevice> Find(ActiveDevice device)
		{
			var list = new List<GamePadDevice>();
			bool xpad = (device & ActiveDevice.XPad) != 0;
			if (xpad)
			{
				for (int i = 0; i < GamePad.MaximumGamePadCount; i++)
				{
					if (GamePad.GetCapabilities(i).IsConnected) list.Add(new GamePadDevice(i, false));
				}
			}
			if ((device & ActiveDevice.Lever) != 0)
			{
				for (int i = 0; i <= Joystick.LastConnectedIndex; i++)
				{
					// A pad already read as an XPad is left out, so its buttons count once.
					var c = Joystick.GetCapabilities(i);
					if (c.IsConnected && !(xpad && c.IsGamepad)) list.Add(new GamePadDevice(i, true));
				}
			}
			return list;
		}

		// leverDead is on a ±1000 scale of the stick's full tilt.
		internal PadState Poll(int leverDead)
		{
			if (lever)
			{
				var s = Joystick.GetState(index);
				int x = s.Axes.Length > 0 ? s.Axes[0] * 1000 / 32768 : 0;
				int y = s.Axes.Length > 1 ? s.Axes[1] * 1000 / 32768 : 0;
				var hat = s.Hats.Length > 0 ? s.Hats[0] : new JoystickHat();
				State = new PadState(s.Buttons.Select(b => b == ButtonState.Pressed).ToArray(), new[]
				{
					y < -leverDead || hat.Up == ButtonState.Pressed,
					y > leverDead || hat.Down == ButtonState.Pressed,
					x < -leverDead || hat.Left == ButtonState.Pressed,
					x > leverDead || hat.Right == ButtonState.Pressed,
				});
			}
			else
			{
				var s = GamePad.GetState(index, GamePadDeadZone.None, GamePadDeadZone.None);
				Vector2 stick = s.ThumbSticks.Left * 1000;
				State = new PadState(PadButtons.Select(b => s.IsButtonDown(b)).ToArray(), new[]
				{
					stick.Y > leverDead || s.DPad.Up == ButtonState.Pressed,
					stick.Y < -leverDead || s.DPad.Down == ButtonState.Pressed,
					stick.X < -leverDead || s.DPad.Left == ButtonState.Pressed,
					stick.X > leverDead || s.DPad.Right == ButtonState.Pressed,
				});
			}
			return State;
		}
	}

	public class InputManager
	{
		// The ControlState button each config slot drives; the start slot has none.
		static readonly int[] SlotButton = { 4, 5, 6, 7, -1, 8, 9 };
		static readonly Keys[] Arrows = { Keys.Up, Keys.Down, Keys.Left, Keys.Right };

		readonly int leverDead;
		ActiveDevice devices;
		List<GamePadDevice> pads;
		PadConfig padConfig;
		KeyboardConfig keyConfig;

		public PadConfig PadConfig { set { padConfig = value; } }
		public KeyboardConfig KeyConfig { set { keyConfig = value; } }
		public ControlState ControlState { get; private set; }
		public ControlState GamePlayControlState { get; private set; }
		// Bit i is the live Push of ControlState button i, for the eight gameplay buttons.
		public short InputValue { get; private set; }

		public InputManager(Game game, ActiveDevice device, int leverDead)
		{
			this.leverDead = leverDead;
			ControlState = new ControlState();
			GamePlayControlState = new ControlState();
			InitDevices(device);
		}

		public void InitDevices(ActiveDevice device)
		{
			devices = device;
			pads = GamePadDevice.Find(device);
		}

		public IEnumerable<GamePadDevice> GamePads()
		{
			return pads;
		}

		public void Update()
		{
			Update((devices & ActiveDevice.Keyboard) != 0 ? Keyboard.GetState() : new KeyboardState());
		}

		internal void Update(KeyboardState key)
		{
			var push = new bool[ControlState.Count];
			for (int i = 0; i < Arrows.Length; i++)
			{
				push[i] = key.IsKeyDown(Arrows[i]);
			}
			for (int s = 0; s < SlotButton.Length; s++)
			{
				if (SlotButton[s] >= 0 && keyConfig.Slots[s] >= 0) push[SlotButton[s]] |= key.IsKeyDown((Keys)keyConfig.Slots[s]);
			}
			foreach (var pad in pads)
			{
				var state = pad.Poll(leverDead);
				for (int i = 0; i < Arrows.Length; i++)
				{
					push[i] |= state.Directions[i];
				}
				for (int s = 0; s < SlotButton.Length; s++)
				{
					int b = padConfig.Slots[s];
					if (SlotButton[s] >= 0 && b >= 0 && b < state.Pressed.Length) push[SlotButton[s]] |= state.Pressed[b];
				}
			}
			ControlState.Set(push);
			int v = 0;
			for (int i = 0; i < ControlState.GamePlayCount; i++)
			{
				if (push[i]) v |= 1 << i;
			}
			InputValue = (short)v;
		}

		public void UpdateGamePlayFromValue(short value)
		{
			var push = new bool[ControlState.Count];
			for (int i = 0; i < ControlState.GamePlayCount; i++)
			{
				push[i] = (value >> i & 1) != 0;
			}
			GamePlayControlState.Set(push);
		}

		public void UpdateGamePlayFromControl()
		{
			UpdateGamePlayFromValue(InputValue);
		}
	}
}
