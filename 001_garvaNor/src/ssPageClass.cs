/*
 * Common base of the web pages built on this library (003 shPageClass and the web app's pages).
 */
namespace garvaNor
{
    public class ssPageClass : System.Web.UI.Page
    {
    }
}
