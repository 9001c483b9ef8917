/*
 * Wraps RestSharp calls to a JSON REST API in static helpers for GET, paginated GET, PATCH, POST
 * and DELETE. Each public helper logs the call, builds a request through BuildRequest, executes
 * it, then passes the response to ParseErrors, which throws a typed exception for any status
 * outside its accepted success set. Helpers that return data then call GetObject, which rejects
 * status 0 and empty bodies and deserializes the body with Json.NET. Paginated helpers read the
 * RestResults envelope and follow its Next link page by page, appending each page's Results to the
 * first page's list. No state is kept between calls except the shared timeout constant and the
 * session and logger read through LocalEnv.Instance.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using velvivan.Libraries.Session;

namespace velvivan.Libraries.Network
{
    public class RestUtils
    {
        /// <summary>
        /// Applied to every request in BuildRequest, so each call made through these helpers waits
        /// up to one minute.
        /// </summary>
        private const int TimeoutInSeconds = 60;

        /// <summary>
        /// Implementation of sync GET that returns a single page of paginated results
        /// </summary>
        public static RestResults<T> GetItemsPagination<T>(RestClient client, string url, int maxPages = 1, Dictionary<string, object> parameters = null) where T : new()
        {
            // Only the first page is requested here; maxPages is not read, so the result is the
            // single envelope with its Count, Next, Previous and Results as the server sent them.
            LocalEnv.Instance.Log.Info("Call GetItemsPagination with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Get, parameters: parameters);
            var response = client.Execute(request);
            
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
            var obj = GetObject<RestResults<T>>(client: client, request: request, response: response);
            
            return obj;
        }
        
        public static async Task<RestResults<T>> GetItemsPaginationAsync<T>(RestClient client, string url, int maxPages = 1, Dictionary<string, object> parameters = null) where T : new()
        {
            LocalEnv.Instance.Log.Info("Call GetItemsPaginationAsync with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Get, parameters: parameters);

            // Same flow as GetItemsPagination, but awaits the request instead of blocking the
            // calling thread.
            var response = await client.ExecuteAsync(request);
            
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
            var obj = GetObject<RestResults<T>>(client: client, request: request, response: response);

            return obj;
        }
        
        /// <summary>
        /// No query parameters are accepted; the whole body is deserialized straight into T, with
        /// no paging envelope.
        /// </summary>
        public static T GetItem<T>(RestClient client, string url) where T : new()
        {
            LocalEnv.Instance.Log.Info("Call GetItem with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Get);
            var response = client.Execute(request);
            
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
            return GetObject<T>(client: client, request: request, response: response);
        }
        
        /// <summary>
        /// Implementation of async GET that uses pagination
        /// </summary>
        public static async Task<List<T>> GetItemsAsync<T>(RestClient client, string url, int maxPages = 1, Dictionary<string, object> parameters = null) where T : new()
        {
            LocalEnv.Instance.Log.Info("Call GetItemsAsync with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Get, parameters: parameters);
            var response = await client.ExecuteAsync(request);
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
            
            var obj = GetObject<RestResults<T>>(client: client, request: request, response: response);
            // The first request counts as page 1, so with maxPages = 3 the loop fetches pages 2
            // and 3 and stops once page reaches 3, three requests in all. A maxPages of -1 keeps
            // going until the server sends an empty Next; 0 or 1 returns only the first page.
            var nextUrl = obj.Next;
            var page = 1;
            while (page < maxPages || maxPages == -1)
            {
                if (string.IsNullOrEmpty(nextUrl))
                    break;

                var indexNextUrl = nextUrl.IndexOf(url, StringComparison.Ordinal);
                var pageUrl = nextUrl.Substring(indexNextUrl, nextUrl.Length - indexNextUrl);
                request = BuildRequest(url: pageUrl, method: Method.Get);
                response = await client.ExecuteAsync(request);
                
                ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
                var items = GetObject<RestResults<T>>(client: client, request: request, response: response);
                
                // A page whose Results is null ends paging early and returns what has been
                // collected so far.
                if (items.Results == null)
                    return obj.Results ?? new List<T>();

                // Results from every page accumulate in the first page's list, which is the list
                // returned.
                obj.Results?.AddRange(items.Results);
                nextUrl = items.Next;
                page++;
            }
            return obj.Results ?? new List<T>();
        }

        /// <summary>
        /// Blocking twin of GetItemsAsync with the same paging rules; see that method for the page
        /// count and the way Next links are cut down.
        /// </summary>
        public static List<T> GetItems<T>(RestClient client, string url, int maxPages = 1, Dictionary<string, object> parameters = null) where T : new()
        {
            LocalEnv.Instance.Log.Info("Call GetItems with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Get, parameters: parameters);
            var response = client.Execute(request);
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
            
            var obj = GetObject<RestResults<T>>(client: client, request: request, response: response);
            var nextUrl = obj.Next;
            var page = 1;
            while (page < maxPages || maxPages == -1)
            {
                if (string.IsNullOrEmpty(nextUrl))
                    break;

                var indexNextUrl = nextUrl.IndexOf(url, StringComparison.Ordinal);
                var pageUrl = nextUrl.Substring(indexNextUrl, nextUrl.Length - indexNextUrl);
                request = BuildRequest(url: pageUrl, method: Method.Get);
                response = client.Execute(request);
                
                ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
                var items = GetObject<RestResults<T>>(client: client, request: request, response: response);
                
                if (items.Results == null)
                    return obj.Results ?? new List<T>();

                obj.Results?.AddRange(items.Results);
                nextUrl = items.Next;
                page++;
            }
            return obj.Results ?? new List<T>();
        }

        /// <summary>
        /// Implementation of async PATCH. Content must be a submittable object. 
        /// </summary>
        /// <param name="files">It will send all this files as data form key-value: Key will be the NameField and the value is the path of the file</param>
        public static async Task<T> PatchAsync<T>(RestClient client, string url, Dictionary<string, object> model, Dictionary<string, string> files = null) where T : new()
        {
            LocalEnv.Instance.Log.Info("Call PatchAsync with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Patch);
            // The model is always serialized as the JSON body; unlike Post, a null model is not
            // skipped here.
            request.AddJsonBody(model);
            // Each file is read fully into memory before the request is sent; a missing path fails
            // here, before any network call.
            AttachFilesToRequest(request, files);

            var response = await client.ExecuteAsync(request);
            // PATCH expects 200, but ParseErrors also lets 201 and 204 through. A 204 then makes
            // GetObject throw, because its body is empty.
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);

            return GetObject<T>(client, request, response);
        }

        /// <summary>
        /// Implementation of sync PATCH. Content must be a submittable object. 
        /// </summary>
        /// <param name="files">It will send all this files as data form key-value: Key will be the NameField and the value is the path of the file</param>
        public static T Patch<T>(RestClient client, string url, Dictionary<string, object> model, Dictionary<string, string> files = null) where T : new()
        {
            LocalEnv.Instance.Log.Info("Call Patch with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Patch);
            request.AddJsonBody(model);
            AttachFilesToRequest(request, files);
            
            var response = client.Execute(request);
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
            
            // Blocking twin of PatchAsync with the same body, file and status handling.
            return GetObject<T>(client, request, response);
        }
        
        /// <summary>
        /// Implementation of async PATCH. Content must be a submittable object. 
        /// </summary>
        /// <param name="files">It will send all this files as data form key-value: Key will be the NameField and the value is the path of the file</param>
        public static async Task Patch(RestClient client, string url, Dictionary<string, object> model, Dictionary<string, string> files = null)
        {
            LocalEnv.Instance.Log.Info("Call Patch with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Patch);
            request.AddJsonBody(model);
            AttachFilesToRequest(request, files);

            var response = await client.ExecuteAsync(request);
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
        }

        /// <summary>
        /// Single-object GET with optional query parameters; the body is deserialized directly into
        /// T.
        /// </summary>
        public static async Task<T> Get<T>(RestClient client, string url, Dictionary<string, object> parameters = null) where T : new()
        {
            LocalEnv.Instance.Log.Info("Call Get with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Get, parameters: parameters);
            var response = await client.ExecuteAsync(request);
            
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
            return GetObject<T>(client: client, request: request, response: response);
        }

        /// <summary>
        /// Returns the raw body text and skips GetObject, so an empty body gives an empty string
        /// instead of an exception.
        /// </summary>
        public static async Task<string> GetString(RestClient client, string url)
        {
            LocalEnv.Instance.Log.Info("Call GetString with url: " + url);
            var request = BuildRequest(url: url, method: Method.Get);
            var response = await client.ExecuteAsync(request);
            
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
            return response.Content ?? string.Empty;
        }
        
        /// <summary>
        /// Used when only success matters: any status outside the accepted set throws, and the body
        /// is ignored.
        /// </summary>
        public static async Task SimpleGet(RestClient client, string url)
        {
            LocalEnv.Instance.Log.Info("Call SimpleGet with url: " + url);
            var request = BuildRequest(url: url, method: Method.Get);
            var response = await client.ExecuteAsync(request);
            ParseErrors(expectedStatusCode: HttpStatusCode.OK, request: request, response: response);
        }
        
        /// <summary>
        /// Implementation of async POST. Content must be a submittable object. 
        /// </summary>
        /// <param name="files">It will send all this files as data form key-value: Key will be the NameField and the value is the path of the file</param>
        public static async Task<T> Post<T>(RestClient client, string url, Dictionary<string, object> model, Dictionary<string, string> files = null) where T : new()
        {
            LocalEnv.Instance.Log.Info("Call Post with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Post);
            
            // The JSON body is only attached when a model is given, so a files-only POST carries
            // just the files.
            if (model != null)
                request.AddJsonBody(model);
            AttachFilesToRequest(request, files);

            var response = await client.ExecuteAsync(request);
            
            // POST expects 201 Created, though 200 and 204 also pass ParseErrors. A 204 then fails
            // in GetObject because the body is empty.
            ParseErrors(expectedStatusCode: HttpStatusCode.Created, request: request, response: response);
            return GetObject<T>(client, request, response);
        }
        
        /// <summary>
        /// Like Post but returns nothing. The preventLoggingOfError flag is handed on to
        /// ParseErrors and from there to ThrowCustomExceptionFromStatusCode.
        /// </summary>
        public static async Task SimplePost(RestClient client, string url, Dictionary<string, object> model = null, Dictionary<string, string> files = null, bool preventLoggingOfError = false)
        {
            LocalEnv.Instance.Log.Info("Call SimplePost with url: " + url);
            
            var request = BuildRequest(url: url, method: Method.Post);
            
            if (model != null)
                request.AddJsonBody(model);
            AttachFilesToRequest(request, files);
            
            var response = await client.ExecuteAsync(request);
            ParseErrors(expectedStatusCode: HttpStatusCode.Created, request: request, response: response, preventLoggingOfError: preventLoggingOfError);
        }

        /// <summary>
        /// The only possible result is true: any failure comes out as an exception from
        /// ParseErrors, never as false.
        /// </summary>
        public static async Task<bool> DeleteAsync(RestClient client, string url)
        {
            LocalEnv.Instance.Log.Info("Call DeleteAsync with url: " + url);

            var request = BuildRequest(url: url, method: Method.Delete);

            var response = await client.ExecuteAsync(request);
            
            // DELETE expects 204, but 200 and 201 are accepted as success too.
            ParseErrors(expectedStatusCode: HttpStatusCode.NoContent, request: request, response: response);
            return true;
        }

        /// <summary>
        /// Creates the RestSharp client with the given authenticator, configured with the baseUrl
        /// </summary>
        public static RestClient CreateClient(IAuthenticator authenticator, string baseUrl = null)
        {
            // A null, empty or whitespace baseUrl becomes an empty string, so requests must then
            // carry absolute URLs. The authenticator is applied by RestSharp to every request this
            // client sends.
            var restSharpOptions = new RestClientOptions(string.IsNullOrWhiteSpace(baseUrl) || baseUrl == null ? string.Empty : baseUrl)
            {
                Authenticator = authenticator
            };
            
            return new RestClient(restSharpOptions);
        }

        /// <summary>
        /// Creates the request base properties dinamically depending on what the App type is
        /// </summary>
        private static RestRequest BuildRequest(string url, Method method, string accessToken = null, Dictionary<string, object> parameters = null)
        {
            // The accessToken argument is not read here; any authentication comes from the
            // client's authenticator.
            var request = new RestRequest(url, method);
            if (parameters != null)
            {
                // Each parameter value is turned into text with ToString() and added as a query
                // string pair, so a null value would throw here.
                foreach (var pair in parameters)
                    request.AddQueryParameter(pair.Key, pair.Value.ToString());
            }
            
            // Version and language headers are added only when MAUI reports a known device
            // platform; on an Unknown platform the request goes out without them.
            if (DeviceInfo.Platform != DevicePlatform.Unknown)
            {
                // The logged-in user's culture wins over the device culture. Only the two-letter
                // language code is sent, so a culture of "es-MX" gives an Accept-Language of "es".
                var culture = LocalEnv.Instance.CurrentSession.User == null ? System.Globalization.CultureInfo.CurrentCulture : LocalEnv.Instance.CurrentSession.User.LanguageCulture;
                
                request
                    .AddHeader("app-version", AppInfo.VersionString)
                    .AddHeader("app-version-code", AppInfo.VersionString)
                    .AddHeader("app-build-number", AppInfo.BuildString)
                    .AddHeader("Accept-Language", culture.TwoLetterISOLanguageName);
            }
            request.Timeout = TimeSpan.FromSeconds(TimeoutInSeconds);
            // Tells RestSharp to treat request bodies as JSON, matching the AddJsonBody calls in
            // the helpers.
            request.RequestFormat = DataFormat.Json;
            
            return request;
        }

        /// <summary>
        /// Gets the ObjectResult obj
        /// </summary>
        /// <exception cref="System.TimeoutException"></exception>
        /// <exception cref="Exception"></exception>
        private static T GetObject<T>(RestClient client, RestRequest request, RestResponse response) where T : new()
        {
            // Status 0 means no HTTP response was received, so it is reported as a
            // TimeoutException with the standard message.
            if ((int)response.StatusCode == 0)
            {
                //TIMEOUT EXCEPTIion
                throw new TimeoutException(GenerateErrorMessage("TimeOut", request, response));
            }
            
            // An empty or null body is an error for every typed result, including a successful
            // 204.
            if (string.IsNullOrEmpty(response.Content))
            {
                throw new Exception(GenerateErrorMessage("Response Data is empty", request, response));
            }

            try
            {
                // A body of the JSON literal null deserializes to null and is replaced by new T(),
                // which is why T must have a parameterless constructor.
                return response.Content == null ? new T() : JsonConvert.DeserializeObject<T>(response.Content) ?? new T();
            }
            catch (Exception)
            {
                // The Json.NET exception is not kept as the inner exception; only the request and
                // status summary reach the caller.
                throw new Exception(GenerateErrorMessage("Error deserializing response content", request, response));
            }
        }

        /// <summary>
        /// Adds the files with the name of the parameter and the path of the file to upload
        /// </summary>
        private static void AttachFilesToRequest(RestRequest request, Dictionary<string, string> files)
        {
            // A null dictionary means no files, and the request is left unchanged.
            if (files == null) return;
            
            // The dictionary key becomes the form field name and the upload name is the file name
            // from the path, so "/data/photo.jpg" is sent as "photo.jpg" with a generic binary
            // content type.
            foreach (var file in files)
                request.AddFile(file.Key, System.IO.File.ReadAllBytes(file.Value),
                    System.IO.Path.GetFileName(file.Value), "application/octet-stream");
        }

        /// <summary>
        /// Parse any error that RestSharp's exceptions not cover
        /// </summary>
        /// <exception cref="Exception"></exception>
        private static void ParseErrors(HttpStatusCode expectedStatusCode, RestRequest request, RestResponse response, bool preventLoggingOfError = true)
        {
            // Successful status codes need no further parsing
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == expectedStatusCode ||
                response.StatusCode == HttpStatusCode.NoContent || response.StatusCode == HttpStatusCode.Created)
                return;
            
            // Whatever the expected code, 200, 201 and 204 always count as success, so callers
            // can't detect those alternatives. Every other status throws, either from the
            // transport error check or from ThrowCustomExceptionFromStatusCode.
            if (response.ErrorException != null)
            {
                // An exact ObjectDisposedException from the transport gets its own message naming
                // the requested resource; all other transport errors fall through to the status
                // mapping.
                if (response.ErrorException.GetType() == typeof(ObjectDisposedException))
                {
                    throw new Exception(GenerateErrorMessage("ObjectDisposedException. This exception is usually thrown when the target URL is wrong. Target URL: " + request.Resource, request, response));
                }
                // Even with a transport exception, the thrown type comes from the status code,
                // which is usually 0 when no response arrived. That lands in the final generic
                // branch.
                ThrowCustomExceptionFromStatusCode(request, response, preventLoggingOfError);
            }
            else
            {
                ThrowCustomExceptionFromStatusCode(request, response, preventLoggingOfError);
            }
        }
        
        /// <summary>
        /// Maps one HTTP status to one exception type, always throws, and never returns normally.
        /// Its message always comes from GenerateErrorMessage.
        /// </summary>
        private static void ThrowCustomExceptionFromStatusCode(RestRequest request, RestResponse response, bool preventLoggingOfError = true)
        {
            Exception ex;
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                ex = new NotFoundException(GenerateErrorMessage("NotFound", request, response));
            }
            else if (response.StatusCode == HttpStatusCode.NoContent)
            {
                // ParseErrors already returns on 204, so this branch is only reached if this
                // method is called directly.
                ex = new NoContentException(GenerateErrorMessage("NoContent", request, response));
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                ex = new UnauthorizedAccessException(GenerateErrorMessage("Unauthorized", request, response));
            }
            else if (response.StatusCode == HttpStatusCode.NotAcceptable)
            {
                // Status 406 is reported as TooManyRequestsException, under the label
                // "NotAcceptable".
                ex = new TooManyRequestsException(GenerateErrorMessage("NotAcceptable", request, response));
            }
            else if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // For 400, the raw body is kept on the exception so callers can read validation
                // details, and a missing body becomes an empty string.
                var responseBody = response.Content ?? string.Empty;
                ex = new BadRequestException(GenerateErrorMessage("BadRequest", request, response), responseBody);
            }
            else if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                ex = new InternalServerErrorException(GenerateErrorMessage("InternalServerError", request, response));
            }
            else if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                ex = new ForbiddenException(GenerateErrorMessage("Forbidden", request, response));
            }
            else if (response.StatusCode == HttpStatusCode.RequestTimeout)
            {
                ex = new TimeoutException(GenerateErrorMessage("TimeOut", request, response));
            }
            else
            {
                // Any status without a branch above, including 0, ends here as a plain Exception.
                ex = new Exception(GenerateErrorMessage("Bad status code", request, response));
            }

            throw ex;
        }

        /// <summary>
        /// Generates the standar error message
        /// </summary>
        private static string GenerateErrorMessage(string message, RestRequest request, RestResponse response)
        {
            // Example: a 404 on a GET of "items/5" gives "NotFound\n Request: items/5 (Get)\n
            // Response: status=NotFound(404)".
            var errorMessage =
                $"{message}\n Request: {request.Resource} ({request.Method})" +
                $"\n Response: status={response.StatusCode}({(int)response.StatusCode})";

            // Only for 400 is the response body added to the message, so other statuses never put
            // body text into logs or exceptions.
            if (response.StatusCode == HttpStatusCode.BadRequest && !String.IsNullOrEmpty(response.Content))
            {
                errorMessage += $" content={response.Content}";
            }

            return errorMessage;
        }
        
        /// <summary>
        /// Paging envelope read by the paginated helpers: Next holds the link to the following page
        /// and is empty on the last one, and Results holds the items of this page only. Count and
        /// Previous are deserialized but not used by the code here.
        /// </summary>
        public class RestResults<T>
        {
            public int Count { get; set; }
            public string Next { get; set; }
            public string Previous { get; set; }
            public List<T> Results { get; set; }
        }

        /// <summary>
        /// Thrown for 404 responses.
        /// </summary>
        public class NotFoundException : Exception
        {
            public NotFoundException(string msg) : base(msg)
            {
            }

            public NotFoundException()
            {
            }
        }

        /// <summary>
        /// Created only when ThrowCustomExceptionFromStatusCode is called directly on a 204, since
        /// ParseErrors treats 204 as success.
        /// </summary>
        public class NoContentException : Exception
        {
            public NoContentException(string msg) : base(msg)
            {
            }

            public NoContentException()
            {
            }
        }

        /// <summary>
        /// Thrown for 400 responses and carries the server's body separately from the formatted
        /// message.
        /// </summary>
        public class BadRequestException : Exception
        {
            /// <summary>
            /// Raw response body, or an empty string when the response had none.
            /// </summary>
            public readonly string ResponseBody;

            public BadRequestException(string msg, string responseBody) : base(msg)
            {
                ResponseBody = responseBody;
            }

            /// <summary>
            /// This overload leaves the exception message as the framework default and keeps only
            /// the body.
            /// </summary>
            public BadRequestException(string responseBody)
            {
                ResponseBody = responseBody;
            }
        }

        /// <summary>
        /// Despite its name, ThrowCustomExceptionFromStatusCode raises this type for status 406,
        /// not 429.
        /// </summary>
        public class TooManyRequestsException : Exception
        {
            public TooManyRequestsException(string msg) : base(msg)
            {
            }

            public TooManyRequestsException()
            {
            }
        }

        /// <summary>
        /// Thrown for 500 responses; other 5xx codes fall through to a plain Exception.
        /// </summary>
        public class InternalServerErrorException : Exception
        {
            public InternalServerErrorException(string msg) : base(msg)
            {
            }

            public InternalServerErrorException()
            {
            }
        }

        /// <summary>
        /// Thrown for 403 responses, separate from the UnauthorizedAccessException used for 401.
        /// </summary>
        public class ForbiddenException : Exception
        {
            public ForbiddenException(string msg) : base(msg)
            {
            }

            public ForbiddenException()
            {
            }
        }
    }
}
