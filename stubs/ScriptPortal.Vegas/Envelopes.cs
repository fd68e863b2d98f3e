// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System;

namespace ScriptPortal.Vegas
{
    /// <summary>A video event's envelopes in the order added.</summary>
    public class Envelopes : ItemList<Envelope>
    {
        internal Envelopes()
        {
        }

        public void Add(Envelope envelope)
        {
            if (envelope == null) throw new ArgumentNullException(nameof(envelope));
            if (!Items.Contains(envelope)) Items.Add(envelope);
        }
    }

    public enum EnvelopeType
    {
        Velocity
    }

    public enum CurveType
    {
        Linear
    }

    /// <summary>An envelope over an event; point X values are relative to the event start.</summary>
    public class Envelope
    {
        public Envelope(EnvelopeType type)
        {
            Type = type;
            Points = new EnvelopePoints();
        }

        public EnvelopeType Type { get; }

        public EnvelopePoints Points { get; }

        /// <summary>
        /// Linear between points, the end value outside them; 1.0 (normal speed) with no points.
        /// </summary>
        public double ValueAt(Timecode x)
        {
            if (x == null) throw new ArgumentNullException(nameof(x));
            var points = Points.Items;
            if (points.Count == 0) return 1.0;
            if (x < points[0].X) return points[0].Y;
            for (int i = points.Count - 1; i >= 0; i--)
            {
                EnvelopePoint p = points[i];
                if (x < p.X) continue;
                if (i == points.Count - 1 || x == p.X) return p.Y;
                EnvelopePoint next = points[i + 1];
                double t = (double)(x.Nanos - p.X.Nanos) / (next.X.Nanos - p.X.Nanos);
                return p.Y + (next.Y - p.Y) * t;
            }
            return points[0].Y;
        }

        internal Envelope Clone()
        {
            Envelope copy = new Envelope(Type);
            foreach (EnvelopePoint p in Points.Items) copy.Points.Items.Add(new EnvelopePoint(p.X, p.Y, p.Curve));
            return copy;
        }
    }

    /// <summary>An envelope's points in X order; equal X values keep insertion order.</summary>
    public class EnvelopePoints : ItemList<EnvelopePoint>
    {
        internal EnvelopePoints()
        {
        }

        /// <summary>The point at exactly x, or null.</summary>
        public EnvelopePoint GetPointAtX(Timecode x) => Items.Find(p => p.X == x);

        public void Add(EnvelopePoint point)
        {
            if (point == null) throw new ArgumentNullException(nameof(point));
            InsertSorted(point, p => p.X);
        }

        public void Clear() => Items.Clear();
    }

    public class EnvelopePoint
    {
        public EnvelopePoint(Timecode x, double y)
            : this(x, y, CurveType.Linear)
        {
        }

        public EnvelopePoint(Timecode x, double y, CurveType curve)
        {
            X = x ?? throw new ArgumentNullException(nameof(x));
            Y = y;
            Curve = curve;
        }

        public Timecode X { get; }

        public double Y { get; set; }

        public CurveType Curve { get; set; }
    }
}
