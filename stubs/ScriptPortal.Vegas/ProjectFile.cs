// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ScriptPortal.Vegas
{
    /// <summary>
    /// The project text file: UTF-8, one item per line, a kind then TAB-separated key=value
    /// fields. Kinds: VIDEO, MEDIA, TRACK, EVENT (belongs to the TRACK above), MARKER, REGION.
    /// </summary>
    internal static class ProjectFile
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>Writes the video settings, the pool, the tracks with their events, then markers and regions.</summary>
        internal static void Save(Project project, string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            StringBuilder text = new StringBuilder();
            ProjectVideo video = project.Video;
            Line(text, "VIDEO", "width", Number(video.Width), "height", Number(video.Height),
                "fps", Number(video.FrameRate), "par", Number(video.PixelAspectRatio));

            // The pool first, then any media that takes use but the pool no longer holds.
            List<Media> media = project.MediaPool.Items.ToList();
            foreach (Track track in project.Tracks.Items)
                foreach (TrackEvent e in track.Events.Items)
                    if (e.ActiveTake?.Media != null && !media.Contains(e.ActiveTake.Media)) media.Add(e.ActiveTake.Media);
            Dictionary<Media, string> ids = new Dictionary<Media, string>();
            foreach (Media m in media)
            {
                string id = "m" + (ids.Count + 1);
                ids[m] = id;
                List<string> fields = new List<string> { "id", id };
                if (m.IsGenerated()) fields.AddRange(new[] { "generator", m.Generator.PlugIn.Name });
                else fields.AddRange(new[] { "path", m.FilePath });
                fields.AddRange(new[] { "length", m.Length.ToString() });
                VideoStream vs = m.GetVideoStreamByIndex(0);
                if (vs != null)
                    fields.AddRange(new[] { "video", Number(vs.Width) + "x" + Number(vs.Height), "fps", Number(vs.FrameRate), "par", Number(vs.PixelAspectRatio) });
                if (m.HasAudio()) fields.AddRange(new[] { "audio", "1" });
                Line(text, "MEDIA", fields.ToArray());
            }

            foreach (Track track in project.Tracks.Items)
            {
                Line(text, "TRACK", "kind", track.IsVideo() ? "video" : "audio", "name", track.Name,
                    "mute", Flag(track.Mute), "solo", Flag(track.Solo), "selected", Flag(track.Selected));
                foreach (TrackEvent e in track.Events.Items)
                {
                    List<string> fields = new List<string> { "start", e.Start.ToString(), "length", e.Length.ToString() };
                    if (e.ActiveTake?.Media != null)
                        fields.AddRange(new[] { "media", ids[e.ActiveTake.Media], "offset", e.ActiveTake.Offset.ToString() });
                    fields.AddRange(new[] { "rate", Number(e.PlaybackRate), "selected", Flag(e.Selected), "mute", Flag(e.Mute),
                        "locked", Flag(e.Locked), "name", e.Name });
                    Line(text, "EVENT", fields.ToArray());
                }
            }

            foreach (Marker marker in project.Markers.Items)
                Line(text, "MARKER", "position", marker.Position.ToString(), "label", marker.Label);
            foreach (Region region in project.Regions.Items)
                Line(text, "REGION", "position", region.Position.ToString(), "length", region.Length.ToString(), "label", region.Label);

            // This stub writes its project as a plain UTF-8 text file, unlike the editor, whose
            // saved projects are in its own binary format, so a path saved here opens only through
            // Load.
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
        }

        /// <summary>Reads a project; media files are never opened, the stated values win.</summary>
        internal static Project Load(string path, PlugInNode generators)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            // This stub reads only its own text format, not a project saved by the editor, and
            // takes media length, size, rate and streams from the stated fields instead of opening
            // the media files as the editor does.
            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            Project project = new Project();
            Dictionary<string, Media> media = new Dictionary<string, Media>();
            Track track = null;

            // Frame-based times in the file are read at this project's rate.
            Project previous = Project.Current;
            Project.Current = project;
            try
            {
                foreach (string line in lines)
                    track = ReadLine(project, line, track, media, generators);
            }
            catch
            {
                Project.Current = previous;
                throw;
            }
            project.FilePath = path;
            return project;
        }

        /// <summary>Applies one line to the project; returns the track later EVENT lines belong to.</summary>
        private static Track ReadLine(Project project, string line, Track track, Dictionary<string, Media> media, PlugInNode generators)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) return track;
            string[] parts = line.TrimEnd('\r').Split('\t');
            Dictionary<string, string> f = new Dictionary<string, string>();
            for (int i = 1; i < parts.Length; i++)
            {
                int eq = parts[i].IndexOf('=');
                if (eq > 0) f[parts[i].Substring(0, eq).Trim()] = parts[i].Substring(eq + 1);
            }

            switch (parts[0].Trim())
            {
                case "VIDEO":
                    project.Video.Width = Int(f, "width", project.Video.Width);
                    project.Video.Height = Int(f, "height", project.Video.Height);
                    project.Video.FrameRate = Double(f, "fps", project.Video.FrameRate);
                    project.Video.PixelAspectRatio = Double(f, "par", project.Video.PixelAspectRatio);
                    break;

                case "MEDIA":
                    Media m = ReadMedia(project, f, generators);
                    if (f.TryGetValue("id", out string id)) media[id] = m;
                    break;

                case "TRACK":
                    track = Get(f, "kind", "video") == "audio" ? (Track)new AudioTrack(project.Tracks.Count) : new VideoTrack(project.Tracks.Count);
                    track.Name = Get(f, "name", "");
                    track.Mute = Flag(f, "mute");
                    track.Solo = Flag(f, "solo");
                    track.Selected = Flag(f, "selected");
                    project.Tracks.Add(track);
                    break;

                case "EVENT":
                    if (track != null) ReadEvent(track, f, media);
                    break;

                case "MARKER":
                    project.Markers.Add(new Marker(Time(f, "position"), Get(f, "label", "")));
                    break;

                case "REGION":
                    project.Regions.Add(new Region(Time(f, "position"), Time(f, "length"), Get(f, "label", "")));
                    break;
            }
            return track;
        }

        private static Media ReadMedia(Project project, Dictionary<string, string> f, PlugInNode generators)
        {
            Media m;
            if (f.TryGetValue("generator", out string generatorName))
            {
                PlugInNode node = generators?.GetChildByName(generatorName) ?? new PlugInNode(generatorName, false);
                m = new Media(project, node);
            }
            else
            {
                m = new Media(Get(f, "path", ""));
                project.MediaPool.Attach(m);
            }
            m.Length = Time(f, "length");
            if (f.TryGetValue("video", out string size))
            {
                // Generated media replace their project-frame stream; their rate defaults to the project's.
                string[] wh = size.Split('x');
                int width = wh.Length == 2 && int.TryParse(wh[0], NumberStyles.Integer, Invariant, out int w) ? w : 0;
                int height = wh.Length == 2 && int.TryParse(wh[1], NumberStyles.Integer, Invariant, out int h) ? h : 0;
                double fps = Double(f, "fps", m.IsGenerated() ? project.Video.FrameRate : 0);
                m.Streams.Items.Clear();
                m.Streams.Add(new VideoStream(width, height, fps, Double(f, "par", 1.0)), m);
            }
            if (Flag(f, "audio")) m.Streams.Add(new AudioStream(), m);
            return m;
        }

        private static void ReadEvent(Track track, Dictionary<string, string> f, Dictionary<string, Media> media)
        {
            Timecode start = Time(f, "start"), length = Time(f, "length");
            TrackEvent e = track is VideoTrack vt ? (TrackEvent)vt.AddVideoEvent(start, length) : ((AudioTrack)track).AddAudioEvent(start, length);
            if (f.TryGetValue("media", out string id) && media.TryGetValue(id, out Media m))
            {
                MediaStream stream = m.Streams.GetItemByMediaType(track.MediaType, 0);
                if (stream != null)
                {
                    Take take = e is VideoEvent ve ? ve.AddTake(stream) : ((AudioEvent)e).AddTake(stream);
                    take.Offset = Time(f, "offset");
                }
            }
            e.PlaybackRate = Double(f, "rate", 1.0);
            e.Selected = Flag(f, "selected");
            e.Mute = Flag(f, "mute");
            e.Locked = Flag(f, "locked");
            e.Name = Get(f, "name", "");
        }

        private static void Line(StringBuilder text, string kind, params string[] keyValues)
        {
            text.Append(kind);
            for (int i = 0; i < keyValues.Length; i += 2)
                text.Append('\t').Append(keyValues[i]).Append('=').Append(Clean(keyValues[i + 1]));
            text.Append('\n');
        }

        /// <summary>Tabs and line breaks inside values become spaces.</summary>
        private static string Clean(string value) => (value ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');

        private static string Number(double value) => value.ToString("R", Invariant);

        private static string Number(int value) => value.ToString(Invariant);

        private static string Flag(bool value) => value ? "1" : "0";

        private static string Get(Dictionary<string, string> f, string key, string fallback) => f.TryGetValue(key, out string v) ? v : fallback;

        private static bool Flag(Dictionary<string, string> f, string key) => Get(f, key, "0").Trim() == "1";

        private static int Int(Dictionary<string, string> f, string key, int fallback) =>
            int.TryParse(Get(f, key, ""), NumberStyles.Integer, Invariant, out int v) ? v : fallback;

        private static double Double(Dictionary<string, string> f, string key, double fallback) =>
            double.TryParse(Get(f, key, ""), NumberStyles.Float, Invariant, out double v) ? v : fallback;

        private static Timecode Time(Dictionary<string, string> f, string key) =>
            f.TryGetValue(key, out string v) ? Timecode.FromString(v) : Timecode.FromNanos(0);
    }
}
