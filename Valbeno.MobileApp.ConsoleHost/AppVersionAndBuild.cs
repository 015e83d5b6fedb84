using Valbeno.MobileApp.Lib;

namespace Valbeno.MobileApp.ConsoleHost
{
    /// <summary>
    /// The app's version and build, as the Android head reads them from its package.
    /// </summary>
    public class AppVersionAndBuild : IAppVersionAndBuild
    {
        public string GetVersionNumber()
        {
            return typeof(App).Assembly.GetName().Version.ToString(3);
        }

        public string GetBuildNumber()
        {
            return typeof(App).Assembly.GetName().Version.Revision.ToString();
        }
    }
}
