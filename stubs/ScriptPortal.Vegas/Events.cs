// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System;
using System.Collections.Generic;

namespace ScriptPortal.Vegas
{
    /// <summary>A timeline track; VideoTrack or AudioTrack.</summary>
    public abstract class Track
    {
        private string name = "";

        protected Track(int index)
        {
            Index = index;
            Events = new TrackEvents();
            Effects = new Effects();
        }

        internal Project Project { get; set; }

        public TrackEvents Events { get; }

        /// <summary>The position in Tracks; before the track is added, the constructor's value.</summary>
        public int Index { get; internal set; }

        public string Name
        {
            get => name;
            set => name = value ?? "";
        }

        public bool Selected { get; set; }

        public bool Mute { get; set; }

        public bool Solo { get; set; }

        public Effects Effects { get; }

        public abstract MediaType MediaType { get; }

        public bool IsVideo() => this is VideoTrack;

        public bool IsAudio() => this is AudioTrack;

        /// <summary>The project used for frame sizes of new events on this track.</summary>
        internal Project FrameProject => Project ?? Project.Current;
    }

    public class VideoTrack : Track
    {
        public VideoTrack(int index)
            : base(index)
        {
        }

        public override MediaType MediaType => MediaType.Video;

        public bool IsAdjustmentTrack { get; set; }

        public bool IsCompositingParent { get; set; }

        public bool IsCompositingChild { get; set; }

        public float CompositeLevel { get; set; } = 1f;

        public CompositeMode CompositeMode { get; set; } = CompositeMode.SrcAlpha;

        /// <summary>A new selected event with no take.</summary>
        public VideoEvent AddVideoEvent(Timecode start, Timecode length)
        {
            VideoEvent e = new VideoEvent(FrameProject) { Selected = true };
            e.Place(this, start, length);
            return e;
        }
    }

    public class AudioTrack : Track
    {
        public AudioTrack(int index)
            : base(index)
        {
        }

        public override MediaType MediaType => MediaType.Audio;

        public double Volume { get; set; } = 1.0;

        /// <summary>A new selected event with no take.</summary>
        public AudioEvent AddAudioEvent(Timecode start, Timecode length)
        {
            AudioEvent e = new AudioEvent { Selected = true };
            e.Place(this, start, length);
            return e;
        }
    }

    public enum CompositeMode
    {
        SrcAlpha
    }

    /// <summary>A track's events in Start order; equal starts keep insertion order.</summary>
    public class TrackEvents : ItemList<TrackEvent>
    {
        internal TrackEvents()
        {
        }

        public bool Contains(TrackEvent trackEvent) => Items.Contains(trackEvent);

        /// <summary>The event leaves the track and its group; its Track still reads this track.</summary>
        public bool Remove(TrackEvent trackEvent)
        {
            if (trackEvent == null || !Items.Remove(trackEvent)) return false;
            trackEvent.LeaveGroup();
            return true;
        }

        internal void Insert(TrackEvent trackEvent) => InsertSorted(trackEvent, e => e.Start);
    }

    /// <summary>An event on a track; VideoEvent or AudioEvent.</summary>
    public abstract class TrackEvent
    {
        private Timecode start = Timecode.FromNanos(0);
        private Timecode length = Timecode.FromNanos(0);
        private double playbackRate = 1.0;
        private string name = "";
        private Track track;

        internal TrackEvent()
        {
            Takes = new Takes();
            FadeIn = new Fade();
            FadeOut = new Fade();
        }

        /// <summary>Moves the event (keeping Length) and re-sorts its track.</summary>
        public Timecode Start
        {
            get => start;
            set
            {
                start = value ?? throw new ArgumentNullException(nameof(value));
                if (IsOnTrack)
                {
                    track.Events.Items.Remove(this);
                    track.Events.Insert(this);
                }
            }
        }

        /// <summary>Any value is stored, zero and negative included.</summary>
        public Timecode Length
        {
            get => length;
            set => length = value ?? throw new ArgumentNullException(nameof(value));
        }

        public Timecode End => start + length;

        public bool Selected { get; set; }

        public bool Mute { get; set; }

        public bool Locked { get; set; }

        public string Name
        {
            get => name;
            set => name = value ?? "";
        }

        /// <summary>The position in the track's events, or -1 once removed.</summary>
        public int Index => IsOnTrack ? track.Events.Items.IndexOf(this) : -1;

        /// <summary>
        /// Setting moves the event to that track, keeping its times; a track of the other kind
        /// throws. After removal the getter still returns the old track.
        /// </summary>
        public Track Track
        {
            get => track;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                CheckKind(value);
                if (value == track && IsOnTrack) return;
                if (IsOnTrack) track.Events.Items.Remove(this);
                track = value;
                track.Events.Insert(this);
            }
        }

        public Take ActiveTake { get; private set; }

        public Takes Takes { get; }

        public abstract MediaType MediaType { get; }

        public bool IsVideo() => this is VideoEvent;

        public bool IsAudio() => this is AudioEvent;

        public TrackEventGroup Group { get; internal set; }

