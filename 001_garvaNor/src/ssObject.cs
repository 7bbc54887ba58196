/*
 * Common base of the library's service classes (mail, SMS, web requests, PDF, AMFI ...).
 */
namespace garvaNor
{
    public class ssObject
    {
    }
}
