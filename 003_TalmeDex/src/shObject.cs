/*
 * Subclasses garvaNor.ssObject unchanged; other TalmeDex classes here derive from it.
 */
namespace TalmeDex
{
	public class shObject : garvaNor.ssObject
	{
		public shObject() : base()
		{
		}
	}
}
