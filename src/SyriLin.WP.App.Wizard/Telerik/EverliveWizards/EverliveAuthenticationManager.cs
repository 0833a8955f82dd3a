/*
 * Static helpers for the REST calls the wizards need: looking up the platform account id, finding
 * or creating the workspace named by DefaultWorkspaceName, and creating an Everlive application.
 * Each method builds its own HttpWebClient and sends the token as a Bearer authorization header.
 * On failure a method returns an empty string or hands back the application it was given, rather
 * than throwing for HTTP errors. GetWorkspaceId needs the id returned by GetTapAccountId, and
 * CreateEverliveApplication needs both.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using SyriLin.Sdk.Core.Model.System.Metadata;
using SyriLin.Sdk.Core.Result;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telerik.EverliveWizards
{
    public class EverliveAuthenticationManager
    {
        /// <summary>
        /// These public static fields can be changed at run time. TAP_URL includes its scheme,
        /// while EVERLIVE_SERVICE_URL is a bare host whose scheme is chosen by EVERLIVE_USE_HTTPS.
        /// </summary>
        public static string TAP_URL = "https://platform.telerik.com";
        public static string EVERLIVE_SERVICE_URL = "api.everlive.com";
        public static bool EVERLIVE_USE_HTTPS = true;
        private const string TapApiPersonalAccountPath = "/api/accounts/default";
        private const string TapWorkspaceIdPath = "/api/v1/accounts/{0}/workspaces";
        private const string TapCreateWorkspacePath = "/api/v1/workspaces";

        private const string DefaultWorkspaceName = "Photo Album app";

        public static string GetTapAccountId(string token)
        {
            HttpWebClient client = new HttpWebClient();
            string url = EverliveAuthenticationManager.TAP_URL + TapApiPersonalAccountPath;
            string responseBody;
            WebHeaderCollection webHeaders;
            string authHeader = "Bearer " + token;
            string tapAccountId = string.Empty;
            // A GET with no body passes an explicit content length of "0".
            HttpStatusCode statusCode = client.Request(authHeader, url, out responseBody, out webHeaders, null, "GET", "application/json", "0");
           
            // Any status other than 200 OK leaves the empty-string result.
            if (statusCode == HttpStatusCode.OK)
            {
                TapAccountId json = JsonConvert.DeserializeObject<TapAccountId>(responseBody);
                tapAccountId = json.id;
            }

            return tapAccountId;
        }

        public static string GetWorkspaceId(string token, string accountId)
        {
            HttpWebClient client = new HttpWebClient();
            string url = EverliveAuthenticationManager.TAP_URL + string.Format(EverliveAuthenticationManager.TapWorkspaceIdPath, accountId);
            string responseBody;
            WebHeaderCollection webHeaders;
            string authHeader = "Bearer " + token;
            string defaultWorkspaceId = string.Empty;
            HttpStatusCode statusCode = client.Request(authHeader, url, out responseBody, out webHeaders, null, "GET", "application/json", "0");

            if (statusCode == HttpStatusCode.OK)
            {
                IEnumerable<Workspace> workspaces = JsonConvert.DeserializeObject<IEnumerable<Workspace>>(responseBody);
                foreach (Workspace workspace in workspaces)
                {
                    // The name must match exactly, using ordinal comparison, and the first
                    // matching workspace wins.
                    if (workspace.name == EverliveAuthenticationManager.DefaultWorkspaceName)
                    {
                        defaultWorkspaceId = workspace.id;
                        break;
                    }                    
                }

                // A workspace is created only when the listing succeeded but held no match. If
                // creation fails too, the result is still the empty string.
                if (string.IsNullOrEmpty(defaultWorkspaceId))
                {
                    defaultWorkspaceId = EverliveAuthenticationManager.CreateWorkspace(token, accountId, DefaultWorkspaceName, "");
                }
            }

            return defaultWorkspaceId;
        }

        /// <summary>
        /// Response shapes for deserialization; only these properties are read from the JSON.
        /// </summary>
        public class TapAccountId
        {
            public string id { get; set; }
        }

        public class Workspace
        {
            public string name { get; set; }
            public string id { get; set; }
        }

        public static SyriLin.Sdk.Core.Model.System.Metadata.Application CreateEverliveApplication(SyriLin.Sdk.Core.Model.System.Metadata.Application everliveApplication, string everliveTfisToken, string tapAccountId, string workspaceId)
        {
            HttpWebClient client = new HttpWebClient();
            string url = string.Format("{3}://{0}/v1/Metadata/Accounts/{1}/Applications?workspaceId={2}", EverliveAuthenticationManager.EVERLIVE_SERVICE_URL, tapAccountId, workspaceId, EVERLIVE_USE_HTTPS ? "https" : "http");
            string responseBody;
            WebHeaderCollection webHeaders;

            string postData = JsonConvert.SerializeObject(everliveApplication);
            byte[] appCreationFormData = Encoding.UTF8.GetBytes(postData);

            string authHeader = "Bearer " + everliveTfisToken;
            HttpStatusCode statusCode = client.Request(authHeader, url, out responseBody, out webHeaders, appCreationFormData, "POST", "application/json", "");

            // Only 201 Created counts as success. The body is a ResultHolder wrapper, and its
            // Result, which carries the server-assigned Id and keys, is returned.
            if (statusCode == HttpStatusCode.Created)
            {
                return JsonConvert.DeserializeObject<ResultHolder<SyriLin.Sdk.Core.Model.System.Metadata.Application>>(responseBody).Result;
            }

            // Returns the caller's own object unchanged, so its Id is typically still Guid.Empty,
            // which is what the forms test for.
            return everliveApplication;
        }

        private static string CreateWorkspace(string token, string accountId, string workspaceName, string description)
        {
            HttpWebClient client = new HttpWebClient();
            string url = EverliveAuthenticationManager.TAP_URL + EverliveAuthenticationManager.TapCreateWorkspacePath;
            string responseBody;
            WebHeaderCollection webHeaders;
            string authHeader = "Bearer " + token;
            // Doubled braces are literal braces in the format string. For example, account "A"
            // with the default name and empty description gives {"accountId": "A", "name": "Photo
            // Album app", "description": ""}.
            string postData = string.Format("{{\"accountId\": \"{0}\", \"name\": \"{1}\", \"description\": \"{2}\"}}", accountId, workspaceName, description);
            byte[] formData = Encoding.UTF8.GetBytes(postData);
            string workspaceId = string.Empty;
            HttpStatusCode statusCode = client.Request(authHeader, url, out responseBody, out webHeaders, formData, "POST", "application/json", "");

            // Both 201 and 200 are accepted as success here, unlike application creation, which
            // accepts only 201.
            if (statusCode == HttpStatusCode.Created || statusCode == HttpStatusCode.OK)
            {
                JObject json = (JObject)JsonConvert.DeserializeObject(responseBody);
                // Only the top-level "id" property of the response is read.
                workspaceId = json["id"].Value<string>();
            }

            return workspaceId;
        }
    }
}
