/*
 * Serves both as the JSON shape of the token service reply (access_token, expires_in, .expires,
 * error and so on) and as the token record that ApiServices keeps in Settings.TokenJSON. The
 * properties without JsonProperty attributes (ExpiredDate, IsActive, StatusCode, Hata) are filled
 * in by CheckToken and round-trip under their own names.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace Valbeno.MobileApp.Helpers
{
    public class TokenModel
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty(".expires")]
        public string Expires { get; set; }

        public DateTime ExpiredDate { get; set; }

        public bool IsActive { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }

        public string Hata { get; set; }
        private bool passSmsControl { get; set; }

        /// <summary>
        /// The getter returns true only when the stored Settings.Username matches one fixed account
        /// name exactly, case included; the value passed to the setter plays no part in what the
        /// getter returns.
        /// </summary>
        public bool PassSmsControl
        {
            get
            {
                if (Settings.Username== "demo.account@example.com")
                    return true;
                else
                    return false;
            }
            set => passSmsControl = value;
        }
    }
}
