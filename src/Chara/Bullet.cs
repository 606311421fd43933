/*
 * Bullet takes its sprite, collision radius and draw depth from a named bullet-texture entry. Each
 * frame it moves by its velocity before the base update runs. It spawns an effect whenever it
 * vanishes, including when ConvertItem turns it into an item.
 */
using Microsoft.Xna.Framework;
using Masa.Util;
using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Graphic;

namespace ObdaDor.Onryo.Chara
{
	public class Bullet : BulletBase
	{
		public int DrawZ;

		public Bullet()
		{

		}

		private void SetTexture(string name)
		{
			BulletTexture t = _.Texture.Bullet[name];
			Texture = new AnimeTexture(t.Texture);
			SetCircle(t.Radius);
			DrawZ = t.Z;
		}
		
		public void Set(float x, float y, float vx, float vy, EnemyBase parent, string name, string script)
		{
			// Set(vx, vy, parent) runs first so Velocity is filled in before the angle is derived
			// from it.
			Set(vx, vy, parent);
			Position.X = x;
			Position.Y = y;
			Angle = MathUtil.Angle(Velocity) + MathHelper.PiOver2;
			if (name == null) name = "ndl_r";
			SetTexture(name);
			SetScript(script);
			// The collision shape is moved only after the final position is known.
			Collision.Position = Position;
		}
		
		public override void Update()
		{
			Position.X += Velocity.X;
			Position.Y += Velocity.Y;
			base.Update();
		}
		
		public override void ConvertItem()
		{
			Engine.Item.Set(Position.X, Position.Y);
			Vanish();
		}
		
		public override void Vanish()
		{
			base.Vanish();
			MakeEffect(Position);
		}
		
		public override void Draw()
		{
			base.Draw();
		}
	}
}
