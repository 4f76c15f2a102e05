/*
 * Result wrapper with a message and an attached object; Success starts true, so failure paths must
 * clear it.
 */
using PribeTia.ControlService;
using System;

namespace PribeTia.Methods
{
    [Serializable]
    public class Response
    {
        public string Message { get; set; }
        public bool Success { get; set; }

        public Object ThisObject { get; set; }
        public Response()
        {
            Success = true;
        }
    }
}
