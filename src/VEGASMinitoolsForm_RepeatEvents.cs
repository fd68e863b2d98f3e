/*
 * Repeats the selected timeline events. It first checks that something is selected and prompts for
 * a copy count, then groups the events by their track. On each track it lays copies end to end,
 * starting where that track's latest selected event ends. GroupEventsByTrack and GetMaxEndTime
 * feed the loop; if either fails, it shows a message and returns an empty dictionary or zero. As
 * each copy is made, selection moves from the original to the copy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        private void RepeatEvents(Vegas RepeatEvents_vegas)
        {
            try
            {
                var RepeatEvents_selectedEvents = GetSelectedEvents(RepeatEvents_vegas);

                if (RepeatEvents_selectedEvents == null || RepeatEvents_selectedEvents.Count == 0)
                {
                    MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                int RepeatEvents_numberOfCopies = PromptForPositiveInt("Repeat Events Copies?", 1);
                // The count is checked here even though the prompt asks for a positive value; zero
                // or less stops before anything is copied.
                if (RepeatEvents_numberOfCopies <= 0)
                {
                    MessageBox.Show("Invalid number of repetitions.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var RepeatEvents_eventsGroupedByTrack = GroupEventsByTrack(RepeatEvents_selectedEvents);

                foreach (var trackGroup in RepeatEvents_eventsGroupedByTrack)
                {
                    var RepeatEvents_track = trackGroup.Key;
                    var RepeatEvents_eventsInTrack = trackGroup.Value;

                    // Copies start at the latest end among this track's selected events, not at
                    // the end of the last event in list order. Example: with A at 0–2 s and B at
                    // 5–6 s and two copies, the copies land at A 6–8, B 8–9, A 9–11 and B 11–12,
                    // so the gap between A and B is not kept.
                    Timecode RepeatEvents_currentStartTime = GetMaxEndTime(RepeatEvents_eventsInTrack);

                    for (int Repeat_copyIndex = 0; Repeat_copyIndex < RepeatEvents_numberOfCopies; Repeat_copyIndex++)
                    {
                        foreach (var templateEvent in RepeatEvents_eventsInTrack)
                        {
                            try
                            {
                                TrackEvent newEvent = templateEvent.Copy(RepeatEvents_track, RepeatEvents_currentStartTime);

                                // The start advances from the new event's own start and length,
                                // which packs the copies with no gaps. If Copy throws, the time is
                                // not advanced and the next copy takes that slot.
                                RepeatEvents_currentStartTime = newEvent.Start + newEvent.Length;

                                // After the run the originals are deselected, and only the copies
                                // that were actually made are selected.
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

        internal static Timecode GetMaxEndTime(List<TrackEvent> RepeatEvents_GetMaxEndTime_events)
        {
            try
            {
                // An empty list leaves this at zero, so the copies would start at the beginning of
                // the timeline.
                Timecode RepeatEvents_GetMaxEndTime_maxEndTime = Timecode.FromSeconds(0);
                foreach (TrackEvent evt in RepeatEvents_GetMaxEndTime_events)
                {
                    Timecode eventEndTime = evt.Start + evt.Length;
                    if (eventEndTime > RepeatEvents_GetMaxEndTime_maxEndTime)
                    {
                        RepeatEvents_GetMaxEndTime_maxEndTime = eventEndTime;
                    }
                }
                return RepeatEvents_GetMaxEndTime_maxEndTime;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error occurred while calculating maximum end time: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return Timecode.FromSeconds(0);
            }
        }

        internal static Dictionary<Track, List<TrackEvent>> GroupEventsByTrack(List<TrackEvent> events)
        {
            try
            {
                Dictionary<Track, List<TrackEvent>> eventsGroupedByTrack = new Dictionary<Track, List<TrackEvent>>();

                foreach (TrackEvent evt in events)
                {
                    Track track = evt.Track;
                    // Events are grouped by Track instance, and each track's events keep their
                    // input order.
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
