/*
 * Manages the login and SMS verification state, stored as an integer in Settings. Writing the
 * state first applies that state's side effects (clearing the token, or setting the SMS or lock
 * deadlines) and then saves the number. Reading the state checks whether a timed state has run out
 * and, if so, falls back to LoggedOut, so even a plain read can clear stored token data.
 */
using Valbeno.MobileApp.Helpers;
using System;

namespace Valbeno.MobileApp.Lib
{
    internal static class StateProvider
    {
        public static UserStates UserState { get => GetUserState(); set => SetUserState(value); }

        private static void SetUserState(UserStates userState)
        {
            switch (userState)
            {
                case UserStates.LoggedOut:
                    // Setting the expiry to yesterday and clearing TokenJSON makes the next
                    // ApiServices.CheckToken call log in again instead of reusing the old token.
                    Settings.AccessTokenExpired = DateTime.Now.ToUniversalTime().AddDays(-1);
                    Settings.AccessToken = "";
                    Settings.TokenJSON = "";
                    Settings.SMSCode = "";
                    break;
                case UserStates.SmsCodeSent:
                    Settings.SMSCodeAvailableUntil = DateTime.Now.ToUniversalTime().AddMinutes(3);
                    // Only a first send resets the try count to 3; SmsCodeResent extends the
                    // three-minute window but leaves the remaining tries as they are.
                    Settings.TryCount = 3;
                    break;
                case UserStates.SmsCodeResent:
                    Settings.SMSCodeAvailableUntil = DateTime.Now.ToUniversalTime().AddMinutes(3);
                    break;
                case UserStates.Locked:
                    // The lock lasts five minutes from now in UTC; once it passes, the next read
                    // moves the state to LoggedOut, not to the state held before the lock.
                    Settings.LockedUntil = DateTime.Now.ToUniversalTime().AddMinutes(5);
                    break;
                case UserStates.LoggedIn:
                    break;
                default:
                    break;
            }

            Settings.UserState = (int)userState;
        }

        /// <summary>
        /// Worked example: an SMS code sent at 10:00 UTC is valid until 10:03. A read at 10:04
        /// finds 10:03 earlier than 10:04, calls SetUserState(LoggedOut) and returns LoggedOut.
        /// LoggedOut and LoggedIn are returned without any check.
        /// </summary>
        private static UserStates GetUserState()
        {
            var userState = (UserStates)Settings.UserState;

            switch (userState)
            {
                case UserStates.Locked:
                    if (Settings.LockedUntil < DateTime.Now.ToUniversalTime())
                    {
                        SetUserState(UserStates.LoggedOut);
                    }
                    break;
                case UserStates.SmsCodeSent:
                    {
                        if (Settings.SMSCodeAvailableUntil < DateTime.Now.ToUniversalTime())
                        {
                            SetUserState(UserStates.LoggedOut);
                        }
                        break;
                    }

                case UserStates.SmsCodeResent:
                    if (Settings.SMSCodeAvailableUntil < DateTime.Now.ToUniversalTime())
                    {
                        SetUserState(UserStates.LoggedOut);
                    }
                    break;
            }

            // The state is read again from Settings because the switch above may have replaced it.
            return (UserStates)Settings.UserState;
        }
    }

    /// <summary>
    /// Stored by numeric value, so reordering or inserting members changes the meaning of states
    /// already saved on devices.
    /// </summary>
    public enum UserStates
    {
        LoggedOut,
        SmsCodeSent,
        SmsCodeResent,
        Locked,
        LoggedIn
    }
}
