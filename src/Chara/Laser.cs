/*
 * A laser is a trail of up to 64 points. Each Update shifts every point one slot toward the tail
 * and moves the head by Velocity, so the body follows the path the head took. The points feed
 * chain-circle collision and, through SetVertex, a vertex list shared by all lasers, with two
 * vertices per point.
 */
using System;
using Masa.ScriptEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Chara
{
	public class Laser : BulletBase
	{
		public const int VertexMax = 64;

		Vector2[] Vertex;
		int count; //寿命(テクスチャ移動)
		int length;
		Color color;

		[ScriptMember("width")]
		float Width {
			get; set;
		}

		[ScriptMember("length")]
		float Length {
			get {
				return length;
			}
			set {
				if (value > VertexMax) {
					throw new Exception("レーザーが長すぎる");
				}
				length = (int)value;
			}
		}

		[ScriptMember("red")]
		float Red {
			set { color.R = (byte)value; }
		}

		[ScriptMember("green")]
		float Green {
			set { color.G = (byte)value; }
		}

		[ScriptMember("blue")]
		float Blue {
			set { color.B = (byte)value; }
		}

		int GetIndex(int i) {
			return Masa.Util.MathUtil.PositiveMod(i, VertexMax);
		}

		public Laser() {
			Existance = false;
			Vertex = new Vector2[VertexMax + 1];
		}

		public void Set(Vector2 pos, float vx, float vy, EnemyBase parent, string script, float a0, float a1) {
			Args[0] = a0;
			Args[1] = a1;
			Position = pos;
			count = 0;
			Set(vx, vy, parent);
			OverDelete = true;
			color = Color.Red;
			SetScript(script);
			// Every slot starts at the spawn point, so the trail unfolds as the head moves.
			for (int i = 0; i < Vertex.Length; i++) {
				Vertex[i] = Position;
			}
			Collision.SetAsChainCircle(Width, Vertex, length);
		}

		public override void Update() {
			base.Update();
			count++;
			// Example with length 3: points a, b, c become b, c, c plus Velocity.
			for (int i = 0; i < length - 1; i++) {
				Vertex[i] = Vertex[i + 1];
			}
			Vertex[length - 1] += Velocity;
			Collision.SetChainCirclePosition(Vertex, length);//座標更新
			Position = Vertex[length - 1];
		}

		public override bool CheckOverWindow() {
			// Tests the tail, so the laser is removed only after its last point leaves the field
			// by more than twice Width.
			Vector2 tail = Vertex[0];
			return (tail.X - Width * 2 > _.STG.Field.RealField.Right ||
				tail.X + Width * 2 < 0 ||
				tail.Y - Width * 2 > _.STG.Field.RealField.Bottom ||
				tail.Y + Width * 2 < 0);
		}

		public int SetVertex(VertexPositionColorTexture[] vertices, int from) {
			//１つの頂点につき２頂点使う。(fromは、Laserを使う場合全弾共有)
			for (int i = 0; i < length; i++) {
				int ind1 = from + i * 2;
				int ind2 = from + i * 2 + 1;
				//光の強さはすべての点で一緒
				vertices[ind1].Color = color;
				vertices[ind2].Color = color;
				//テクスチャを寿命に合わせて流す
				float texY = (float)(-i / 16.0 - count / 320.0);
				vertices[ind1].TextureCoordinate.Y = texY;
				vertices[ind2].TextureCoordinate.Y = texY;
				//レーザーの繰り出し方向に合わせ法線ベクトルを取得
				Vector2 dir;
				if (i == length - 1 && i > 0) {
					// The last point uses the previous segment, since no point follows it; a single
					// point uses the spare slot after it.
					dir = Vector2.Normalize(Vertex[i] - Vertex[i - 1]);
				} else {
					dir = Vector2.Normalize(Vertex[i + 1] - Vertex[i]);
				}
				//レーザー単体の誤差対策.
				if (float.IsNaN(dir.X)) {
					dir = new Vector2(0, Width);
				} else {
					dir *= Width;
				}

				// The two vertices sit Width either side of the point, perpendicular to dir: with
				// dir (1, 0) and Width 4, they are 4 above and 4 below.
				vertices[ind1].Position.X = dir.Y + Vertex[i].X;
				vertices[ind1].Position.Y = -dir.X + Vertex[i].Y;

				vertices[ind2].Position.X = -dir.Y + Vertex[i].X;
				vertices[ind2].Position.Y = dir.X + Vertex[i].Y;
			}
			// Returns the next free index; for example, from 10 with length 5 gives 20.
			return from + length * 2;
		}

		public override void Draw() {
			//drawはshipのhitを判定する際に呼び出さない	
		}

		public override void ConvertItem() {
			Vanish();
			// Vanish first spawns effects at every point; then every third point becomes an item,
			// so length 10 gives items at points 0, 3, 6 and 9.
			for (int i = 0; i < length; i += 3) {
				Engine.Item.Set(Vertex[i].X, Vertex[i].Y);
			}
		}

		public override void Vanish() {
			base.Vanish();
			//エフェクト追加
			for (int i = 0; i < length; i++) {
				MakeEffect(Vertex[i]);
			}
		}

	}
}
