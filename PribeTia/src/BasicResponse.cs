/*
 * Holds the API's reply envelope: status code and group, message, details, tracking id and a
 * result. The generic subclass replaces the untyped Result with a typed one, so Json.NET fills a T
 * directly, and Create copies another envelope into that shape.
 */
using SysaRio.Api.ServiceModel.Channels;

namespace PribeTia
{
    public class BasicResponse : IBasicResponse
    {
        public string Message { get; set; }
        public object Result { get; set; }
        public int StatusCode { get; set; }
        public string StatusGroup { get; set; }
        public object[] Details { get; set; }

        public string ResponseTrackingId { get; set; }

        protected BasicResponse() { }
    }

    public sealed class BasicResponse<T> : BasicResponse, IBasicResponse
    {
        /// <summary>
        /// Hides the base Result. Code that sees the object as BasicResponse reads the base
        /// property, which this type never sets.
        /// </summary>
        public new T Result { get; set; }

        private BasicResponse() { }

        /// <summary>
        /// Casts source.Result to T, which throws InvalidCastException when the value is not a T.
        /// ResponseTrackingId is not copied.
        /// </summary>
        public static BasicResponse<T> Create(IBasicResponse source)
        {
            BasicResponse<T> result = new BasicResponse<T>();
            result.Details = source.Details;
            result.Message = source.Message;
            result.Result = (T)source.Result;
            result.StatusCode = source.StatusCode;
            result.StatusGroup = source.StatusGroup;
            return result;
        }
    }
}
