// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System;
using System.Collections.Generic;

namespace ScriptPortal.Vegas
{
    /// <summary>A timeline marker.</summary>
    public class Marker
    {
        public Marker(Timecode position)
            : this(position, "")
        {
        }

        public Marker(Timecode position, string label)
        {
            Position = position ?? throw new ArgumentNullException(nameof(position));
            Label = label ?? "";
        }

        public Timecode Position { get; }

        /// <summary>Never null.</summary>
        public string Label { get; }
    }

    /// <summary>The project's markers in Position order; equal positions are allowed.</summary>
    public class MarkerList : ItemList<Marker>
    {
        internal MarkerList()
        {
        }

        public void Add(Marker marker)
        {
            if (marker == null) throw new ArgumentNullException(nameof(marker));
            if (!Items.Contains(marker)) InsertSorted(marker, m => m.Position);
        }

        public bool Remove(Marker marker) => Items.Remove(marker);

        public void Clear() => Items.Clear();
    }

    /// <summary>A timeline region: a labelled span; Length may be 0.</summary>
    public class Region
    {
        private string label;

        public Region(Timecode position, Timecode length)
            : this(position, length, "")
        {
        }

        public Region(Timecode position, Timecode length, string label)
        {
            Position = position ?? throw new ArgumentNullException(nameof(position));
            Length = length ?? throw new ArgumentNullException(nameof(length));
            Label = label;
        }

        public Timecode Position { get; }

        public Timecode Length { get; }

        public Timecode End => Position + Length;

        public string Label
        {
            get => label;
            set => label = value ?? "";
        }
    }

    /// <summary>
    /// The project's regions in Position order; [0] is the earliest. Insert and the indexer
    /// setter are not supported, since the list keeps its own order.
    /// </summary>
    public class RegionList : ItemList<Region>, IList<Region>
    {
        internal RegionList()
        {
        }

        /// <summary>Adds at the region's Position.</summary>
        public void Add(Region region)
        {
            if (region == null) throw new ArgumentNullException(nameof(region));
            if (!Items.Contains(region)) InsertSorted(region, r => r.Position);
        }

        public bool Remove(Region region) => Items.Remove(region);

        public void Clear() => Items.Clear();

        Region IList<Region>.this[int index]
        {
            get => Items[index];
            set => throw new NotSupportedException("Regions keep Position order; use Add.");
        }

        bool ICollection<Region>.IsReadOnly => false;

        int IList<Region>.IndexOf(Region region) => Items.IndexOf(region);

        void IList<Region>.Insert(int index, Region region) => throw new NotSupportedException("Regions keep Position order; use Add.");

        void IList<Region>.RemoveAt(int index) => Items.RemoveAt(index);

        bool ICollection<Region>.Contains(Region region) => Items.Contains(region);

        void ICollection<Region>.CopyTo(Region[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);
    }
}
