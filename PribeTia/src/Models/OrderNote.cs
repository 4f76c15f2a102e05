/*
 * Creates an order note by trimming its text, posting it through the API connector and keeping the
 * id that comes back. A second static call then ties an existing note to an order with a PATCH.
 * Callers create the note first, so that they have the id to pass to the link call.
 */
using SysaRio.Api.ServiceModel.DataTransfer;
using PribeTia.Net.Http;

namespace PribeTia.Models
{
    public class OrderNote
    {
        public string Content { get; set; }
        public OrderNoteRequest OrderNoteRequest { get; set; }
        public BasicResponse<int> BasicResponse { get; set; }
        public int NewOrderNoteId { get; set; }

        public static OrderNote PopulateOrderNote(string note)
        {
            // Text longer than 500 characters is cut to its first 500, so a 620-character note
            // loses its last 120.
            if (note.Length > 500)
            {
                note = note.Substring(0, 500);
            }
            // Every note is sent with the same fixed type and person values.
            var noteRequest = new OrderNoteRequest()
            {
                Content = note,
                NoteTypeId = 1,
                PersonId = 1
            };
            Log4Net.LogDebug("Making Note with Text : " + note);
            Log4Net.LogDebug("Transmitting Note : " + noteRequest.ToJson());
            var newNote = new OrderNote()
            {
                OrderNoteRequest = noteRequest,
                BasicResponse = ApiConnector.Request<int>("OrderNotes/", System.Net.Http.HttpMethod.Post, noteRequest)
            };
            // Copies the id from the POST response so that callers can hand it to OrderNoteLink as
            // noteId.
            newNote.NewOrderNoteId = newNote.BasicResponse.Result;
            Log4Net.LogDebug("Note Id : " + newNote.NewOrderNoteId);
            return newNote;
        }

        public static void OrderNoteLink(int orderId, int noteId)
        {
            // The PATCH has no body: the note id and the order id both go into the request path.
            ApiConnector.Request($"OrderNotes/{noteId}/!setOrderId={orderId}", HttpMethod.Patch, null);
            Log4Net.LogDebug("Made Request : " + $"OrderNotes/{noteId}/!setOrderId={orderId}");
            Log4Net.LogDebug("Note Creation completed");
        }
    }

}
