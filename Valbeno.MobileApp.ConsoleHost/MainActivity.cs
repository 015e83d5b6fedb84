using System;
using Valbeno.FormsHost;
using Xamarin.Forms;

namespace Valbeno.MobileApp.ConsoleHost
{
    /// <summary>
    /// The platform head: starts the platform, registers the platform's own classes and hands the app to it.
    /// </summary>
    public static class MainActivity
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var host = Start(Console.Out);
            host.Run(Console.In);
        }

        public static Host Start(System.IO.TextWriter output)
        {
            var host = Host.Init(output);
            DependencyService.Register<Lib.IAppVersionAndBuild, AppVersionAndBuild>();
            host.Start(new App());
            return host;
        }
    }
}
