/*
 * Subclasses garvaNor.ssAppEntities unchanged; construction simply runs the base constructor.
 */
namespace TalmeDex
{
	public class shAppEntities : garvaNor.ssAppEntities
	{
		public shAppEntities(): base()
		{

		}
	}
}
