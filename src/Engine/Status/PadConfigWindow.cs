/*
 * PadConfigWindow shows one row per bindable button plus a closing row. While a button row is
 * selected, every frame looks for a newly pressed pad button or key and stores it in the config
 * arrays for that row. Arrow keys are ignored because they drive the row selection. On the closing
 * row, A or B rebuilds the live input configuration from those arrays and closes the window. Both
 * detectors remember what was held on the last call, so a held input counts only once.
 */
using System;
using System.Linq;
using Masa.Util;
using ObdaDor.Onryo.Engine.Status;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ObdaDor.Onryo.Engine.Status
{
	class PadConfigWindow : StatusWindowBase
	{
		private LinearSelecter selecter;

		private int[] buttons;

		private int[] keys;

		/// <summary>
		/// One row per button; the selecter gets one more row, at index ButtonNum, for closing.
		/// </summary>
		readonly int ButtonNum = 5; 

		private Keys[] lastPushedKey;

		private int[] lastPushedButtons = new int[0];

		public PadConfigWindow()
			: base(false, true)
		{
			selecter = new LinearSelecter(Title.Input, ButtonNum + 1, 60, Masa.Util.SelectDirection.Vertical);
			// These are the config's own arrays, so writes in SetButton change the config
			// directly.
			buttons = _.Config.PadButtons;
			keys = _.Config.KeyButtons;
			lastPushedKey = new Keys[] { };
			// Keys and pad buttons already held on opening are recorded so they aren't taken as new input.
			GetPushedKey();
			GetPushedButton();
		}

		public override void Update()
		{
			base.Update();
			selecter.Update();
			// Any row except the last listens for new bindings.
			if (IsAcceptInput() && selecter.Index != ButtonNum) SetButton(selecter.Index);
			if (selecter.Index == ButtonNum && IsAcceptInput())
			{
				if (Input.A.JustPush || Input.B.JustPush)
				{
					// Bindings reach the live input only here, on leaving the window.
					_.Input.PadConfig = _.Config.GetPadConfig();
					_.Input.KeyConfig = _.Config.GetKeyboardConfig();
					Close();
					Enter();
				}
			}
		}

		private void SetButton(int index)
		{
			int button =  GetPushedButton();
			if (button != -1)
			{
				buttons[index] = button;
				Enter();
			}
			int key = GetPushedKey();
			if (key != -1)
			{
				keys[index] = key;
				Enter();
			}
		}

		public override void Draw()
		{
			base.Draw();
			int i = 0;
			Func<int, Color> c = (it) => TitleEngine.SelectionColor(selecter.Index == it, true);
			for (i = 0; i < buttons.Length; ++i)
			{
				DrawString(ConfigWindow.ButtonNames[i] + " Pad:" + buttons[i].ToString() +" Key:" + Masa.Util.Input.KeyBoard.KeyToString((Keys)keys[i]), i, c(i));
			}
			// After the loop i equals buttons.Length, so this labels the closing row.
			DrawString(ConfigWindow.ButtonNames[i], i, c(i));
			DrawArrow();
			Title.DrawInformationText(this);
		}

		private void DrawString(string text, int line, Color color)
		{
			_.Font.DrawString(FontType.Config, text, new Vector2(30, 30 * line + 10), color);
		}

		/// <summary>
		/// Gathers held button indices from every pad into one list; pads holding 0 and 3, and 3,
		/// give [0, 3, 3]. The first index absent from the previous list is returned, and the list
		/// is saved either way. Only the index is kept, not which pad pressed it.
		/// </summary>
		private int GetPushedButton()
		{
			var pressedButtons = _.Input.GamePads().Select((p) => p.State.GetButtons().Select
				((b, i) => b ? i : -1).Where((i) => i != -1).ToArray()).SelectMany((a) => a).ToArray();

			var newButtons = pressedButtons.Except(lastPushedButtons).ToArray();
			if (newButtons.Any())
			{
				lastPushedButtons = pressedButtons;
				return newButtons.First();
			}
			else
			{
				lastPushedButtons = pressedButtons;
				return -1;
			}

		}

		private int GetPushedKey()
		{
			// Arrows are removed so moving between rows can't bind them.
			Keys[] arrows = new Keys[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right};
			var pressedKeys = Keyboard.GetState().GetPressedKeys().Where((k) => !arrows.Contains(k)).ToArray();
			var newkeys = pressedKeys.Except(this.lastPushedKey).ToArray();
			// Saved before the check, so a key held across frames is reported only on its first
			// frame.
			lastPushedKey = pressedKeys;
			if (newkeys.Any())
				return (int)newkeys.First();
			else
				return -1;
		}
	}
}
