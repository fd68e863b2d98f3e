/*
 * Timeline editing actions for the selected VEGAS events, plus small supporting types. Each action
 * works from the List returned by GetSelectedEvents. ExtendEventsToNextMarker resizes events to
 * end on a marker found by GetMarkerWithinEvent or GetNextMarker. DuplicateEvents copies events
 * onto one new track per source track and moves the selection onto the copies. DeleteShortEvents
 * drops events under half a second, and MoveSelectedEvents shifts event starts later by a fixed
 * amount. Prompt builds a small numeric input dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using System.Linq;

namespace VEGASMinitools
{
    /// <summary>
    /// SelectionDialog keeps None when OK is never pressed. The other three values match its three
    /// radio buttons one to one.
    /// </summary>
    public enum SelectionOption
    {
        None,
        All,
        OriginalsOnly,
        DuplicatesOnly
    }

    public partial class VEGASMinitoolsForm : UserControl
    {
        struct ProjectPreset
        {
            public string DisplayName;
            public int Width;
            public int Height;
            public double Fps;

            public ProjectPreset(string displayName, int width, int height, double fps)
            {
                DisplayName = displayName;
                Width = width;
                Height = height;
                Fps = fps;
            }
        }

        public class ProjectTemplate
        {
            public string Name;
            public int Width;
            public int Height;
            public double FrameRate;
            public double PixelAspect;

            /// <summary>
            /// List and combo box controls display items through ToString, so a template shows up
            /// by its Name.
            /// </summary>
            public override string ToString() => Name;
        }

        /// <summary>
        /// An inner marker takes priority. If one lies strictly inside the event, the event is cut
        /// back to end at it. Otherwise the event is stretched to end at the next marker after it.
        /// Events with neither are left alone.
        /// </summary>
        void ExtendEventsToNextMarker(Vegas vegas)
        {
            List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
            foreach (TrackEvent trackEvent in selectedEvents)
            {
                Marker nextMarker = GetNextMarker(vegas, trackEvent);
                Marker containingMarker = GetMarkerWithinEvent(vegas, trackEvent);
                if (nextMarker != null && containingMarker == null)
                {
                    // This is positive, because GetNextMarker only returns a marker after both End
                    // and Start, so the rate division below never divides by zero.
                    double eventLengthInMs = nextMarker.Position.ToMilliseconds() - trackEvent.Start.ToMilliseconds();

                    if (IsImageOrAudioEvent(trackEvent))
                    {
                        // Just extend the event length without changing rate for images and audio
                        trackEvent.Length = Timecode.FromMilliseconds(eventLengthInMs);
                    }
                    else
                    {
                        // For video events, extend the event and adjust the playback rate accordingly
                        double originalRate = trackEvent.PlaybackRate * trackEvent.Length.ToMilliseconds() / eventLengthInMs;
                        // The rate is computed from the old Length before this line overwrites it,
                        // scaled by old length over new length so the same media fills the new
                        // span. Example: rate 1.0, length 4000 ms, marker 8000 ms after Start
                        // gives 1.0 * 4000 / 8000 = 0.5.
                        trackEvent.Length = Timecode.FromMilliseconds(eventLengthInMs);
                        trackEvent.PlaybackRate = originalRate;
                    }
                }
                else if (containingMarker != null)
                {
                    // The inner marker lies between Start and End, so this length is always
                    // shorter than the current one and the video rate computed below rises.
                    double eventLengthInMs = containingMarker.Position.ToMilliseconds() - trackEvent.Start.ToMilliseconds();

                    if (IsImageOrAudioEvent(trackEvent))
                    {
                        // Just extend the event length without changing rate for images and audio
                        trackEvent.Length = Timecode.FromMilliseconds(eventLengthInMs);
                    }
                    else
                    {
                        // For video events, extend the event and adjust the playback rate accordingly
                        double originalRate = trackEvent.PlaybackRate * trackEvent.Length.ToMilliseconds() / eventLengthInMs;
                        // Example: rate 1.0, length 4000 ms, inner marker 1000 ms after Start
                        // gives 1.0 * 4000 / 1000 = 4.0.
                        trackEvent.Length = Timecode.FromMilliseconds(eventLengthInMs);
                        trackEvent.PlaybackRate = originalRate;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first marker in vegas.Project.Markers whose position is strictly between
        /// Start and End, so a marker exactly on either edge does not count. Returns null when none
        /// qualifies or when the event is not in its track's Events.
        /// </summary>
        internal static Marker GetMarkerWithinEvent(Vegas vegas, TrackEvent trackEvent)
        {
            Track track = trackEvent.Track;

            foreach (Marker marker in vegas.Project.Markers)
            {
                if (marker.Position > trackEvent.Start && marker.Position < trackEvent.End && track.Events.Contains(trackEvent))
                {
                    return marker;
                }
            }
            return null;
        }
        /// <summary>
        /// The result is whichever qualifying marker comes first in vegas.Project.Markers. Returns
        /// null when none lies after End or when the event is not in its track's Events.
        /// </summary>
        internal static Marker GetNextMarker(Vegas vegas, TrackEvent trackEvent)
        {
            Track track = trackEvent.Track;
            foreach (Marker marker in vegas.Project.Markers)
            {
                // if marker is after the end of the clip
                if (marker.Position > trackEvent.End && marker.Position > trackEvent.Start && track.Events.Contains(trackEvent))
                {
                    return marker;
                }

            }
            return null;
        }

        /// <summary>
        /// Events are grouped by track first so each source track gets exactly one new track,
        /// however many of its events are selected.
        /// </summary>
        void DuplicateEvents(Vegas vegas)
        {
            List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);

            Dictionary<Track, List<TrackEvent>> eventsByTrack = new Dictionary<Track, List<TrackEvent>>();
            foreach (TrackEvent trackEvent in selectedEvents)
            {
                if (!eventsByTrack.ContainsKey(trackEvent.Track))
                {
                    eventsByTrack[trackEvent.Track] = new List<TrackEvent>();
                }
                eventsByTrack[trackEvent.Track].Add(trackEvent);
            }

            List<TrackEvent> duplicatedEvents = new List<TrackEvent>();

            foreach (KeyValuePair<Track, List<TrackEvent>> trackGroup in eventsByTrack)
            {
                // A group is never empty, because each key is added together with an event. Its
                // first event's track equals the dictionary key.
                Track sourceTrack = null;
                foreach (TrackEvent trackEvent in trackGroup.Value)
                {
                    sourceTrack = trackEvent.Track;
                    break;
                }
                if (sourceTrack != null)
                {
                    // The source track is renamed as well, and the name set inside the helper is
                    // replaced here.
                    Track destinationTrack = CreateNewTrackBelowEvent(vegas.Project, sourceTrack);
                    sourceTrack.Name = "Original Track";
                    destinationTrack.Name = "Duplicate Track";

                    foreach (TrackEvent trackEvent in trackGroup.Value)
                    {
                        TrackEvent duplicatedEvent = CopyEventToNewTrack(trackEvent, destinationTrack);
                        duplicatedEvents.Add(duplicatedEvent);
                    }
                }
            }

            // The selection moves only after all copies exist, leaving the duplicates selected and
            // the originals not. A following action on the selection then works on the copies.
            foreach (TrackEvent trackEvent in selectedEvents)
            {
                trackEvent.Selected = false;
            }
            foreach (TrackEvent duplicatedEvent in duplicatedEvents)
            {
                duplicatedEvent.Selected = true;
            }
        }
        internal static TrackEvent CopyEventToNewTrack(TrackEvent sourceEvent, Track destinationTrack)
        {
            // Placing the copy at sourceEvent.Start keeps it at the same timeline position, only
            // on another track.
            return sourceEvent.Copy(destinationTrack, sourceEvent.Start);
        }
        /// <summary>
        /// AddVideoTrack puts the new track at the top, AddAudioTrack at the bottom. Returns null for a track
        /// that is neither audio nor video.
        /// </summary>
        internal static Track CreateNewTrackBelowEvent(Project project, Track referenceTrack)
        {
            Track newTrack;
            if (referenceTrack.IsAudio())
            {
                newTrack = project.AddAudioTrack();
            }
            else if (referenceTrack.IsVideo())
            {
                newTrack = project.AddVideoTrack();
            }
            else
            {
                return null;
            }

            // DuplicateEvents renames the track right after this returns.
            newTrack.Name = "Duplicate Events Track";

            return newTrack;
        }

        /// <summary>
        /// Removes all selected clips that are shorter than 500 milliseconds.
        /// </summary>
        /// <param name="vegas">The Vegas instance.</param>
        void DeleteShortEvents(Vegas vegas)
        {
            List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
            foreach (TrackEvent trackEvent in selectedEvents)
            {
                // The test is strictly less than, so a 499 ms event is removed and an event of
                // exactly 500 ms stays. Removal goes through the event's own track, while the loop
                // walks the separate selection list.
                if (trackEvent.Length.ToMilliseconds() < 500.0)
                {
                    trackEvent.Track.Events.Remove(trackEvent);
                }
            }
        }

        void MoveSelectedEvents(Vegas MoveSelectedEventsPvt_vegas)
        {
            List<TrackEvent> selectedEvents = GetSelectedEvents(MoveSelectedEventsPvt_vegas);
            string shift = "0.3";
            // The invariant culture keeps '.' as the decimal separator in every locale, so "0.3"
            // reads as 0.3 seconds. That becomes 300 ms below and moves each Start 300 ms later.
            double seconds = Convert.ToDouble(shift, System.Globalization.CultureInfo.InvariantCulture);

            if (seconds == 0) { return; }
            double milliseconds = seconds * 1000.0;
            foreach (TrackEvent sEvent in selectedEvents)
            {
                sEvent.Start = sEvent.Start + Timecode.FromMilliseconds(milliseconds);
            }
        }

        private static class Prompt
        {
            /// <summary>
            /// Returns the entered number, or null when the dialog closes any way other than the Ok
            /// button, such as closing the window.
            /// </summary>
            public static double? ShowDialog(string text, string caption)
            {
                using Form prompt = new Form()
                {
                    FormBorderStyle = FormBorderStyle.FixedDialog,
                    Text = caption,
                    StartPosition = FormStartPosition.CenterScreen
                };
                Label textLabel = new Label() { Left = 10, Top = 20, Text = text, AutoSize = true };
                // Minimum 0 keeps the input non-negative, and two decimal places allow values such
                // as 0.25.
                NumericUpDown inputBox = new NumericUpDown()
                {
                    Left = 10,
                    Top = textLabel.Bottom + 5,
                    Width = 180,
                    DecimalPlaces = 2,
                    Minimum = 0
                };
                Button confirmation = new Button() { Text = "Ok", Left = 10, Top = inputBox.Bottom + 5, DialogResult = DialogResult.OK };
                confirmation.Click += (sender, e) => { prompt.Close(); };
                prompt.Controls.Add(textLabel);
                prompt.Controls.Add(inputBox);
                prompt.Controls.Add(confirmation);
                prompt.AcceptButton = confirmation;
                prompt.Height = textLabel.Bottom + confirmation.Height + 80;
                prompt.Width = textLabel.Right + 120;

                // The value is read while the form still exists, because the using declaration
                // disposes it only after this expression is evaluated. The decimal is converted
                // explicitly to double.
                return prompt.ShowDialog() == DialogResult.OK ? (double?)inputBox.Value : null;
            }
        }
    }
}
