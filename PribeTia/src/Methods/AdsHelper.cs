/*
 * Wraps a REST GET to the configured ADS address and returns its JSON body as an AdsResponse. The
 * AdsConnector constructor reads the base URL and credentials from the engine control service. The
 * caller then sets UrlParms and passes the connector to the static MakeAdsCall. That call builds
 * an HttpClient from the connector and parses a successful body into a JObject. A non-success
 * status comes back as Success = false, and exceptions are logged and rethrown.
 */
using PribeTia.ControlService;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace PribeTia.Methods
{
    /// <summary>
    /// Success and Message come from Response, so a new AdsResponse starts with Success = true.
    /// </summary>
    public class AdsResponse : Response
    {
        /// <summary>
        /// Holds the deserialized body as read, while ParsedResult holds the same content reparsed
        /// as a JObject.
        /// </summary>
        public object FullRestResponse { get; set; }

        public dynamic ParsedResult { get; set; }
    }

    public class AdsConnector
    {
        #region Properties
        public string BaseUrl { get; set; }
        public string AdsCollection { get; set; }
        public string UrlParms { get; set; }
        public string JsonFormat { get; set; }
        public AuthenticationHeaderValue Auth { get; set; }
        public MediaTypeWithQualityHeaderValue Type { get; set; }
        #endregion


        #region ConstructorSection

        /// <summary>
        /// Fills only BaseUrl, JsonFormat, Auth and Type, so UrlParms stays null until the caller
        /// sets the request path.
        /// </summary>
        public AdsConnector()
        {
            using (var svc = EngineControlServiceClient.Create())
            {
                EngineConfiguration cfg = svc.GetConfiguration();
                                
                BaseUrl         = cfg.AdsBaseApiUrl;
                JsonFormat      = "?$format=json";
                // Basic credentials are "user:password" encoded as UTF-8 and then Base64, as the
                // Basic scheme expects.
                Auth            = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(cfg.AdsDbUserName + ":" + cfg.AdsDbPassword)));
                Type            = new MediaTypeWithQualityHeaderValue("application/json");
            }
        }
        #endregion
       public static AdsResponse MakeAdsCall(AdsConnector c)
            {
            AdsResponse adsResponse = new AdsResponse();

            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(c.BaseUrl);
                client.DefaultRequestHeaders.Authorization = c.Auth;
                client.DefaultRequestHeaders.Accept.Add(c.Type);

                string urlConstruction = c.BaseUrl+c.UrlParms+c.JsonFormat;
                Log4Net.LogDebug("MakeAdsCall URL: " + urlConstruction);

                // The relative path UrlParms + JsonFormat resolves against BaseAddress, and
                // .Result blocks the calling thread until the response arrives.
                HttpResponseMessage adsResponseMessage = client.GetAsync(c.UrlParms + c.JsonFormat).Result;
                if (adsResponseMessage.IsSuccessStatusCode)
                {
                    Task<object> oResponse = adsResponseMessage.Content.ReadAsAsync<object>();
                    // The body is turned back into text and parsed with JObject.Parse, so it must
                    // be a JSON object, and parse errors reach the catch below.
                    JObject resultJObj = JObject.Parse(oResponse.Result.ToString());
                    adsResponse.FullRestResponse = oResponse.Result;
                    adsResponse.ParsedResult = resultJObj;

                    return adsResponse;

                }
                else
                {
                    Log4Net.LogDebug("MakeAdsCall adsResponse: " + (int)adsResponseMessage.StatusCode + " " + adsResponseMessage.ReasonPhrase);
                    adsResponse.Success = false;
                }
            }
            catch (Exception ex)
            {
                Log4Net.LogError(ex.StackTrace);

                adsResponse.Success = false;
                adsResponse.Message = ex.Message;
                // Rethrows after logging, so on an exception the caller gets the exception and
                // never this response object.
                throw;
            }
            return adsResponse;


        }

    }
}
