/*
 * Internal subclass of garvaNor.ssAppEntity whose constructor only calls the base.
 */
namespace TalmeDex
{
	class shAppEntity : garvaNor.ssAppEntity
	{
		public shAppEntity() : base()
		{
		}
	}
}