        public bool IsGrouped => Group != null;

        /// <summary>Does not change Length.</summary>
        public double PlaybackRate
        {
            get => playbackRate;
            set
            {
                if (!(value > 0)) throw new ArgumentOutOfRangeException(nameof(value), value, "The playback rate must be above 0.");
                playbackRate = value;
            }
        }

        public Fade FadeIn { get; private set; }

        public Fade FadeOut { get; private set; }

        /// <summary>Sets PlaybackRate; Length is unchanged.</summary>
        public void AdjustPlaybackRate(double rate, bool adjust)
        {
            PlaybackRate = rate;
        }

        /// <summary>
        /// Splits at offset from Start. A new event takes the left part [Start, Start+offset) and
        /// is returned; this event becomes the right part and its takes advance by
        /// offset × PlaybackRate. The fade-in goes with the left part, the fade-out stays on the
        /// right. An offset outside (0, Length) changes nothing and returns null.
        /// </summary>
        public TrackEvent Split(Timecode offset)
        {
            if (offset == null) throw new ArgumentNullException(nameof(offset));
            if (offset.Nanos <= 0 || offset >= length) return null;

            TrackEvent left = Clone();
            left.Selected = Selected;
            left.FadeOut = new Fade();
            FadeIn = new Fade();
            left.Place(track, start, offset);

            Timecode advance = Timecode.FromNanos((long)Math.Round(offset.Nanos * playbackRate, MidpointRounding.AwayFromZero));
            foreach (Take take in Takes.Items) take.Offset += advance;
            length -= offset;
            Start = start + offset;
            return left;
        }

        /// <summary>
        /// An unselected, ungrouped copy on destination at start, with independent effects,
        /// keyframes and envelopes. A track of the other kind throws.
        /// </summary>
        public TrackEvent Copy(Track destination, Timecode start)
        {
            if (destination == null) throw new ArgumentNullException(nameof(destination));
            if (start == null) throw new ArgumentNullException(nameof(start));
            CheckKind(destination);
            TrackEvent copy = Clone();
            copy.Place(destination, start, length);
            return copy;
        }

        /// <summary>Puts a new event on destination.</summary>
        internal void Place(Track destination, Timecode start, Timecode length)
        {
            Length = length;
            this.start = start ?? throw new ArgumentNullException(nameof(start));
            track = destination ?? throw new ArgumentNullException(nameof(destination));
            track.Events.Insert(this);
        }

        internal bool IsOnTrack => track != null && track.Events.Items.Contains(this);

        internal void LeaveGroup()
        {
            Group?.Items.Remove(this);
            Group = null;
        }

