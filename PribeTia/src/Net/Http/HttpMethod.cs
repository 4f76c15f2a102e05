/*
 * Adds a shared PATCH method, which ApiConnector compares against to choose a text/plain content
 * type.
 */
using System.Net.Http;

namespace PribeTia.Net.Http
{
    public class HttpMethod : System.Net.Http.HttpMethod
    {
        private static System.Net.Http.HttpMethod HttpMethod_Patch = new System.Net.Http.HttpMethod("PATCH");
        public static System.Net.Http.HttpMethod Patch { get { return HttpMethod_Patch; } }

        public HttpMethod(string method) : base(method)
        {
        }
    }
}
