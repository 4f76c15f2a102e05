/*
 * Holds one parsed log entry: time, thread, mode, shortened contents and HTML-encoded overflow
 * text.
 */
namespace PribeTia.Models
{
    public class LogLine
    {
        public System.DateTime LineTime { get; set; }
        public string LineContents { get; set; }
        public string LineContentsOverflow { get; set; }
        public string Mode { get; set; }
        public int Thread { get; set; }
    }
}
