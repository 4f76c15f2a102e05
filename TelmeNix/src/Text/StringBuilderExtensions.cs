using System.Text;

namespace TelmeNix.Text
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends the formatted text and a line terminator, for example AppendLine("{0:MM/dd/yyyy}", date).
        /// </summary>
        public static StringBuilder AppendLine(this StringBuilder source, string format, params object[] args)
        {
            return source.AppendFormat(format, args).AppendLine();
        }
    }
}
