/*
 * A notice window whose text is picked from MessageTable by the type's numeric value. It plays a
 * sound when it becomes active and closes on A or B.
 */
using Masa.Util;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Engine.Status
{
	/// <summary>
	/// お知らせ
	/// </summary>
	public class NotificationWindow : StatusWindowBase
	{
		/// <summary>
		/// 表示するテキスト
		/// </summary>
		string text;

		/// <summary>
		/// お知らせのタイプ
		/// </summary>
		/// <param name="type"></param>
		public NotificationWindow(NotificationType type) : base(false, false)
		{
			text = MessageTable.NotificationMessages[(int)type];
		}

		public override void Update()
		{
			// Presses are ignored until Count passes 60, and Enter runs before Close.
			if (Count > 60)
			{
				// 確定判定
				if (Input.A.JustPush || Input.B.JustPush)
				{
					Enter();
					Close();
				}
			}
			base.Update();
		}

		public override void OnActive()
		{
			base.OnActive();

			@_.Audio.Play(SoundEffect.Unlock);
		}

		public override void Draw()
		{
			base.Draw();

			@_.Font.DrawString(
				FontType.Middle,
				text,
				new Vector2(30, 30),
				Color.White);
		}
	}
}
