/*
 * Keeps the signed-in user's OAuth token and profile, stores the token as JSON in local app
 * storage and tells listeners when either one changes. Construction reads any saved token back in.
 * Setting UserToken writes it to disk, raises PropertyChanged and, if the token is non-null,
 * fetches the profile, whose setter raises UserProfileChanged. Login, refresh and loading the
 * saved token all go through that same setter, so each of them also saves the token and reloads
 * the profile. Exceptions inside the requests are caught, and the caller gets null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Net.NetworkInformation;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Net.Http;
using PCLStorage;

using BribeVia.Repository;

namespace BribeVia.Service
{
	public class Api : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned only in the UserToken setter, so saving and notification always go with a
        /// change.
        /// </summary>
        Token _userToken;

        private static PCLStorage.IFileSystem _fileSystem = PCLStorage.FileSystem.Current;
        private static IFolder _rootFolder = PCLStorage.FileSystem.Current.LocalStorage;
        /// <summary>
        /// Name of the token file in LocalStorage, read at startup and replaced on each save.
        /// </summary>
        private static string _fileName = "token.json";
        private Repository.UserProfile _profile;

        public Api()
        {
            // GetLocalToken is async void and is not awaited, so the constructor returns before
            // the saved token is loaded and UserToken can still be null right after construction.
            Init();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangedEventHandler UserProfileChanged;

        public Token UserToken
        {
            get { return _userToken; }
            set 
            { 
                // The field is set before SaveToken runs because SaveToken serializes UserToken.
                // SaveToken is not awaited, so listeners may be notified before the write
                // finishes.
                this._userToken = value;
                SaveToken();
                this.OnPropertyChanged("UserToken");
                // A null token skips the profile fetch, so Profile keeps whatever value it had
                // before.
                if (value != null)
                {
                    GetUserProfile();
                }
            }
        }

        public Repository.UserProfile Profile
        {
            get { return _profile; }
            set 
            {
                _profile = value;
                this.OnUserProfileChanged("Profile");
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a listener that unsubscribes between the check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        protected void OnUserProfileChanged(string name)
        {
            PropertyChangedEventHandler handler = this.UserProfileChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public void Init()
        {
            GetLocalToken();
        }

        // user login request
        #region API Requests

        public async Task<Token> GetAuthToken(string username, string password)
        {
            String url = "oauth/v2/token/facebook";

            Dictionary<String, String> settings = new Dictionary<string, string>();
            settings["username"] = username;
            settings["password"] = password;
            settings["client_id"] = Constants.ClientId;
            settings["client_secret"] = Constants.ClientSecret;
            settings["grant_type"] = "password";
            try
            {
                // The credentials travel in the POST body, never in the URL.
                var result = await Util.DownloadItems(url, new FormUrlEncodedContent(settings));

                // Going through the setter saves the new token, raises PropertyChanged and starts
                // the profile fetch before the token is returned.
                UserToken = JsonConvert.DeserializeObject<Token>(result);
                return UserToken;
            }
            catch (Exception e)
            {

            }
            // Any exception, such as a failed request or unparsable JSON, ends here; the token
            // held before the call stays in place.
            return null;
        }

        public async Task<Token> RefreshAuthToken()
        {
            // A refresh needs a stored refresh_token, so without a token there is nothing to send.
            if (UserToken == null)
            {
                return null;
            }
            String url = "oauth/v2/token";
            Dictionary<String, String> settings = new Dictionary<string, string>();
            settings["client_id"] = Constants.ClientId;
            settings["client_secret"] = Constants.ClientSecret;
            settings["refresh_token"] = UserToken.refresh_token;
            settings["grant_type"] = "refresh_token";
            try
            {
                var result = await Util.DownloadItems(url, new FormUrlEncodedContent(settings));

                if (result == null)
                {
                    // A null response clears the token, and through the setter the cleared state
                    // is also written to the saved file.
                    UserToken = null;
                    return null;
                }

                UserToken = JsonConvert.DeserializeObject<Token>(result);
                return UserToken;
            }
            catch (Exception e)
            {

            }
            return null;
        }

        #endregion

        #region Handle Local Token


        public async void GetLocalToken()
        {
            var tokenJson = await Util.ReadFileContent(_fileName, _rootFolder);
            // Without saved content the token stays null and no profile is requested.
            if (tokenJson != null)
            {
                UserToken = JsonConvert.DeserializeObject<Token>(tokenJson);
            }
        }

        public async void SaveToken()
        {
            try
            {
                // ReplaceExisting recreates the file on each save, so it only ever holds the
                // latest state.
                IFile tokenFile = await _rootFolder.CreateFileAsync(_fileName, CreationCollisionOption.ReplaceExisting);
                if (UserToken != null)
                {
                    await tokenFile.WriteAllTextAsync(Newtonsoft.Json.JsonConvert.SerializeObject(UserToken));
                }
                else
                {
                    await tokenFile.WriteAllTextAsync(null);
                }
            }
            catch (Exception e)
            {

            }
        }

        #endregion

        /// <summary>
        /// Only checks that a token is held; its expiry is not examined.
        /// </summary>
        public Boolean IsLogged()
        {
            if (UserToken == null)
            {
                return false;
            }
            return true;
        }

        public async void GetUserProfile()
        {
            if (UserToken != null)
            {
                String url = "api/user";
                Dictionary<string, string> settings = new Dictionary<string, string>();
                // The authenticated call returns the current user's JSON, and its "id" field is
                // used to build the user endpoint path for the second request.
                string response = await Util.SendAuthenticatedRequest(url, settings);
                if (response != null)
                {

                    string userId = JObject.Parse(response)["id"].ToString();
                    String profile = await Util.DownloadItems("user/" + userId);

                    if (profile != null)
                    {
                        var userProfile = JsonConvert.DeserializeObject<UserProfile>(JObject.Parse(profile)["user"].ToString());
                        // Favorites are attached before the Profile setter raises
                        // UserProfileChanged, so listeners see them.
                        userProfile.Favorites = JsonConvert.DeserializeObject<List<Favorite>>(JObject.Parse(profile)["favorites"].ToString());
                        Profile = userProfile;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up any user by id and returns the "user" object from the response, or null if the
        /// response is null; Profile is left unchanged.
        /// </summary>
        public async Task<Repository.User> GetUserProfile(int id)
        {
            String response = await Util.DownloadItems("user/" + id.ToString());

            Repository.User result = null;
            if (response != null)
            {
                result = JsonConvert.DeserializeObject<Repository.User>(JObject.Parse(response)["user"].ToString());
            }

            return result;
        }
    }


}
