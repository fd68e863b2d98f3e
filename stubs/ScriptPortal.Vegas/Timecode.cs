// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ScriptPortal.Vegas
{
    /// <summary>
    /// An immutable time value held as a whole number of nanoseconds; may be negative.
    /// Frame conversions use the current project's frame rate.
    /// </summary>
    public sealed class Timecode : IComparable, IComparable<Timecode>
    {
        private const long NanosPerSecond = 1000000000L;

        private static readonly Regex FullForm = new Regex(@"^(-)?(\d+):(\d{1,2}):(\d{1,2})\.(\d{1,9})$");
        private static readonly Regex SecondsForm = new Regex(@"^(-)?(\d+):(\d{1,2}):(\d{1,2})$");
        private static readonly Regex FramesForm = new Regex(@"^(-)?(\d+):(\d{1,2}):(\d{1,2}):(\d+)$");

        private long nanos;

        private Timecode()
        {
        }

        /// <summary>A time of that many nanoseconds, rounded to a whole nanosecond.</summary>
        public Timecode(double nanos)
        {
            this.nanos = (long)Math.Round(nanos, MidpointRounding.AwayFromZero);
        }

        /// <summary>Parses the text as <see cref="FromString"/> does.</summary>
        public Timecode(string text)
        {
            nanos = Parse(text);
        }

        public long Nanos => nanos;

        /// <summary>Whole frames at the current project's frame rate.</summary>
        public long FrameCount => (long)Math.Floor(nanos * FrameRate / NanosPerSecond + 1e-6);

        public static Timecode FromNanos(long nanos) => new Timecode { nanos = nanos };

        public static Timecode FromMilliseconds(double milliseconds) => new Timecode(milliseconds * 1e6);

        public static Timecode FromSeconds(double seconds) => new Timecode(seconds * 1e9);

        public static Timecode FromFrames(long frames) => new Timecode(frames * 1e9 / FrameRate);

        public static Timecode FromString(string text) => new Timecode(text);

        public double ToMilliseconds() => nanos / 1e6;

        /// <summary>"[-]hh:mm:ss.fffffffff", culture-invariant; FromString reads it back.</summary>
        public override string ToString()
        {
            long abs = Math.Abs(nanos);
            long seconds = abs / NanosPerSecond;
            return string.Format(CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}:{3:00}.{4:000000000}",
                nanos < 0 ? "-" : "", seconds / 3600, seconds / 60 % 60, seconds % 60, abs % NanosPerSecond);
        }

        private static double FrameRate
        {
            get
            {
                Project project = Project.Current;
                return project != null ? project.Video.FrameRate : ProjectVideo.DefaultFrameRate;
            }
        }

        /// <summary>Reads "hh:mm:ss.f…" (1-9 digits), "hh:mm:ss" or "hh:mm:ss:ff".</summary>
        private static long Parse(string text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            string s = text.Trim();
            Match m = FullForm.Match(s);
            bool fraction = m.Success;
            if (!m.Success) m = SecondsForm.Match(s);
            if (!m.Success) m = FramesForm.Match(s);
            if (!m.Success) throw new FormatException("Not a time: \"" + text + "\".");

            long hours = ParseNumber(m.Groups[2].Value, text);
            long minutes = ParseNumber(m.Groups[3].Value, text);
            long seconds = ParseNumber(m.Groups[4].Value, text);
            if (minutes >= 60 || seconds >= 60) throw new FormatException("Minutes and seconds must be below 60: \"" + text + "\".");

            long result = ((hours * 60 + minutes) * 60 + seconds) * NanosPerSecond;
            if (m.Groups.Count > 5)
            {
                string part = m.Groups[5].Value;
                if (fraction)
                    result += ParseNumber(part.PadRight(9, '0'), text);
                else
                    result += (long)Math.Round(ParseNumber(part, text) * 1e9 / FrameRate, MidpointRounding.AwayFromZero);
            }
            return m.Groups[1].Success ? -result : result;
        }

        private static long ParseNumber(string digits, string text)
        {
            if (!long.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out long value) || value > int.MaxValue * 1000L)
                throw new FormatException("Time out of range: \"" + text + "\".");
            return value;
        }

        public int CompareTo(Timecode other) => other is null ? 1 : nanos.CompareTo(other.nanos);

        public int CompareTo(object obj)
        {
            if (obj is null) return 1;
            if (obj is Timecode other) return CompareTo(other);
            throw new ArgumentException("Object is not a Timecode.", nameof(obj));
        }

        public override bool Equals(object obj) => obj is Timecode other && other.nanos == nanos;

        public override int GetHashCode() => nanos.GetHashCode();

        public static bool operator ==(Timecode a, Timecode b) => a is null ? b is null : !(b is null) && a.nanos == b.nanos;

        public static bool operator !=(Timecode a, Timecode b) => !(a == b);

        public static Timecode operator +(Timecode a, Timecode b) => FromNanos(Value(a, nameof(a)) + Value(b, nameof(b)));

        public static Timecode operator -(Timecode a, Timecode b) => FromNanos(Value(a, nameof(a)) - Value(b, nameof(b)));

        public static bool operator <(Timecode a, Timecode b) => Value(a, nameof(a)) < Value(b, nameof(b));

        public static bool operator >(Timecode a, Timecode b) => Value(a, nameof(a)) > Value(b, nameof(b));

        public static bool operator <=(Timecode a, Timecode b) => Value(a, nameof(a)) <= Value(b, nameof(b));

        public static bool operator >=(Timecode a, Timecode b) => Value(a, nameof(a)) >= Value(b, nameof(b));

        private static long Value(Timecode t, string name)
        {
            if (t is null) throw new ArgumentNullException(name);
            return t.nanos;
        }
    }
}
