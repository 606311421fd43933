using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Chara;

namespace ObdaDor.Onryo.Engine
{
	/// <summary>
	/// 敵のマネージャ
	/// </summary>
	public class EnemyManager : CharaManager<Enemy>
	{
		/// <summary>
		/// ボスキャラ
		/// </summary>
		public Boss Boss;

		/// <summary>
		/// ボスキャラがいるか
		/// </summary>
		public bool IsBossExist
		{
			get
			{
				// Boss is created in the constructor, so it is never null here.
				return Boss.Existance;
			}
		}

		public EnemyManager()
			: base(128)
		{
			// Index records each slot's position in the pool; Resize reassigns it after the pool
			// grows.
			for (int i = 0; i < Length; i++)
			{
				Chara[i].Index = i;
			}

			Boss = new Boss();
		}

		/// <summary>
		/// 有効な敵キャラ一覧
		/// </summary>
		/// <returns></returns>
		public IEnumerable<EnemyBase> ActiveAllEnemy()
		{
			for (int i = 0; i < Length; i++)
			{
				if (Chara[i].Existance)
				{
					// The boss is yielded after all regular enemies.
					yield return Chara[i];
				}
			}

			if (Boss.Existance)
			{
				yield return Boss;
			}
		}

		/// <summary>
		/// 敵をセットする
		/// nameには処理名
		/// flagには指定点順番(-1):指定しない
		/// </summary>
		/// <param name="name"></param>
		/// <param name="flag"></param>
		public Enemy Set(string name, float x, float y, int flag = -1, float a0 = 0, float a1 = 0, float a2 = 0)
		{
			return SetLoop(e => e.Set(name, x, y, a0, a1, a2, flag));
		}

		/// <summary>
		/// 子敵機をセットする
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="a0"></param>
		/// <param name="a1"></param>
		/// <param name="a2"></param>
		public Enemy SetChild(EnemyBase parent, string name, float x, float y, float a0, float a1, float a2)
		{
			return SetLoop(e => e.SetAsChild(parent, name, x, y, a0, a1, a2));
		}

		/// <summary>
		/// ボスの身体パーツをセットする
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="a0"></param>
		public Enemy SetBody(Boss parent, string name, float a0)
		{
			return SetLoop(e => e.SetAsBody(parent, name, a0));
		}

		Enemy SetLoop(Action<Enemy> act)
		{
			for (int i = 0; i < Length; i++)
			{
				// 外部Setと同フレーム参照の二重副作用を防ぐ
				if (!Chara[i].Existance && !Chara[i].Used)
				{
					act(Chara[i]);
					return Chara[i];
				}
			}

			// When every slot is taken, CharaOver handles the overflow and SetLoop is retried; the
			// manager starts with 128 slots.
			return CharaOver(() => SetLoop(act));
		}

		/// <summary>
		/// ボスをセットする
		/// </summary>
		/// <param name="name"></param>
		public void SetBoss(string name)
		{
			Boss.Set(name);
		}

		/// <summary>
		/// 命中判定を行う
		/// </summary>
		public void CheckShot()
		{
			foreach (Enemy item in Chara)
			{
				if (item.Existance)
				{
					item.CheckShot();
				}
			}

			if (Boss.Existance)
			{
				Boss.CheckShot();
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		public override void Draw()
		{
			// The boss is drawn before regular enemies, so they appear above it.
			if (Boss.Existance)
			{
				Boss.Draw();
			}
			base.Draw();
		}

		/// <summary>
		/// ランク値描画
		/// </summary>
		public void DrawRank()
		{
			foreach (var item in ActiveAllEnemy())
			{
				item.DrawRank();
			}
		}

		/// <summary>
		/// ボスの状態バーを描画
		/// </summary>
		public void DrawState()
		{
			if (Boss.Existance)
			{
				Boss.DrawState();
			}
		}

		/// <summary>
		/// アップデート
		/// </summary>
		public override void Update()
		{
			// Regular enemies update before the boss each frame.
			base.Update();

			if (Boss.Existance)
			{
				Boss.Update();
			}
		}

		protected override void Resize(int count)
		{
			base.Resize(count);
			for (int i = 0; i < Length; i++)
			{
				Chara[i].Index = i;
			}
		}
	}
}
