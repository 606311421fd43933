/*
 * CharItem pairs a title texture with a display name and tip text. ShipSelect shows three of these
 * with the selected name highlighted, and shows the selected picture and tips below. A starts a
 * game with the selection index as the ship type, and B returns to the previous screen.
 * ErrorWindow only draws a fixed error message.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Masa.Util;
using ObdaDor.Onryo.Engine.Status;
using Microsoft.Xna.Framework.Input;

namespace ObdaDor.Onryo.Engine.Status
{
	class CharItem
	{
		public readonly Texture2D Texture;

		public readonly string Name;

		public readonly string Tips;

		public CharItem(string tex, string name, string tips)
		{
			Texture = _.Texture.Title[tex];
			Name = name;
			Tips = tips;
		}
	}

	public class ShipSelect : StatusWindowBase
	{
		private SelecterBase Selecter;
		private Difficulty mode;
		
		private CharItem[] items;

		public ShipSelect(Difficulty d)
			: base(true, false)
		{
			mode = d;
			// The order must match ShipType, because the selection index is cast to it: index 1
			// gives Nanashi.
			items = new CharItem[] {
				new CharItem("masakado", "将門", 
				"攻撃重視型\n" + "中級者向け\n\n" +
				"攻撃力:高\n攻撃範囲:狭\n移動速度:速\n霊力消費:大\n妖気上昇:大\nボム:中範囲"),
				new CharItem("nanashi", "七死", 
				"防御重視型\n" + "初心者向け\n\n" +
				"攻撃力:中\n攻撃範囲:広\n移動速度:遅\n霊力消費:微\n妖気上昇:小\nボム:なし"),
				new CharItem("michizane02", "道真", "近接重視型\n" + "上級者向け\n\n攻撃力:中\n攻撃範囲:狭\n移動速度:速\n霊力消費:中\n妖気上昇:中\nボム:全域")
			};
			// Horizontal selection over one slot per item.
			Selecter = new LinearSelecter(Input, items.Length, 30, SelectDirection.Horizontal);
		}

		public override void Update()
		{
			base.Update();
			Selecter.Update();
			if (IsAcceptInput())
			{
				if (Input.B.JustPush)
				{
					_.Title.Back();
					Cancell();
				}
				if (Input.A.JustPush)
				{
					Enter();
					// The chosen mode from construction goes into the start data with the ship.
					_.Title.StartGame(new GameStartData((ShipType)Selecter.Index, mode));
				}
			}
			
		}

		public override void Draw()
		{
			base.Draw();
			
			for (int i = 0; i < items.Length; i++)
			{
				// Names step 200 pixels from x = 60, so they sit at 60, 260 and 460.
				_.Font.DrawString(FontType.Big, items[i].Name, new Vector2(60 + i * 200, 10), TitleEngine.SelectionColor(i == Selecter.Index, true));
			}
			_.Sprite.Draw(items[Selecter.Index].Texture, new Rectangle(0, 60, 420, 420), Color.White);
			_.Font.DrawString(FontType.Middle, items[Selecter.Index].Tips, new Vector2(430, 100), Color.White);
			DrawArrow();
			
			Title.DrawInformationText(this);
		}
	}

	class ErrorWindow : StatusWindowBase
	{
		public ErrorWindow()
			: base(false, false) {}

		public override void Update()
		{
			base.Update();
		}

		public override void Draw()
		{
			base.Draw();
			_.Font.DrawString(FontType.Middle, "何かエラーが発生しました。log.txtを見るといいかもしれません。", new Vector2(10, 10), Color.White);
		}
	}
}
