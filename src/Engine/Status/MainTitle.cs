/*
 * Shows the main title menu, pairing each menu texture with the window it opens. It handles
 * confirm, back, and an idle timer that starts the demo. Every update copies the menu index to the
 * title engine. A count of selected frames kept for each item drives the pulse drawn on the
 * highlighted item.
 */
using System;
using System.Linq;
using Masa.Util;
using Masa.Util.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Status
{
	public class MainTitle : StatusWindowBase
	{
		ItemSelecter<Texture2D, Action> MainMenu;

		int[] ItemSelectedTime;

		private bool MappoEnable { get { return _.History.MappoUnlock.IsOpened; } }

		int demoCount;

		public MainTitle(int index)
			: base(true, false)
		{
			// Actions and texts are zipped by position, so both lists must keep the same order.
			// Index 5 is the mappo entry, which is checked against the unlock, and index 6 is
			// start, the default cursor.
			var actions = new Action[] {
				Close,
				() => Title.Add(new ConfigWindow()),
				() => Title.Add(new ReplaySelectWindow()),
				() => Title.Add(new ScoreResultWindow()),
				() => Title.Add(new PracticeWindow()),
				() => Title.Add(new ShipSelect(Difficulty.Extreme)),
				() => Title.Add(new ShipSelect(Difficulty.Normal)),
			};
			var texts = new string[] { "exit", "config", "replay", "result", "practice", "mappo", "start" };

			MainMenu = new ItemSelecter<Texture2D, Action>(Input, texts.Select(s => _.Texture.Title[s])
				.Zip(actions, (t, a) => new Tuple<Texture2D, Action>(t, a)), TitleEngine.InputLoopTime, TitleEngine.InputLoopBeginTime, SelectDirection.Vertical);
			MainMenu.Index = index;
			ItemSelectedTime = Enumerable.Repeat(0, MainMenu.OptionCount).ToArray();
		}

		public MainTitle()
			: this(6)
		{

		}

		public override void Update()
		{
			base.Update();
			MainMenu.Update();
			Title.MainIndex = MainMenu.Index;
			// デモモード
			if(DemoPlayer.BreakInput())
			{
				demoCount = 0;
			}
			demoCount++;
			// After 60 * 30 = 1800 updates with no input, the demo starts.
			if(demoCount > 60 * 30)
			{
				_.Engine.BeginDemo();
			}
			if (IsAcceptInput())
			{
				if (Input.A.JustPush)
				{
					// Confirming mappo while it is locked calls Cancell instead of running the
					// entry's action.
					if (MainMenu.Index == 5 && !MappoEnable) Cancell();
					else
					{
						MainMenu.SelectedItem.Item2();
						Enter();
					}
				}
				else if (Input.B.JustPush)
				{
					// Back on exit leaves the title. From any other item it only moves the cursor
					// to exit.
					if (MainMenu.Index == 0)
					{
						_.Title.Back();
						Cancell();
					}
					else
						MainMenu.Index = 0;
				}
			}
			ItemSelectedTime[MainMenu.Index]++;
		}

		public override void Draw()
		{
			base.Draw();
			Title.DrawEffect();
			foreach (var v in MainMenu.EnumrateKeys().Select((item, index) => new { item, index }))
			{
				// The selected item stands out to the right and pulses with the time it has been
				// selected; a locked mappo entry is drawn dimmed.
				bool active = v.index != 5 || MappoEnable;
				float x = v.item.Selected ? 60 : 40;
				Color col = TitleEngine.SelectionColor(v.item.Selected, active);
				if (v.item.Selected) col *= MathUtil.Vibrate(ItemSelectedTime[v.index], 60, 0.2f) + 0.8f;
				// Rows are 40 pixels apart starting at y = 140, so start (index 6) is drawn at y =
				// 380.
				_.Sprite.Draw(v.item.Item, new Vector2(x, 140 + v.index * 40), col);
			}
			DrawArrow();
			Title.DrawInformationText(this);
		}
	}
}
