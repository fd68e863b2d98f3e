// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System;
using System.Collections.Generic;

namespace ScriptPortal.Vegas
{
    /// <summary>A project: tracks, markers, regions, media pool and video settings.</summary>
    public class Project
    {
        internal Project()
        {
            Tracks = new Tracks(this);
            Markers = new MarkerList();
            Regions = new RegionList();
            MediaPool = new MediaPool(this);
            TrackEventGroups = new TrackEventGroups();
            Video = new ProjectVideo();
            Preview = new ProjectPreview();
        }

        /// <summary>
        /// The project of the most recently created host, or the one it last opened. Used where
        /// no project is given (generated media, new pan/crop keys, frame conversions).
        /// </summary>
        internal static Project Current { get; set; }

        /// <summary>Every bin made for this project, attached or not, so removed media leave them.</summary>
        internal readonly List<MediaBin> Bins = new List<MediaBin>();

        public Tracks Tracks { get; }

        public MarkerList Markers { get; }

        public RegionList Regions { get; }

        public MediaPool MediaPool { get; }

        public TrackEventGroups TrackEventGroups { get; }

        public ProjectVideo Video { get; }

        public ProjectPreview Preview { get; }

        /// <summary>Null until the project is saved or opened.</summary>
        public string FilePath { get; internal set; }

        /// <summary>The latest End of any event; 0 when there are none.</summary>
        public Timecode Length
        {
            get
            {
                long end = 0;
                foreach (Track track in Tracks.Items)
                    foreach (TrackEvent e in track.Events.Items)
                        end = Math.Max(end, e.End.Nanos);
                return Timecode.FromNanos(end);
            }
        }

        /// <summary>A new video track at the top (index 0).</summary>
        public VideoTrack AddVideoTrack()
        {
            VideoTrack track = new VideoTrack(0);
            Tracks.Add(track);
            return track;
        }

        /// <summary>A new audio track at the bottom.</summary>
        public AudioTrack AddAudioTrack()
        {
            AudioTrack track = new AudioTrack(Tracks.Count);
            Tracks.Add(track);
            return track;
        }

        /// <summary>Writes the project text file and sets FilePath.</summary>
        public bool SaveProject(string path)
        {
            ProjectFile.Save(this, path);
            FilePath = path;
            return true;
        }
    }

    /// <summary>The project's tracks, top (index 0) to bottom.</summary>
    public class Tracks : ItemList<Track>
    {
        private readonly Project project;

        internal Tracks(Project project)
        {
            this.project = project;
        }

        public int IndexOf(Track track) => Items.IndexOf(track);

        /// <summary>Inserts at the index the track was made with, clamped to Count.</summary>
        public void Add(Track track)
        {
            if (track == null) throw new ArgumentNullException(nameof(track));
            if (Items.Contains(track)) return;
            track.Project?.Tracks.Remove(track);
            Items.Insert(Math.Max(0, Math.Min(track.Index, Items.Count)), track);
            track.Project = project;
            Renumber();
        }

        /// <summary>Removes the track with its events; they also leave their groups.</summary>
        public bool Remove(Track track)
        {
            if (track == null || !Items.Remove(track)) return false;
            track.Project = null;
            foreach (TrackEvent e in track.Events.Items) e.LeaveGroup();
            Renumber();
            return true;
        }

        private void Renumber()
        {
            for (int i = 0; i < Items.Count; i++) Items[i].Index = i;
        }
    }

    /// <summary>The project's video settings.</summary>
    public class ProjectVideo
    {
        internal const double DefaultFrameRate = 29.97;

        internal ProjectVideo()
        {
        }

        public int Width { get; set; } = 1920;

        public int Height { get; set; } = 1080;

        /// <summary>Drives the frame conversions of <see cref="Timecode"/>.</summary>
        public double FrameRate { get; set; } = DefaultFrameRate;

        public double PixelAspectRatio { get; set; } = 1.0;

        public VideoFieldOrder FieldOrder { get; set; } = VideoFieldOrder.ProgressiveScan;
    }

    /// <summary>The preview window's settings.</summary>
    public class ProjectPreview
    {
        internal ProjectPreview()
        {
        }

        public VideoRenderQuality RenderQuality { get; set; } = VideoRenderQuality.Preview;

        public bool FullSize { get; set; }
    }

    public enum VideoFieldOrder
    {
        ProgressiveScan,
        UpperFieldFirst,
        LowerFieldFirst
    }

    public enum VideoRenderQuality
    {
        Preview,
        Best
    }

    public enum MediaType
    {
        Video,
        Audio,
        Image
    }
}
