/*
 * Contract for platform code that reports the app's version and build strings.
 */
namespace Valbeno.MobileApp.Lib
{
    public interface IAppVersionAndBuild
    {
        string GetVersionNumber();
        string GetBuildNumber();
    }
}
