/*
 * Checks the TelmeNix helpers with fixed inputs: value conversions that fall back to defaults, the
 * ANSI colour writer, dictionary and list extensions, and string formatting and comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TelmeNix;
using TelmeNix.Collections.Generic;
using TelmeNix.Text;
using Xunit;

namespace PribeTia.Tests
{
    public class TelmeNixTests
    {
        [Fact]
        public void DBNullConversionsTreatNullAndBlankAsDefaults()
        {
            // DBNull, null and blank values convert to the type's default or to null, and an
            // unparseable date becomes MinValue instead of throwing.
            Assert.Equal(0, TelmeNix.DBNull.ToInt32(System.DBNull.Value));
            Assert.Equal(42, "42".ToInt32());
            Assert.Null(TelmeNix.DBNull.ToNullableInt32("  "));
            Assert.False(TelmeNix.DBNull.ToBoolean(null));
            Assert.True("true".ToBoolean());
            Assert.Equal(string.Empty, TelmeNix.DBNull.ToString(System.DBNull.Value));
            Assert.Equal(new TimeSpan(14, 5, 9), "14:05:09".ToTimeSpan());
            Assert.Equal(DateTime.MinValue, "not a date".ToDateTime());
            Assert.Equal(ProcessingState.HistoricRecord, 4.ToEnum<ProcessingState>());
            // "1" is not accepted as a boolean and throws FormatException.
            Assert.Throws<FormatException>(() => TelmeNix.DBNull.ToNullableBoolean("1"));
        }

        private static string WriteAnsi(string text)
        {
            var stream = new MemoryStream();
            // The writer is disposed before the stream is read so that its buffered output reaches
            // the stream.
            using (var writer = new AnsiConsoleTextWriter(stream, new UTF8Encoding(false)))
                writer.Write(text);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        [Fact]
        public void AnsiWriterTranslatesColourCodes()
        {
            Assert.Equal("\u001b[31m\u001b[104mred on blue\u001b[0m", WriteAnsi("$rBred on blue$x"));
            // "$$" writes a literal dollar sign.
            Assert.Equal("a $r b", WriteAnsi("a $$r b"));
            // A repeated code is written again; the letter after a code can be read as a further
            // code (y) or kept as text (x).
            Assert.Equal("\u001b[92mx\u001b[92m\u001b[43m", WriteAnsi("$Gx$Gy"));
            // A "$" followed by a space is dropped together with that space.
            Assert.Equal("plain", WriteAnsi("$ plain"));
            Assert.Equal("\u001b[31m: $r", WriteAnsi("$r: $$r"));
        }

        [Fact]
        public void CollectionExtensionsHandleMissingKeysAndNullLists()
        {
            IDictionary<string, int> map = new Dictionary<string, int> { { "a", 1 } };
            Assert.Equal(1, map.ValueOrDefault("a"));
            // A missing key or a null key returns the default without throwing.
            Assert.Equal(0, map.ValueOrDefault("b"));
            Assert.Equal(0, map.ValueOrDefault(null));
            List<int> list = null;
            // AddOrCreate creates the list when it is null, so its result must be assigned back.
            list = list.AddOrCreate(5);
            Assert.Equal(new[] { 5 }, list);
            // The delegate comparer here is case-sensitive, so "x" and "X" both remain.
            Assert.Equal(new[] { "x", "X" }, new[] { "x", "X", "x" }.Distinct(DelegateEqualityComparer<string>.Create((a, b) => a == b)));
        }

        [Fact]
        public void TextAndStringHelpersFormatAndCompare()
        {
            // This overload formats its argument with the pattern before appending the newline.
            var sql = new StringBuilder().AppendLine("where d >= '{0:MM/dd/yyyy}'", new DateTime(2024, 3, 7));
            Assert.Equal("where d >= '03/07/2024'" + Environment.NewLine, sql.ToString());
            Assert.Equal("250", "+ 2 50".RegexReplace(@"[\s+]", ""));
            // Passing false makes the case difference count for nothing (score 1); by default case
            // is compared and the score falls below 0.5.
            Assert.Equal(1D, TelmeNix.Extensions.JaroWinklerDistance("MAIN", "main", false));
            Assert.True(TelmeNix.Extensions.JaroWinklerDistance("MAIN", "main") < 0.5);
            Assert.Equal(0.961, TelmeNix.Extensions.JaroWinklerDistance("MARTHA", "MARHTA"), 3);
        }
    }
}
