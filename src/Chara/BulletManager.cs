/*
 * Holds a pool of 2048 bullets, puts each new one in the first free slot, and draws the live ones
 * layer by layer. The names of the bullet texture files are read from disk once, when the class is
 * first used.
 */
using System.IO;
using System.Linq;

namespace ObdaDor.Onryo.Chara
{
	public class BulletManager : BulletManagerBase<Bullet>
	{
		public BulletManager()
			: base(2048)
		{
		}
		public void Set(float x, float y, float vx, float vy, EnemyBase parent, string name, string script)
		{
			GetUnusedFirstItem().Set(x, y, vx, vy, parent, name, script);
		}

		public override void Clear()
		{
			base.Clear();
		}

		public static string[] GetBulletTextureNameTable()
		{
			return Directory.EnumerateFiles("data/texture/char/bullet/").Select(s=>Path.GetFileNameWithoutExtension(s)).ToArray();
		}

		public static string[] BulletTextureNameTable = GetBulletTextureNameTable();

		public override void Draw()
		{
			// Lower DrawZ layers are drawn first, so higher ones end up on top. A bullet whose
			// DrawZ is outside 0 to MaxZ-1 is never drawn.
			for (int i = 0; i < BulletTexture.MaxZ; i++)
			{
				for (int j = 0; j < Length; j++)
				{
					if (Chara[j].Existance && Chara[j].DrawZ == i)
					{
						Chara[j].Draw();
					}
				}
			}
		}
	}
}
