using System.Collections.Generic;
using System.IO;

namespace PribeTia.Models
{
    public class LogFile
    {
        public System.DateTime TimeRetrieved { get; set; }
        public List<LogLine> Lines { get; set; }

        /// <summary>
        /// Reads the log4net output and folds continuation lines into the entry before them.
        /// </summary>
        public static LogFile GetLogFile()
        {
            LogFile retVal = new LogFile();
            retVal.TimeRetrieved = System.DateTime.Now;
            retVal.Lines = new List<LogLine>();
            try
            {
                // FileShare.ReadWrite lets this read the file while the logger still has it open
                // for writing.
                using (FileStream fs = new FileStream("log.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        while (sr.Peek() >= 0)
                        {
                            string s = sr.ReadLine();
                            // A line that starts with the layout's date and thread is a new entry,
                            // for example "2020-01-01 10:00:00,123 [7] DEBUG - text". The time is
                            // the text before the first comma and the thread is the text inside
                            // the first brackets.
                            if (System.Text.RegularExpressions.Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d,\d+ \["))
                            {                     

                                string ptime = s.Split(',')[0];
                                string pthread = s.Split('[', ']')[1];

                                string psub = s.Substring(s.IndexOf(']') + 1);
                                string pmode = psub.Substring(0, (psub.IndexOf('-') - 1));
                                string pbody = psub.Substring(psub.IndexOf('-') + 1);

                                string plineoverflow = "";

                                LogLine item = new LogLine();
                                item.LineTime = System.Convert.ToDateTime(ptime);
                                item.Thread = System.Convert.ToInt32(pthread);
                                item.Mode = pmode;

                                // Bodies over 100 characters are cut before the first colon, or
                                // after 100 characters without one, and the full line is kept in
                                // the overflow.
                                if(pbody.Length > 100)
                                {
                                    plineoverflow = System.Net.WebUtility.HtmlEncode(s);
                                    pbody = pbody.Substring(0, pbody.IndexOf(':') > 0 ? pbody.IndexOf(':') : 100);
                                    pbody = pbody + "...";
                                }

                                item.LineContentsOverflow = plineoverflow;
                                item.LineContents = pbody;
                                retVal.Lines.Add(item);
                            }
                            else
                            {
                                // A continuation line starts the overflow from "Mode - contents"
                                // and adds each line after an HTML break and indent, its text
                                // HTML-encoded as the overflow is shown as HTML. A
                                // continuation line before any entry throws and lands in the
                                // catch.
                                if(retVal.Lines[(retVal.Lines.Count - 1)].LineContentsOverflow == "")
                                {
                                    retVal.Lines[(retVal.Lines.Count - 1)].LineContentsOverflow = System.Net.WebUtility.HtmlEncode(retVal.Lines[(retVal.Lines.Count - 1)].Mode + " - " + retVal.Lines[(retVal.Lines.Count - 1)].LineContents);
                                }
                                retVal.Lines[(retVal.Lines.Count - 1)].LineContentsOverflow = (retVal.Lines[(retVal.Lines.Count - 1)].LineContentsOverflow + "<br />&nbsp;&nbsp;&nbsp;&nbsp;" + System.Net.WebUtility.HtmlEncode(s));
                            }
                        }
                    }
                }
            }
            catch
            {
                // On any failure the lines read so far are kept and one error line is added.
                LogLine newLine = new LogLine();
                newLine.LineTime = System.DateTime.Now;
                newLine.Thread = 1;
                newLine.LineContents = "There was an error reading the file";
                retVal.Lines.Add(newLine);
            }


            return retVal;
        }

    }
}
