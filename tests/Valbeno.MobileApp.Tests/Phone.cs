using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Valbeno.ApiServer;
using Valbeno.FormsHost;
using Valbeno.MobileApp.ConsoleHost;

namespace Valbeno.MobileApp.Tests
{
    /// <summary>The stand-in web service, started once in-process on a free loopback port.</summary>
    static class Server
    {
        public static readonly ServerLog Log = new ServerLog();
        public static readonly string Url = Start();

        /// <summary>Starts an instance as a new run of the program would, and answers its address.</summary>
        public static string Start()
        {
            var app = ApiServer.ApiServer.Build(new[] { "--urls", "http://127.0.0.1:0" }, Log);
            app.StartAsync().GetAwaiter().GetResult();
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }
    }

    /// <summary>The app started as the head starts it, with its own settings file, driven by the stand-in phone's input.</summary>
    class Phone
    {
        public const string Demo = "demo.account@example.com";
        public static string Tl(decimal amount) => $"{amount:n} ₺";

        public string SettingsFile { get; }
        public string Screen { get; private set; }
        readonly Host host;

        public Phone(string settingsFile = null, string serverUrl = null)
        {
            SettingsFile = settingsFile ?? Path.Combine(Path.GetTempPath(), $"valbeno-{Guid.NewGuid()}.json");
            Environment.SetEnvironmentVariable("VALBENO_SETTINGS", SettingsFile);
            Environment.SetEnvironmentVariable("VALBENO_API_URL", serverUrl ?? Server.Url);
            host = MainActivity.Start(null);
            Screen = host.Execute("show");
        }

        public string Do(params string[] lines)
        {
            foreach (var line in lines)
                Screen = host.Execute(line);
            return Screen;
        }

        /// <summary>The phone loses the web service: pages made from now on reach nothing.</summary>
        public static void LoseService() => Environment.SetEnvironmentVariable("VALBENO_API_URL", "http://127.0.0.1:1");

        public string EnterPassword(string user, string password) =>
            Do($"type Email {user}", $"type Password {password}", "tap btnGiris");

        public string LastSmsCode => Server.Log.SmsList.Last().Mesaj;

        /// <summary>Logs in with the code the server sent (0000 for the demo account); ends on the branch list.</summary>
        public string LogIn(string user = Demo, string password = "demo")
        {
            EnterPassword(user, password);
            return Do($"type SmsCode {(user == Demo ? "0000" : LastSmsCode)}", "tap btnDogrula");
        }

        /// <summary>Logs in as the demo account and opens Kadıköy's report at this menu row.</summary>
        public string OpenReport(int menuRow)
        {
            LogIn();
            Do("select lstSubeler 0");
            return Do($"select MenuItemsListView {menuRow}");
        }
    }
}
