/*
 * Sends JSON requests to the remote API and returns the parsed BasicResponse envelope. Every
 * overload funnels into Request<T>, which reads the engine configuration from the control service,
 * builds the URL from the base address, optional sub-instance and resource path, adds key and
 * version headers, and writes any serialized body. Success and error replies are both parsed by
 * DeserializeApiResponse. When handleNonZeroStatusCode is true, a non-success status is printed in
 * red and raised as ApiCallException. Progress is written to the console, with an optional key
 * press before each call.
 */
using Newtonsoft.Json;
using TelmeNix;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using SysaRio.Api.ServiceModel.Channels;

namespace PribeTia
{
    public class ApiConnector
    {
        /// <summary>
        /// Sent as x-api-version only when the configuration's ApiVersion is blank.
        /// </summary>
        public static readonly ApiVersion RequestedApiVersion = new ApiVersion("1.0.3");




        private static Version ApplicationVersion { get; }

        /// <summary>
        /// Reads the version of the PribeTia assembly once. If the assembly cannot be found,
        /// ApplicationVersion stays null and the x-application-version header is never sent.
        /// </summary>
        static ApiConnector()
        {
            Assembly thisAssembly = null;
            try
            {
                thisAssembly = Assembly.Load("PribeTia");
            }
            catch (FileNotFoundException)
            { }
            if (thisAssembly != null)
                ApplicationVersion = AssemblyName.GetAssemblyName(thisAssembly.Location).Version;
        }

        /// <summary>
        /// The non-generic overloads run Request&lt;object&gt;, so Result keeps whatever untyped
        /// value Json.NET produced. This one, like Request&lt;T&gt;(uri, method, body), throws on a
        /// non-success status.
        /// </summary>
        public static BasicResponse Request(string resourceUri, HttpMethod method, object messageBody = null)
        {
            return Request<object>(resourceUri, method, messageBody);
        }
        public static BasicResponse Request(string resourceUri, HttpMethod method, object messageBody, bool handleNonZeroStatusCode)
        {
            return Request<object>(resourceUri, method, messageBody, handleNonZeroStatusCode);
        }

