/*
 * Sends every backend call through one bearer-token layer. GetAsync and PostAsync first call
 * GetToken, which runs CheckToken. CheckToken logs in with a form-encoded password grant whenever
 * the stored expiry is within 30 seconds, then saves the token and its state in Settings. The
 * request then goes to {domainUrl}/api/{name}. A missing token or an exception gives a null
 * response, and most public methods turn a null or empty body into an empty model. SMS results and
 * report lists are also cached in the static SMSResult and AuthorizedReports holders.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Lib;
using Valbeno.MobileApp.Models;
using Valbeno.MobileApp.Properties;
using Valbeno.MobileApp.Views;
using Valbeno.ViewModels;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Valbeno.MobileApp.Services
{
    public class ApiServices
    {
        /// <summary>
        /// The base address comes from an environment variable, with a fixed fallback. API routes
        /// are appended as /api/{name}, and the token endpoint as /WATokenService.
        /// </summary>
        private string domainUrl = Environment.GetEnvironmentVariable("VALBENO_API_URL") ?? "http://203.0.113.62:121";

        public async Task<SmsResultModel> GetSMSVeriy(bool defaultCode = false)
        {
            // With defaultCode set, no request is made: success is recorded and a fixed code is
            // stored in Settings.SMSCode.
            if (defaultCode)
            {
                var result = new SmsResultModel { IsSuccess = true };
                SMSResult.SmsResultModel = result;

                Settings.SMSCode = "0000";
                return result;
            }

            var smsResult = await GetAsync($"SMSVerifyWA");

            // A null response yields an empty string, which JsonConvert deserializes to null. The
            // fallback model then has IsSuccess false, so a failed call never leaves
            // SMSResult.SmsResultModel null.
            var content = smsResult == null ? "" : await smsResult.Content.ReadAsStringAsync();

            var smsResultModel = JsonConvert.DeserializeObject<SmsResultModel>(content) ?? new SmsResultModel();

            SMSResult.SmsResultModel = smsResultModel;

            // The stored code changes only on success; after a failure, the previously stored code
            // stays in Settings.
            if (SMSResult.SmsResultModel.IsSuccess)
            {
                Settings.SMSCode = SMSResult.SmsResultModel.SmsCode;
            }

            return smsResultModel;
        }

        public async Task SendSMS(string message)
        {
            var sendSMSModel = new SendSMSModel { Message = message };

            // The server's response is not inspected, so a failed post is silent to the caller.
            await PostAsync($"SendSMSWA", sendSMSModel);
        }



        /// <summary>
        /// Reports is always replaced, with an empty list when the call or the parse yields
        /// nothing, so it is never null after this runs. The method returns true in every case.
        /// </summary>
        public async Task<bool> GetAuthorizedReports()
        {
            var result = await GetAsync($"ReportWA");
            var content = result == null ? "" : await result.Content.ReadAsStringAsync();
            var model = JsonConvert.DeserializeObject<List<AvailableMobileReportModel>>(content);

            if (model != null && model.Count > 0)
            {
                AuthorizedReports.Reports = model;
            }
            else
            {
                AuthorizedReports.Reports = new List<AvailableMobileReportModel>();
            }

            return true;
        }

        /// <summary>
        /// Example: with Settings.FirmaId 7 and a server list for firmas 5 and 7, only the second
        /// row gets IsSelected true. SubeSayisi is the count of that firma's SubeKullaniciYetkiler.
        /// </summary>
        public async Task<List<UserFirmaYetkiViewModel>> GetYetkiliFirmalar()
        {
            var result = await GetAsync($"FirmaWA");
            var content = result == null ? "" : await result.Content.ReadAsStringAsync();
            var model = JsonConvert.DeserializeObject<List<FirmaKullaniciYetkiModel>>(content);

            if (model == null)
                return new List<UserFirmaYetkiViewModel>();

            var returnModels = new List<UserFirmaYetkiViewModel>();
            foreach (var m in model)
            {
                returnModels.Add(new UserFirmaYetkiViewModel
                {
                    FirmaAdi = m.FirmaAdi,
                    FirmaId = m.FirmaId,
                    IsSelected = Settings.FirmaId == m.FirmaId,
                    SubeSayisi = m.SubeKullaniciYetkiler.Count
                });
            }

            return returnModels;
        }

        public async Task<FirmaModel> GetFirmaBilgileri()
        {
            // The stored firma id becomes a path segment; for id 7 the route is SubeHasilatWA/7.
            var result = await GetAsync($"SubeHasilatWA/{Settings.FirmaId}");
            var content = result == null ? "" : await result.Content.ReadAsStringAsync();
            var returnModel = JsonConvert.DeserializeObject<FirmaModel>(content);

            if (returnModel == null)
                returnModel = new FirmaModel();

            return returnModel;
        }

        public async Task<T> GetMobileReportResult<T>(CreateRequestWAModel model)
        {
            var result = await PostAsync($"MobilRequestWA", model);
            var content = await result.Content.ReadAsStringAsync();
            var returnModel = JsonConvert.DeserializeObject<T>(content);

            // A null result is replaced by a fresh T made through Activator, so T needs a public
            // parameterless constructor or this line throws.
            if (returnModel == null)
                returnModel = (T)Activator.CreateInstance(typeof(T));

            return returnModel;
        }

        /// <summary>
        /// CheckToken is run for its side effects. The return value is then read back from
        /// Settings.TokenJSON, which CheckToken has just written, so callers see IsActive together
        /// with any Hata message.
        /// </summary>
        public TokenModel GetToken(string userName = null, string password = null)
        {
            CheckToken(userName, password);
            return JsonConvert.DeserializeObject<TokenModel>(Settings.TokenJSON);
        }

        private bool CheckToken(string userName = null, string password = null)
        {
            TokenModel token = new TokenModel { IsActive = false };

            // New credentials first force LoggedOut, which clears the stored token, so the login
            // below runs with them. Only non-blank values overwrite the stored username and
            // password.
            if (!string.IsNullOrWhiteSpace(userName) || !string.IsNullOrWhiteSpace(password))
            {
                StateProvider.UserState = UserStates.LoggedOut;

                if (!string.IsNullOrWhiteSpace(userName))
                {
                    Settings.Username = userName;
                }

                if (!string.IsNullOrWhiteSpace(password))
                {
                    Settings.Password = password;
                }
            }

            // The saved token is loaded so that a still-valid login keeps its IsActive value
            // without a new request.
            if (!string.IsNullOrWhiteSpace(Settings.TokenJSON))
            {
                token = JsonConvert.DeserializeObject<TokenModel>(Settings.TokenJSON);
            }

            // When either credential is missing, no request is made and only Hata is set.
            if (string.IsNullOrWhiteSpace(Settings.Username) || string.IsNullOrWhiteSpace(Settings.Password))
            {
                token.Hata = "Kullanıcı adı ve şifre girilmelidir!";
            }
            else if (Settings.AccessTokenExpired <= DateTime.Now.ToUniversalTime().AddSeconds(30))
            {
                // A login runs when the stored expiry is at most 30 seconds after the current UTC
                // time. For example, an expiry of 12:00:20 checked at 12:00:00 triggers one,
                // because it is not after 12:00:30.
                try
                {
                    // The loading dialog stays on screen until this using block disposes it, after
                    // the response has been handled.
                    using (var progressDialog = UserDialogs.Instance.Loading("Giriş Yapılıyor..."))
                    {
                        var contentList = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("grant_type", "password"),
                            new KeyValuePair<string, string>("userName", Settings.Username),
                            new KeyValuePair<string, string>("password", Settings.Password)
                        };

                        var content = new FormUrlEncodedContent(contentList);

                        using (var client = new HttpClient())
                        {
                            // RunSync blocks the calling thread until the post and the body read
                            // finish, which keeps GetToken synchronous.
                            var response = AsyncHelpers.RunSync(() => client.PostAsync(domainUrl + "/WATokenService", content));

                            var responsString = AsyncHelpers.RunSync(() => response.Content.ReadAsStringAsync());
                            // A null parse result falls back to a new model with IsActive false,
                            // and the HTTP status is recorded in either case.
                            token = JsonConvert.DeserializeObject<TokenModel>(responsString) ?? new TokenModel();
                            token.StatusCode = response.StatusCode;
                            try
                            {
                                // Success needs both a 2xx status and a non-empty access_token.
                                if (response.IsSuccessStatusCode && !string.IsNullOrEmpty(token.AccessToken))
                                {
                                    token.IsActive = true;

                                    // An unparsable .expires gives a one-minute lifetime: a login
                                    // at 12:00 UTC expires at 12:01, so any call from 12:00:30
                                    // onward logs in again.
                                    if (DateTime.TryParse(token.Expires, out DateTime token_Expires))
                                    {
                                        token.ExpiredDate = token_Expires.ToUniversalTime();
                                    }
                                    else
                                    {
                                        token.ExpiredDate = DateTime.Now.AddMinutes(1).ToUniversalTime();
                                    }

                                    // The raw token and its UTC expiry are stored separately so
                                    // that GetAsync and PostAsync can build the header without
                                    // parsing TokenJSON.
                                    Settings.AccessToken = token.AccessToken;
                                    Settings.AccessTokenExpired = token.ExpiredDate;
                                }
                                else
                                {
                                    // Hata is chosen in this order: a fixed message for
                                    // invalid_grant, then the server's error_description, then a
                                    // generic failure message.
                                    if (token.Error == "invalid_grant")
                                    {
                                        token.Hata = "Hatalı Kullanıcı Adı/Şifre!";
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(token.ErrorDescription))
                                        {
                                            token.Hata = token.ErrorDescription;
                                        }
                                        else
                                        {
                                            token.Hata = "Giriş Başarısız!";
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception thrown outside the inner block, for example from the network
                    // call or the dialog, stores its full text in Hata.
                    token.Hata = ex.ToString();
                }
            }

            if (!token.IsActive)
            {
                // An inactive token sets LoggedOut, which clears TokenJSON.
                StateProvider.UserState = UserStates.LoggedOut;
            }

            // This save comes after the LoggedOut step, so the failed token with its Hata message
            // is what GetToken reads back.
            Settings.TokenJSON = JsonConvert.SerializeObject(token);

            return token.IsActive;
        }

        /// <summary>
        /// Each call creates a new HttpClient carrying the current bearer token. Non-success status
        /// codes are returned unchanged; only a missing token or an exception yields null.
        /// </summary>
        private async Task<HttpResponseMessage> GetAsync(string apiName)
        {
            if (!GetToken().IsActive)
            {
                return null;
            }

            try
            {
                string url = $"{domainUrl}/api/{apiName}";

                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AccessToken);
                return await client.GetAsync(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Works like GetAsync, except that the model is serialized with JsonConvert and sent as an
        /// application/json body.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(string apiName, object model)
        {
            if (!GetToken().IsActive)
            {
                return null;
            }

            try
            {
                string url = $"{domainUrl}/api/{apiName}";

                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AccessToken);

                string sendJson = JsonConvert.SerializeObject(model);
                var content = new StringContent(sendJson);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                return await client.PostAsync(url, content);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
