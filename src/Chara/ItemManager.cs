/*
 * Holds a pool of 2048 items and puts each new one in the first free slot.
 */
namespace ObdaDor.Onryo.Chara
{
	public class ItemManager : Engine.CharaManager<Item>
	{
		public ItemManager()
			: base(2048)
		{
		}

		public void Set(float x, float y)
		{
			this.GetUnusedFirstItem().Set(x, y);
		}
	}
}
