/*
 * Base for effects whose Update counts frames into Count and returns false.
 */
namespace ObdaDor.Onryo.Engine.Graphic
{
	public abstract class GeneralEffectBase
	{
		protected int Count;

		public virtual bool Update() {
			Count++;
			return false;
		}
		public abstract void Draw();
		protected GeneralEffectBase() {
		}
	}
}
