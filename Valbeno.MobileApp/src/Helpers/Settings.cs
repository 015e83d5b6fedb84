/*
 * Persists login, token, SMS, lock and filter values through the Plugin.Settings cross-platform
 * store, so they survive app restarts. Every property reads and writes the store directly, with no
 * caching. ApiServices and StateProvider share these values: StateProvider writes the state and
 * its deadlines, and ApiServices writes the credentials and token. Each default is returned
 * whenever a key has never been written.
 */
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using System;

namespace Valbeno.MobileApp.Helpers
{
    public static class Settings
    {
        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static int FirmaId
        {
            // The key is the property name taken through nameof, so renaming a property silently
            // points it at a new, empty key and loses values already stored under the old one.
            get => AppSettings.GetValueOrDefault(nameof(FirmaId), 0);
            set => AppSettings.AddOrUpdateValue(nameof(FirmaId), value);
        }

        public static string Username
        {
            get => AppSettings.GetValueOrDefault(nameof(Username), "");
            set => AppSettings.AddOrUpdateValue(nameof(Username), value);
        }

        public static string Password
        {
            get => AppSettings.GetValueOrDefault(nameof(Password), "");
            set => AppSettings.AddOrUpdateValue(nameof(Password), value);
        }

        public static string AccessToken
        {
            get => AppSettings.GetValueOrDefault(nameof(AccessToken), "");
            set => AppSettings.AddOrUpdateValue(nameof(AccessToken), value);
        }

        public static DateTime AccessTokenExpired
        {
            // The default is recomputed on every read as one day before now in UTC, so a missing
            // value always counts as expired and makes ApiServices.CheckToken request a new token.
            get => AppSettings.GetValueOrDefault(nameof(AccessTokenExpired), DateTime.Now.ToUniversalTime().AddDays(-1));
            set => AppSettings.AddOrUpdateValue(nameof(AccessTokenExpired), value);
        }

        public static string TokenJSON
        {
            get => AppSettings.GetValueOrDefault(nameof(TokenJSON), "");
            set => AppSettings.AddOrUpdateValue(nameof(TokenJSON), value);
        }

        public static string SMSCode
        {
            get => AppSettings.GetValueOrDefault(nameof(SMSCode), "");
            set => AppSettings.AddOrUpdateValue(nameof(SMSCode), value);
        }

        public static int TryCount
        {
            // A missing value reads as 3, the same count that StateProvider writes when an SMS
            // code is sent.
            get => AppSettings.GetValueOrDefault(nameof(TryCount), 3);
            set => AppSettings.AddOrUpdateValue(nameof(TryCount), value);
        }

        public static DateTime LockedUntil
        {
            // The default of the current UTC time makes an unset lock look as if it has already
            // expired a moment later.
            get => AppSettings.GetValueOrDefault(nameof(LockedUntil), DateTime.Now.ToUniversalTime());
            set => AppSettings.AddOrUpdateValue(nameof(LockedUntil), value);
        }

        public static DateTime SMSCodeAvailableUntil
        {
            get => AppSettings.GetValueOrDefault(nameof(SMSCodeAvailableUntil), DateTime.Now.ToUniversalTime());
            set => AppSettings.AddOrUpdateValue(nameof(SMSCodeAvailableUntil), value);
        }

        /// <summary>
        /// Holds the integer value of a UserStates member; the default 0 corresponds to LoggedOut.
        /// </summary>
        public static int UserState
        {
            get => AppSettings.GetValueOrDefault(nameof(UserState), 0);
            set => AppSettings.AddOrUpdateValue(nameof(UserState), value);
        }

        public static DateTime FilterStart
        {
            // Unlike the token and SMS deadlines, both filter defaults use local time rather than
            // UTC.
            get => AppSettings.GetValueOrDefault(nameof(FilterStart), DateTime.Now);
            set => AppSettings.AddOrUpdateValue(nameof(FilterStart), value);
        }

        public static DateTime FilterEnd
        {
            get => AppSettings.GetValueOrDefault(nameof(FilterEnd), DateTime.Now);
            set => AppSettings.AddOrUpdateValue(nameof(FilterEnd), value);
        }
    }
}
