using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TelmeNix
{
    /// <summary>
    /// This class represents the standard system console, but specialized to support ANSI escape sequences.
    /// </summary>
    public class AnsiConsoleTextWriter : StreamWriter
    {
        /// <summary>
        /// Written for "$x"; resets both foreground and background colors to the terminal default.
        /// </summary>
        private const string ResetSequence = "\u001b[0m";

        /// <summary>
        /// Matches "$" plus one or two code characters, unless preceded by a backslash. The second
        /// character picks the background. A space in either position means "leave this color
        /// unchanged", because space has no entry in ColorCodeMap.
        /// </summary>
        private static readonly Regex RegexColorCodeEscapeSequence = new Regex(@"(?<!\\)\$[ rgbcmykwRGBCMYKW]{1,2}", RegexOptions.Compiled);

        /// <summary>
        /// Values are ANSI SGR foreground codes: 30-37 for the normal palette (lower-case) and
        /// 90-97 for the bright palette (upper-case). The background code for the same letter is
        /// the value plus 10, so 'r' gives 41 and 'R' gives 101.
        /// </summary>
        private static readonly IReadOnlyDictionary<char, byte> ColorCodeMap =
            new ReadOnlyDictionary<char, byte>(
                new Dictionary<char, byte>
                {
                    {  'k', 30},
                    {  'r', 31},
                    {  'g', 32},
                    {  'y', 33},
                    {  'b', 34},
                    {  'm', 35},
                    {  'c', 36},
                    {  'w', 37},
                    {  'K', 90},
                    {  'R', 91},
                    {  'G', 92},
                    {  'Y', 93},
                    {  'B', 94},
                    {  'M', 95},
                    {  'C', 96},
                    {  'W', 97}
                });

        /// <summary>
        /// Initializes a new <see cref="AnsiConsoleTextWriter"/> instance.
        /// </summary>
        /// <param name="stream">The console <see cref="Stream"/> as a backing store.</param>
        /// <param name="encoding">The <see cref="Encoding"/> to use.</param>
        public AnsiConsoleTextWriter(Stream stream, Encoding encoding) : base(stream, encoding)
        {
            // Every write is flushed at once, so colored text appears immediately rather than
            // sitting in the buffer and interleaving out of order with output written to the same
            // console elsewhere.
            AutoFlush = true;
        }

        /// <summary>
        /// Writes the string representation of a format specification contained in <paramref name="format"/> and an object to the text stream.
        /// </summary>
        /// <param name="format">A format string that contains zero or more format items.</param>
        /// <param name="arg0">The object to write using <paramref name="format"/>.</param>
        public override void Write(string format, object arg0)
        {
            // Codes are translated in the format string only, before formatting. A color code that
            // arrives inside arg0 is written literally.
            format = ReplaceEscapeSequence(format);

            base.Write(format, arg0);
        }

        /// <summary>
        /// Writes the string representation of a format specification contained in <paramref name="format"/> and a number of objects to the text stream.
        /// </summary>
        /// <param name="format">A format string that contains zero or more format items.</param>
        /// <param name="arg0">The first object to write using <paramref name="format"/>.</param>
        /// <param name="arg1">The second object to write using <paramref name="format"/>.</param>
        public override void Write(string format, object arg0, object arg1)
        {
            format = ReplaceEscapeSequence(format);

            base.Write(format, arg0, arg1);
        }

        /// <summary>
        /// Writes the string representation of a format specification contained in <paramref name="format"/> and a number of objects to the text stream.
        /// </summary>
        /// <param name="format">A format string that contains zero or more format items.</param>
        /// <param name="arg0">The first object to write using <paramref name="format"/>.</param>
        /// <param name="arg1">The second object to write using <paramref name="format"/>.</param>
        /// <param name="arg2">The third object to write using <paramref name="format"/>.</param>
        public override void Write(string format, object arg0, object arg1, object arg2)
        {
            format = ReplaceEscapeSequence(format);

            base.Write(format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Writes the string representation of a format specification contained in <paramref name="format"/> and a number of objects to the text stream.
        /// </summary>
        /// <param name="format">A format string that contains zero or more format items.</param>
        /// <param name="arg">The objects to write using <paramref name="format"/>.</param>
        public override void Write(string format, params object[] arg)
        {
            // Codes inside the params arguments are not translated; only the format string is.
            format = ReplaceEscapeSequence(format);

            base.Write(format, arg);
        }

        /// <summary>
        /// Writes a string to the text stream.
        /// </summary>
        /// <param name="value">The string to write.</param>
        public override void Write(string value)
        {
            // Every string write passes through the translation. A literal dollar sign followed by
            // a code letter must be written as "$$".
            value = ReplaceEscapeSequence(value);

            base.Write(value);
        }

        /// <summary>
        /// Writes the string representation of a format specification contained in <paramref name="format"/> and an object, followed by a line terminator, to the text stream.
        /// </summary>
        /// <param name="format">A format string that contains zero or more format items.</param>
        /// <param name="arg0">The object to write using <paramref name="format"/>.</param>
        public override void WriteLine(string format, object arg0)
        {
            format = ReplaceEscapeSequence(format);

            base.WriteLine(format, arg0);
        }

        /// <summary>
        /// Writes the string representation of a format specification contained in <paramref name="format"/> and a number of objects, followed by a line terminator, to the text stream.
        /// </summary>
        /// <param name="format">A format string that contains zero or more format items.</param>
        /// <param name="arg0">The first object to write using <paramref name="format"/>.</param>
        /// <param name="arg1">The second object to write using <paramref name="format"/>.</param>
        public override void WriteLine(string format, object arg0, object arg1)
        {
            format = ReplaceEscapeSequence(format);

            base.WriteLine(format, arg0, arg1);
        }

        /// <summary>
        /// Writes the string representation of a format specification contained in <paramref name="format"/> and a number of objects, followed by a line terminator, to the text stream.
        /// </summary>
        /// <param name="format">A format string that contains zero or more format items.</param>
        /// <param name="arg0">The first object to write using <paramref name="format"/>.</param>
        /// <param name="arg1">The second object to write using <paramref name="format"/>.</param>
        /// <param name="arg2">The third object to write using <paramref name="format"/>.</param>
        public override void WriteLine(string format, object arg0, object arg1, object arg2)
        {
            format = ReplaceEscapeSequence(format);

            base.WriteLine(format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Writes the string representation of a format specification contained in <paramref name="format"/> and a number of objects, followed by a line terminator, to the text stream.
        /// </summary>
        /// <param name="format">A format string that contains zero or more format items.</param>
        /// <param name="arg">The objects to write using <paramref name="format"/>.</param>
        public override void WriteLine(string format, params object[] arg)
        {
            format = ReplaceEscapeSequence(format);

            base.WriteLine(format, arg);
        }

        /// <summary>
        /// Writes a string, followed by a line terminator, to the text stream.
        /// </summary>
        /// <param name="value">The string to write.</param>
        public override void WriteLine(string value)
        {
            value = ReplaceEscapeSequence(value);

            base.WriteLine(value);
        }

        /// <summary>
        /// Translates the inline color codes in source into ANSI sequences. For example, "$rB"
        /// becomes ESC[31m ESC[104m: foreground 31 for 'r', and background 94 + 10 = 104 for 'B'. A
        /// null source yields an empty string, because a StringBuilder built from null is empty.
        /// </summary>
        private static string ReplaceEscapeSequence(string source)
        {
            StringBuilder temporary = new StringBuilder(source);
            // "$$" is turned into "\$" so the regex lookbehinds skip it. The backslash is removed
            // again at the end, leaving a literal "$". This must run before "$x" and the regex
            // match, and the final unescape runs after them.
            temporary = temporary.Replace("$$", "\\$");
            // An unescaped "$x" is the reset. 'x' is not in the color regex's character set.
            temporary = new StringBuilder(Regex.Replace(temporary.ToString(), @"(?<!\\)\$x", ResetSequence));

            // The match runs on a snapshot of the text. Each match is replaced at its own
            // position, last first, so the positions of the earlier ones still hold and an
            // escaped code or a longer code that starts with the same text is left alone.
            MatchCollection matches = RegexColorCodeEscapeSequence.Matches(temporary.ToString());

            foreach (Match match in matches.OfType<Match>().Reverse())
            {
                string foreground = string.Empty;
                string background = string.Empty;
                // Index 0 is the '$', so index 1 is always the first code character.
                char foregroundCode = match.Value[1];
                // '\0' marks "no background". It is not a key in ColorCodeMap, so the background
                // stays empty.
                char backgroundCode = match.Length == 3 ? match.Value[2] : '\0';

                // A code with no map entry, such as a space, leaves foreground empty. No sequence
                // is then emitted for it.
                foreground = !ColorCodeMap.ContainsKey(foregroundCode) ? foreground : ColorCodeMap[foregroundCode].ToString();
                // Adding 10 moves any foreground code into the matching background range: 31 to
                // 41, 97 to 107.
                background = !ColorCodeMap.ContainsKey(backgroundCode) ? background : (ColorCodeMap[backgroundCode] + 10).ToString();

                if (!string.IsNullOrWhiteSpace(foreground))
                {
                    foreground = string.Format("\u001b[{0}m", foreground);
                }

                if (!string.IsNullOrWhiteSpace(background))
                {
                    background = string.Format("\u001b[{0}m", background);
                }

                // A code that sets neither color, such as "$ " or "$  ", is replaced with an empty
                // string, so it disappears from the output.
                temporary = temporary.Remove(match.Index, match.Length).Insert(match.Index, string.Format("{0}{1}", foreground, background));
            }

            // Runs last, so that "$$" from the caller ends up as a single literal "$".
            temporary = temporary.Replace(@"\$", "$");

            return temporary.ToString();
        }
    }
}
