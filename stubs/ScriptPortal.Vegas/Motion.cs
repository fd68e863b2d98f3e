// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System;
using System.Drawing;

namespace ScriptPortal.Vegas
{
    /// <summary>A video event's pan/crop.</summary>
    public class VideoMotion
    {
        internal VideoMotion()
        {
            Keyframes = new VideoMotionKeyframes();
        }

        public VideoMotionKeyframes Keyframes { get; }
    }

    /// <summary>Pan/crop keyframes in insertion order; never re-sorted.</summary>
    public class VideoMotionKeyframes : ItemList<VideoMotionKeyframe>
    {
        internal VideoMotionKeyframes()
        {
        }

        /// <summary>Appends; equal positions are allowed.</summary>
        public void Add(VideoMotionKeyframe keyframe)
        {
            if (keyframe == null) throw new ArgumentNullException(nameof(keyframe));
            Items.Add(keyframe);
        }

        /// <summary>Leaves no keyframes at all.</summary>
        public void Clear() => Items.Clear();
    }

    /// <summary>
    /// A pan/crop keyframe: a source-frame box (corners), its centre and rotation (radians).
    /// Position is relative to the event start.
    /// </summary>
    public class VideoMotionKeyframe
    {
        private Timecode position;

        /// <summary>A full-frame key of the current project.</summary>
        public VideoMotionKeyframe(Timecode position)
            : this(null, position)
        {
        }

        /// <summary>A full-frame key of the project: (0,0)-(W,H), centred, not rotated.</summary>
        public VideoMotionKeyframe(Project project, Timecode position)
        {
            Position = position;
            SetFullFrame(ProjectFrame(project));
        }

        public Timecode Position
        {
            get => position;
            set => position = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>Copied in and out (a struct).</summary>
        public VideoMotionBounds Bounds { get; set; }

        /// <summary>Independent of Bounds.</summary>
        public VideoMotionVertex Center { get; set; }

        public double Rotation { get; set; }

        public VideoKeyframeType Type { get; set; } = VideoKeyframeType.Linear;

        public double Smoothness { get; set; }

        public VideoMotionVertex TopLeft => Bounds.TopLeft;

        public VideoMotionVertex TopRight => Bounds.TopRight;

        public VideoMotionVertex BottomRight => Bounds.BottomRight;

        public VideoMotionVertex BottomLeft => Bounds.BottomLeft;

        /// <summary>Rotates the corners about Center and adds angle to Rotation.</summary>
        public void RotateBy(double angle)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            VideoMotionVertex c = Center;
            VideoMotionVertex Turn(VideoMotionVertex v)
            {
                double dx = v.X - c.X, dy = v.Y - c.Y;
                return new VideoMotionVertex((float)(c.X + dx * cos - dy * sin), (float)(c.Y + dx * sin + dy * cos));
            }
            VideoMotionBounds b = Bounds;
            Bounds = new VideoMotionBounds(Turn(b.TopLeft), Turn(b.TopRight), Turn(b.BottomRight), Turn(b.BottomLeft));
            Rotation += angle;
        }

        /// <summary>The project's frame size; the current project's when none is given.</summary>
        internal static Size ProjectFrame(Project project)
        {
            project = project ?? Project.Current;
            return project == null ? new Size(1920, 1080) : new Size(project.Video.Width, project.Video.Height);
        }

        internal void SetFullFrame(Size frame)
        {
            Bounds = new VideoMotionBounds(
                new VideoMotionVertex(0, 0),
                new VideoMotionVertex(frame.Width, 0),
                new VideoMotionVertex(frame.Width, frame.Height),
                new VideoMotionVertex(0, frame.Height));
            Center = new VideoMotionVertex(frame.Width / 2f, frame.Height / 2f);
            Rotation = 0;
        }

        /// <summary>True for an untouched full-frame key of some size.</summary>
        internal bool IsFullFrame()
        {
            VideoMotionBounds b = Bounds;
            float w = b.BottomRight.X, h = b.BottomRight.Y;
            return Rotation == 0
                && b.TopLeft.X == 0 && b.TopLeft.Y == 0
                && b.TopRight.X == w && b.TopRight.Y == 0
                && b.BottomLeft.X == 0 && b.BottomLeft.Y == h
                && Center.X == w / 2f && Center.Y == h / 2f;
        }

        internal VideoMotionKeyframe Clone() => (VideoMotionKeyframe)MemberwiseClone();
    }

    public enum VideoKeyframeType
    {
        Linear,
        Smooth,
        Hold
    }

    /// <summary>The four corners of a pan/crop box.</summary>
    public struct VideoMotionBounds
    {
        public VideoMotionVertex TopLeft;
        public VideoMotionVertex TopRight;
        public VideoMotionVertex BottomRight;
        public VideoMotionVertex BottomLeft;

        public VideoMotionBounds(VideoMotionVertex topLeft, VideoMotionVertex topRight, VideoMotionVertex bottomRight, VideoMotionVertex bottomLeft)
        {
            TopLeft = topLeft;
            TopRight = topRight;
            BottomRight = bottomRight;
            BottomLeft = bottomLeft;
        }
    }

    /// <summary>A point in source-frame pixels.</summary>
    public struct VideoMotionVertex
    {
        public float X;
        public float Y;

        public VideoMotionVertex(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