        /// <summary>Adds a take on the stream and makes it active, with Offset 0.</summary>
        protected Take AddTakeCore(MediaStream stream, MediaType kind)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (stream.MediaType != kind)
                throw new ArgumentException("A " + kind.ToString().ToLowerInvariant() + " event needs a " + kind.ToString().ToLowerInvariant() + " stream.", nameof(stream));
            Take take = new Take(stream);
            Takes.Items.Add(take);
            ActiveTake = take;
            return take;
        }

        /// <summary>A detached copy: same takes, rate, flags and name; copied effects and fades.</summary>
        internal TrackEvent Clone()
        {
            TrackEvent copy = CreateEmpty();
            copy.playbackRate = playbackRate;
            copy.Mute = Mute;
            copy.Locked = Locked;
            copy.name = name;
            foreach (Take take in Takes.Items)
            {
                Take t = take.Clone();
                copy.Takes.Items.Add(t);
                if (take == ActiveTake) copy.ActiveTake = t;
            }
            copy.FadeIn = FadeIn.Clone();
            copy.FadeOut = FadeOut.Clone();
            CopyPartsTo(copy);
            return copy;
        }

        /// <summary>A new event of the same class, not on any track.</summary>
        internal abstract TrackEvent CreateEmpty();

        /// <summary>Copies the class's own parts (effects, keyframes, envelopes) onto copy.</summary>
        internal abstract void CopyPartsTo(TrackEvent copy);

        private void CheckKind(Track destination)
        {
            if (destination.MediaType != MediaType)
                throw new InvalidOperationException("A " + MediaType.ToString().ToLowerInvariant() + " event cannot go on a " + destination.MediaType.ToString().ToLowerInvariant() + " track.");
        }
    }

    public class VideoEvent : TrackEvent
    {
        internal VideoEvent(Project frameProject)
        {
            Effects = new Effects();
            Envelopes = new Envelopes();
            VideoMotion = new VideoMotion();
            VideoMotion.Keyframes.Items.Add(new VideoMotionKeyframe(frameProject, Timecode.FromNanos(0)));
        }

        public override MediaType MediaType => MediaType.Video;

        public Effects Effects { get; }

        public VideoMotion VideoMotion { get; }

        public Envelopes Envelopes { get; }

        /// <summary>
        /// Adds an active take on a video stream. A pan/crop that is still the single untouched
        /// full-frame key at 0 is refitted to the new stream's frame.
        /// </summary>
        public Take AddTake(MediaStream stream)
        {
            Take take = AddTakeCore(stream, MediaType.Video);
            if (VideoMotion.Keyframes.Count == 1)
            {
                VideoMotionKeyframe key = VideoMotion.Keyframes[0];
                if (key.Position.Nanos == 0 && key.IsFullFrame()) key.SetFullFrame(SourceFrame((VideoStream)stream));
            }
            return take;
        }

        /// <summary>The frame a default pan/crop covers: the stream's, else the project's.</summary>
        private System.Drawing.Size SourceFrame(VideoStream stream)
        {
            if (stream != null && stream.Width > 0 && stream.Height > 0) return new System.Drawing.Size(stream.Width, stream.Height);
            return VideoMotionKeyframe.ProjectFrame(Track?.Project);
        }

        internal override TrackEvent CreateEmpty() => new VideoEvent(Track?.Project);

        internal override void CopyPartsTo(TrackEvent copy)
        {
            VideoEvent target = (VideoEvent)copy;
            Effects.CopyTo(target.Effects);
            target.VideoMotion.Keyframes.Items.Clear();
            foreach (VideoMotionKeyframe key in VideoMotion.Keyframes.Items) target.VideoMotion.Keyframes.Items.Add(key.Clone());
            foreach (Envelope envelope in Envelopes.Items) target.Envelopes.Items.Add(envelope.Clone());
        }
    }

    public class AudioEvent : TrackEvent
    {
        internal AudioEvent()
        {
            Effects = new Effects();
        }

        public override MediaType MediaType => MediaType.Audio;

        public Effects Effects { get; }

        public ElastiqueStretchAttributes ElastiqueAttribute { get; set; }

        public ClassicStretchAttributes ClassicAttribute { get; set; }

        /// <summary>Adds an active take on an audio stream.</summary>
        public Take AddTake(MediaStream stream) => AddTakeCore(stream, MediaType.Audio);

        internal override TrackEvent CreateEmpty() => new AudioEvent();

        internal override void CopyPartsTo(TrackEvent copy)
        {
            AudioEvent target = (AudioEvent)copy;
            Effects.CopyTo(target.Effects);
            target.ElastiqueAttribute = ElastiqueAttribute;
            target.ClassicAttribute = ClassicAttribute;
        }
    }

    public enum ElastiqueStretchAttributes
    {
        Pro
    }

    public enum ClassicStretchAttributes
    {
        A01
    }

    /// <summary>An event's takes in the order added.</summary>
    public class Takes : ItemList<Take>
    {
        internal Takes()
        {
        }
    }

    /// <summary>A take: which media stream an event plays, and from where.</summary>
    public class Take
    {
        private Timecode offset = Timecode.FromNanos(0);
        private string name = "";

        internal Take(MediaStream stream)
        {
            MediaStream = stream;
        }

        public MediaStream MediaStream { get; internal set; }

        public Media Media => MediaStream?.Parent;

        /// <summary>The stream's index among the media's streams of its kind.</summary>
        public int StreamIndex => Media == null ? 0 : Media.Streams.IndexOfKind(MediaStream);

        /// <summary>The media's FilePath; "" for generated media.</summary>
        public string MediaPath => Media?.FilePath ?? "";

        public string Name
        {
            get => name;
            set => name = value ?? "";
        }

        /// <summary>Where the take starts in the media.</summary>
        public Timecode Offset
        {
            get => offset;
            set => offset = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>Media length minus Offset, never below 0.</summary>
        public Timecode Length
        {
            get
            {
                long mediaLength = Media?.Length.Nanos ?? 0;
                return Timecode.FromNanos(Math.Max(0, mediaLength - offset.Nanos));
            }
        }

        internal Take Clone() => new Take(MediaStream) { offset = offset, name = name };
    }

    /// <summary>An event's fade in or out.</summary>
    public class Fade
    {
        private Timecode length = Timecode.FromNanos(0);

        internal Fade()
        {
        }

        public Timecode Length
        {
            get => length;
            set => length = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>The transition effect, or null.</summary>
        public Effect Transition { get; set; }

        internal Fade Clone() => new Fade { length = length, Transition = Transition?.Clone() };
    }

    /// <summary>Events that move and select together, in the order added.</summary>
    public class TrackEventGroup : ItemList<TrackEvent>
    {
        /// <summary>The event leaves any previous group and joins this one.</summary>
        public void Add(TrackEvent trackEvent)
        {
            if (trackEvent == null) throw new ArgumentNullException(nameof(trackEvent));
            if (trackEvent.Group == this) return;
            trackEvent.LeaveGroup();
            Items.Add(trackEvent);
            trackEvent.Group = this;
        }
    }

    /// <summary>The project's event groups.</summary>
    public class TrackEventGroups : ItemList<TrackEventGroup>
    {
        internal TrackEventGroups()
        {
        }

        public void Add(TrackEventGroup group)
        {
            if (group == null) throw new ArgumentNullException(nameof(group));
            if (!Items.Contains(group)) Items.Add(group);
        }
    }
}
