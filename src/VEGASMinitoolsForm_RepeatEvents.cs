using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        /// <summary>
        /// Repeats each track's selected events back to back after the last of them, as many times
        /// as requested. Copies go on the same track.
        /// </summary>
        private void RepeatEvents(Vegas vegas)
        {
            try
            {
                var selectedEvents = GetSelectedEvents(vegas);

                if (selectedEvents == null || selectedEvents.Count == 0)
                {
                    MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // A result of zero or below cancels the action before anything is copied.
                int numberOfCopies = PromptForPositiveInt("Repeat Events Copies?", 1);
                if (numberOfCopies <= 0)
                {
                    MessageBox.Show("Invalid number of repetitions.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var eventsGroupedByTrack = GroupEventsByTrack(selectedEvents);

                foreach (var trackGroup in eventsGroupedByTrack)
                {
                    var track = trackGroup.Key;
                    var eventsInTrack = trackGroup.Value;

                    // Copying starts at the latest end time among the track's selected events, not
                    // at the last event in list order.
                    Timecode currentStartTime = GetMaxEndTime(eventsInTrack);

                    for (int copyIndex = 0; copyIndex < numberOfCopies; copyIndex++)
                    {
                        foreach (var templateEvent in eventsInTrack)
                        {
                            try
                            {
                                TrackEvent newEvent = templateEvent.Copy(track, currentStartTime);

                                // Each copy starts where the previous one ended, so gaps between
                                // the originals are closed. Events of 2s and 3s ending at 10s,
                                // repeated twice, go to 10, 12, 15 and 17, ending at 20.
                                currentStartTime = newEvent.Start + newEvent.Length;

                                // Selection moves to the copies, so a second run repeats the
                                // newest copies.
                                templateEvent.Selected = false;
                                newEvent.Selected = true;
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show("Error occurred while repeating an event: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns the latest Start + Length in the list. An empty list, or any error, gives 0.
        /// </summary>
        internal static Timecode GetMaxEndTime(List<TrackEvent> events)
        {
            try
            {
                Timecode maxEndTime = Timecode.FromSeconds(0);
                foreach (TrackEvent evt in events)
                {
                    Timecode eventEndTime = evt.Start + evt.Length;
                    if (eventEndTime > maxEndTime)
                    {
                        maxEndTime = eventEndTime;
                    }
                }
                return maxEndTime;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error occurred while calculating maximum end time: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return Timecode.FromSeconds(0);
            }
        }

        /// <summary>
        /// Groups the events into lists keyed by their track. Order within each list follows the
        /// input order. On error this returns an empty dictionary, so nothing is repeated.
        /// </summary>
        internal static Dictionary<Track, List<TrackEvent>> GroupEventsByTrack(List<TrackEvent> events)
        {
            try
            {
                Dictionary<Track, List<TrackEvent>> eventsGroupedByTrack = new Dictionary<Track, List<TrackEvent>>();

                foreach (TrackEvent evt in events)
                {
                    Track track = evt.Track;
                    if (!eventsGroupedByTrack.ContainsKey(track))
                    {
                        eventsGroupedByTrack[track] = new List<TrackEvent>();
                    }
                    eventsGroupedByTrack[track].Add(evt);
                }

                return eventsGroupedByTrack;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error occurred while grouping selected events: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return new Dictionary<Track, List<TrackEvent>>();
            }
        }

    }
}
