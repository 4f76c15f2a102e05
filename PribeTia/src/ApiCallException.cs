/*
 * Turns an API response with a non-success status into an exception whose message carries the
 * group, the zero-padded code and the text, and keeps the response for callers.
 */
using System;
using SysaRio.Api.ServiceModel.Channels;

namespace PribeTia
{
    public class ApiCallException : Exception
    {
        public IBasicResponse Response { get; set; }

        /// <summary>
        /// For example, group "Auth", code 12 and message "Denied" give "StatusCode Auth/0012:
        /// Denied". A blank group drops the prefix: "StatusCode 0012: Denied".
        /// </summary>
        public ApiCallException(IBasicResponse basicResponse) : base(
            string.Format("StatusCode {0}{1:D4}: {2}",
                (string.IsNullOrWhiteSpace(basicResponse.StatusGroup) ? string.Empty : basicResponse.StatusGroup + "/"),
                basicResponse.StatusCode, basicResponse.Message))
        {
            this.Response = basicResponse;
        }
    }
}
