/*
 * Gathers the network and storage helpers used across the app. Every request goes through a fresh
 * HttpClient from GetHttpClient, which is based at Constants.BaseUrl and asks for JSON.
 * DownloadItems retries on transport errors and returns the body or null. SendAuthenticatedRequest
 * adds the access token from Constants.OsApi, and after a rejected call it refreshes the token
 * once and retries. Follow and IsLogged read and change the profile held by that same OsApi.
 */
using BribeVia.Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using PCLStorage;
using Newtonsoft.Json.Linq;
using System.Net;
using Plugin.Connectivity;
using Polly;

namespace BribeVia
{
    public static class Util
    {
		/// <summary>
		/// Creates a new client and native handler on each call, and the callers dispose it.
		/// Relative paths such as "json/discover?..." resolve against the base address, which keeps
		/// its own path only when it ends in a slash.
		/// </summary>
		public static HttpClient GetHttpClient()
		{
			var handler = new ModernHttpClient.NativeMessageHandler();
			HttpClient httpClient = new HttpClient(handler)
			{
				BaseAddress = new Uri(Constants.BaseUrl)
			};
			httpClient.DefaultRequestHeaders.Accept.Clear();
			httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			return httpClient;
		}

		/// <summary>
		/// Returns the response body, or null when the status is not a success, when all attempts
		/// fail or when anything throws. With content, the request is a POST of that body.
		/// </summary>
		public static async Task<string> DownloadItems(string uri, HttpContent content = null) 
		{
			using HttpClient httpClient = GetHttpClient ();
			string jsonString = null;
			try
			{
				int RetryCount = 5;
				TimeSpan pauseBetweenFailures = TimeSpan.FromSeconds(2);
				// Only HttpRequestException triggers a retry: up to 5 more attempts, each after a
				// 2 second pause, so a dead network holds this call for about 10 seconds.
				await Policy.Handle<HttpRequestException> ()
					.WaitAndRetryAsync (RetryCount, i => pauseBetweenFailures)
					.ExecuteAsync (async () => {
						// A non-success status does not throw, so it ends the attempts at once
						// with jsonString still null.
						var response = await (content == null ? httpClient.GetAsync (uri) : httpClient.PostAsync (uri, content));
						if (response.IsSuccessStatusCode) {
							jsonString = await response.Content.ReadAsStringAsync ().ConfigureAwait (false);
						}
					});
			}catch(Exception ex)
			{
			}
			return jsonString;
		}

		public static async Task<string> SendAuthenticatedRequest(string uri, IDictionary<string, string> dict)
		{
			using HttpClient httpClient = GetHttpClient ();
			string jsonString = null;
			// Writes into the caller's dictionary, so the token stays in it after the call.
			dict ["access_token"] = Constants.OsApi.UserToken.access_token;
			try
			{
				var response = await httpClient.GetAsync (uri + "?" + Util.QueryString (dict));
				// A 500 body is returned as is, with no refresh. Any other failing status
				// refreshes the token once and sends the request again, and a failure on that
				// second try returns null.
				if (response.IsSuccessStatusCode || (int)response.StatusCode == 500) {
					jsonString = await response.Content.ReadAsStringAsync ().ConfigureAwait (false);
				} else {
					await Constants.OsApi.RefreshAuthToken ();
					if (Constants.OsApi.UserToken == null)
						return null;
					dict ["access_token"] = Constants.OsApi.UserToken.access_token;
					response = await httpClient.GetAsync (uri + "?" + Util.QueryString (dict));
					if (response.IsSuccessStatusCode) {
						jsonString = await response.Content.ReadAsStringAsync ().ConfigureAwait (false);
					}
				}
			}catch(Exception ex)
			{
			}
			return jsonString;
		}

        /// <summary>
        /// Joins the pairs in the dictionary's enumeration order with no URL encoding; {page: 2, q:
        /// red} gives "page=2&amp;q=red", and an empty dictionary gives an empty string.
        /// </summary>
        public static string QueryString(IDictionary<string, string> dict)
        {
			var list = new List<string>();
			foreach (var item in dict)
			{
				list.Add(item.Key + "=" + item.Value);
			}
			return string.Join("&", list);
        }

        /// <summary>
        /// Returns null when the file does not exist instead of throwing.
        /// </summary>
        public static async Task<string> ReadFileContent(string fileName, IFolder rootFolder)
        {
            string serializedJson = null;
            var returnResult = await rootFolder.CheckExistsAsync(fileName);
            if (returnResult == ExistenceCheckResult.FileExists)
            {
                var file = await rootFolder.GetFileAsync(fileName);
                serializedJson = await file.ReadAllTextAsync();
            }
            return serializedJson;
        }

        /// <summary>
        /// Toggles following by matching Id in the profile's Following list, awaiting
        /// Profile.Follow before it updates the local list. Returns the new state, and returns
        /// false when nobody is logged in.
        /// </summary>
        public static async Task<bool> Follow(User user)
        {
            if (IsLogged())
            {
                if (Constants.OsApi.Profile.Following.Find(x => x.Id == user.Id) != null)
                {
                    await Constants.OsApi.Profile.Follow(user, false);
                    Constants.OsApi.Profile.Following.Remove(Constants.OsApi.Profile.Following.Find(x => x.Id == user.Id));
                    return false;
                }
                else
                {
                    await Constants.OsApi.Profile.Follow(user, true);
                    Constants.OsApi.Profile.Following.Add(user);
                    return true;
                }
            }
            return false;
        }

        public static bool DoIHaveInternet()
        {
			return CrossConnectivity.Current.IsConnected;
        }

		public static string EncodeUrl(string url)
		{
			return WebUtility.UrlEncode(url);
		}

        public static bool IsLogged()
        {
            if (Constants.OsApi.Profile == null)
                return false;

            return true;
        }
    }

}
