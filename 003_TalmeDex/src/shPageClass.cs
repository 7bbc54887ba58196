/*
 * Subclasses garvaNor.ssPageClass unchanged, only running its base constructor.
 */
namespace TalmeDex
{
	public class shPageClass : garvaNor.ssPageClass
	{
		public shPageClass() : base()
		{

		}
	}
}
