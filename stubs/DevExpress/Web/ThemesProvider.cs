// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2), written from the caller in
// 004_DevExpressWebASPxThemes (ThemesProviderEx derives from it with a parameterless constructor).
namespace DevExpress.Web.Internal
{
    /// <summary>Base of a theme assembly's provider; the stand-in has no themes to provide.</summary>
    public class ThemesProvider
    {
    }
}