        /// <summary>
        /// A GET with no body, which throws ApiCallException on a non-success status.
        /// </summary>
        public static BasicResponse<T> Request<T>(string resourceUri)
        {
            return Request<T>(resourceUri, HttpMethod.Get, null);
        }
        public static BasicResponse<T> Request<T>(string resourceUri, HttpMethod method, object messageBody)
        {
            return Request<T>(resourceUri, method, messageBody, true);
        }
        public static BasicResponse<T> Request<T>(string resourceUri, HttpMethod method, object messageBody, bool handleNonZeroStatusCode)
        {
            // The configuration is fetched from the control service on every call, so a changed
            // endpoint, key or flag applies to the next request.
            ControlService.EngineConfiguration conf = null;
            using (var c = ControlService.EngineControlServiceClient.Create())
            {
                conf = c.GetConfiguration();
            }

            string apiEndpoint = Regex.Replace(conf.ApiEndpointBaseAddress, "(?<!/)$", "/");
            string apiSubInstance = conf.ApiSubInstance?.Trim('/');

            UriBuilder builder = new UriBuilder(apiEndpoint);
            if (!string.IsNullOrWhiteSpace(apiSubInstance))
            {
                // Prefixes the endpoint path with the sub-instance. With path "/api/" and
                // sub-instance "tenant", the path becomes "/tenant/api/".
                builder.Path = Regex.Replace(builder.Path, "^", "/" + apiSubInstance);
            }
            // The query must go into builder.Query, because a '?' put into Path would be escaped.
            // For "items?id=3" the path gets "items" appended and the query becomes "id=3".
            if (resourceUri.Contains("?"))
            {
                builder.Path += resourceUri.Split('?')[0];
                builder.Query = resourceUri.Split('?')[1];
            }
            else
            {
                builder.Path += resourceUri;
            }

            Guid? apiKey = conf.ApiKey;
            string apiVersion = string.IsNullOrWhiteSpace(conf.ApiVersion) ? RequestedApiVersion.ToString() : conf.ApiVersion;

            BasicResponse<T> result = null;

            // Undoes the red or green left by the previous call, which only sets the colour after
            // printing its result.
            Console.ResetColor();
            // In step-through mode the request waits for a key press. Either way only the resource
            // part is shown, not the full URL.
            if (conf.EnableStepThroughConfirmation)
            {
                Console.WriteLine("Press any key to make the request to:\r\n  \"{0}\"",
                    resourceUri);
                Console.ReadKey(true);
            }
            else
            {
                Console.WriteLine("Uri: \"{0}\"", resourceUri);
            }
            Console.Write("  Transmitting... ");

            HttpWebRequest req = WebRequest.Create(builder.ToString()) as HttpWebRequest;

            req.Method = method.Method;

            // Setup Service Headers
            req.Headers.Add("x-api-key", apiKey.ToString());
            req.Headers.Add("x-api-version", apiVersion);

            if (ApplicationVersion != null)
                req.Headers.Add("x-application-version", ApplicationVersion.ToString());

            // Accept type should be Json
            req.Accept = @"application/json";

            //Native content types...
            if (method == HttpMethod.Post || method == HttpMethod.Put)
            {
                // POST and PUT bodies are JSON. PATCH, checked against the shared Patch instance,
                // is sent as UTF-8 text/plain. Other methods get no content type.
                req.ContentType = "application/json";
            }
            else if (method == Net.Http.HttpMethod.Patch)
                req.ContentType = "text/plain;charset=UTF-8";

            // Kept outside the try so that the finally can dispose the request stream after the
            // response has been read.
            Stream postStrm = null;
            if (messageBody != null)
            {
                // Dates are written in ISO 8601 form.
                string postDt = JsonConvert.SerializeObject(messageBody, new JsonSerializerSettings() { DateFormatHandling = DateFormatHandling.IsoDateFormat });
                byte[] postBytes = Encoding.UTF8.GetBytes(postDt);

                postStrm = req.GetRequestStream();
                postStrm.Write(postBytes, 0, postBytes.Length);
            }

            try
            {
                // HttpWebRequest throws WebException for an error HTTP status, so only successful
                // replies are parsed here.
                using (WebResponse resp = req.GetResponse())
                {
                    result = DeserializeApiResponse<T>(resp);
                }
            }
            catch (WebException ex)
            {
                // An error reply usually still carries a JSON envelope with the API's status and
                // message. Only when there is no response or its body is not valid JSON is the
                // original WebException rethrown.
                result = DeserializeApiResponse<T>(ex.Response as HttpWebResponse);
                if (result == null)
                    throw;
            }
            finally
            {
                if (postStrm != null)
                    postStrm.Dispose();
            }

            // With false, the caller gets the envelope whatever its status and nothing is printed.
            if (handleNonZeroStatusCode)
            {
                // Any status other than StatusCode.Success prints "Error!" and the message, then
                // throws ApiCallException with the parsed response.
                if (result.StatusCode != StatusCode.Success)
                {
                    // Error occurred, write to the screen and throw an exception
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("  Error!");
                    Console.ResetColor();
                    Console.WriteLine("    " + result.Message);

                    throw new ApiCallException(result);
                }

                // The green is left set and is cleared by the ResetColor at the start of the next
                // request.
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("\tSuccess!");
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null response or a body that fails with JsonReaderException. Other
        /// Json.NET exceptions propagate. The whole body is read before parsing, and the stream is
        /// disposed either way.
        /// </summary>
        private static BasicResponse<T> DeserializeApiResponse<T>(WebResponse resp)
        {
            BasicResponse<T> result = null;
            if (resp != null)
            {
                string contentResponse = null;
                using (Stream contentStream = resp.GetResponseStream())
                using (StreamReader srContent = new StreamReader(contentStream))
                {
                    contentResponse = srContent.ReadToEnd();
                }

                try
                {
                    result = JsonConvert.DeserializeObject<BasicResponse<T>>(contentResponse);
                }
                catch (JsonReaderException)
                { }
            }
            return result;
        }
    }



}
