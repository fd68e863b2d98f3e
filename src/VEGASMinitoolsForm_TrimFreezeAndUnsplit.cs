/*
 * Edits events on the VEGAS timeline: it spaces selected events with a fixed gap, trims selected
 * events through markers, splits and short-event removal, sets speed (velocity) envelopes to
 * freeze frames, groups matching audio and video events, merges split pieces of one media back
 * into one event, and toggles or clears audio effects. Most commands find their events by walking
 * the project's tracks and checking each event's Selected flag, or through the shared selection
 * helpers. They then write straight to event Start and Length, envelope points, event groups and
 * effect lists. The unsplit path sorts a track's selected events, runs the contiguity, media,
 * length and rate checks on that sorted list, and merges only if all four pass. Most failures are
 * caught and shown in a message box, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {

        /// <summary>
        /// Keeps the earliest selected event on this track where it is and moves each later one to
        /// start a fixed gap after the previous one ends. For example, with a first event at 0 s
        /// lasting 5 s and a 1 s gap, the second event moves to 6 s; if it lasts 3 s, the third
        /// moves to 10 s. Unselected events are not moved, even when they lie between selected
        /// ones.
        /// </summary>
        internal static void AddGapsInTrack(Track track, Timecode gap)
        {
            try
            {
                List<TrackEvent> selectedEvents = new List<TrackEvent>();
                foreach (TrackEvent e in track.Events)
                {
                    if (e.Selected)
                    {
                        selectedEvents.Add(e);
                    }
                }

                // With none or one selected event there is nothing to space, so the track is left
                // unchanged.
                if (selectedEvents.Count < 2)
                {
                    return;
                }

                // Sorting by start is what makes the index order match the timeline order, so the
                // earliest event stays put and becomes the anchor.
                selectedEvents.Sort((a, b) => a.Start.CompareTo(b.Start));

                Timecode start = selectedEvents[0].Start + selectedEvents[0].Length + gap;
                for (int i = 1; i < selectedEvents.Count; i++)
                {
                    TrackEvent evnt = selectedEvents[i];
                    evnt.Start = start;
                    // The next start is read back from the event after it is moved, so each
                    // position builds on the one just set.
                    start = evnt.Start + evnt.Length + gap;
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error occurred while adding gaps in track: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows a modal dialog and returns the chosen gap in seconds, or double.NaN when the user
        /// cancels or the dialog fails. Callers must test the result with double.IsNaN, because a
        /// comparison such as result == double.NaN is always false.
        /// </summary>
        internal static double PromptGapDuration()
        {
            try
            {
                using (Form AddGaps_GetGapDuration_form = new Form())
                {
                    Label AddGaps_GetGapDuration_gapLabel = new Label();
                    NumericUpDown AddGaps_GetGapDuration_gapTextBox = new NumericUpDown();
                    Button AddGaps_GetGapDuration_okButton = new Button();
                    Button AddGaps_GetGapDuration_cancelButton = new Button();

                    AddGaps_GetGapDuration_form.Text = "Add Gap Between Events";
                    AddGaps_GetGapDuration_gapLabel.Text = "Enter Gap Duration (Seconds):";
                    // The spin box limits input to 1 through 100, and it starts at 1, so an OK
                    // result is never zero or negative.
                    AddGaps_GetGapDuration_gapTextBox.Minimum = 1;
                    AddGaps_GetGapDuration_gapTextBox.Maximum = 100;
                    AddGaps_GetGapDuration_gapTextBox.Value = 1;

                    AddGaps_GetGapDuration_okButton.Text = "OK";
                    AddGaps_GetGapDuration_cancelButton.Text = "Cancel";
                    // These DialogResult values close the modal form and set what ShowDialog
                    // returns. AcceptButton lets Enter act as OK.
                    AddGaps_GetGapDuration_okButton.DialogResult = DialogResult.OK;
                    AddGaps_GetGapDuration_cancelButton.DialogResult = DialogResult.Cancel;

                    AddGaps_GetGapDuration_gapLabel.SetBounds(10, 10, 200, 20);
                    AddGaps_GetGapDuration_gapTextBox.SetBounds(10, 40, 155, 20);
                    AddGaps_GetGapDuration_okButton.SetBounds(10, 70, 75, 23);
                    AddGaps_GetGapDuration_cancelButton.SetBounds(90, 70, 75, 23);
                    AddGaps_GetGapDuration_gapLabel.AutoSize = true;
                    AddGaps_GetGapDuration_form.ClientSize = new Size(220, 100);
                    AddGaps_GetGapDuration_form.Controls.AddRange(new Control[] { AddGaps_GetGapDuration_gapLabel, AddGaps_GetGapDuration_gapTextBox, AddGaps_GetGapDuration_okButton, AddGaps_GetGapDuration_cancelButton });
                    // Widens the client area to at least 180 pixels, or to the auto-sized label's
                    // right edge plus a 10 pixel margin, whichever is larger, so the label text is
                    // not cut off.
                    AddGaps_GetGapDuration_form.ClientSize = new Size(Math.Max(180, AddGaps_GetGapDuration_gapLabel.Right + 10), AddGaps_GetGapDuration_form.ClientSize.Height);
                    AddGaps_GetGapDuration_form.FormBorderStyle = FormBorderStyle.FixedDialog;
                    AddGaps_GetGapDuration_form.StartPosition = FormStartPosition.CenterScreen;
                    AddGaps_GetGapDuration_form.MinimizeBox = false;
                    AddGaps_GetGapDuration_form.MaximizeBox = false;
                    AddGaps_GetGapDuration_form.AcceptButton = AddGaps_GetGapDuration_okButton;

                    DialogResult AddGaps_GetGapDuration_result = AddGaps_GetGapDuration_form.ShowDialog();
                    if (AddGaps_GetGapDuration_result == DialogResult.OK)
                    {
                        // NumericUpDown.Value is a decimal, so it is cast to double for the
                        // callers.
                        return (double)AddGaps_GetGapDuration_gapTextBox.Value;
                    }
                    else
                    {
                        return double.NaN;
                    }
                }
            }
            catch (Exception AddGaps_GetGapDuration_ex)
            {
                MessageBox.Show("An error occurred while getting gap duration: " + AddGaps_GetGapDuration_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return double.NaN;
            }


        }

        /// <summary>
        /// Trims the selected events: it asks for start and end amounts in seconds, places trim
        /// markers, splits at the markers, clears the markers, then deletes the short pieces left
        /// over. The order matters, because the split needs the markers, and the cleanup relies on
        /// the trimmed-off pieces being separate events.
        /// </summary>
        void TrimSelectedEvents(Vegas TrimEvents_vegas)
        {
            List<TrackEvent> TrimEvents_selectedEvents = GetSelectedEvents(TrimEvents_vegas);
            if (TrimEvents_selectedEvents == null || TrimEvents_selectedEvents.Count == 0)
            {
                MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            double TrimEvents_secondsValueStart = PromptForSeconds("Trimming Event's Start (Seconds):", "Trim Event");
            double TrimEvents_secondsValueEnd = PromptForSeconds("Trimming Event's End (Seconds):", "Trim Event");
            // When both amounts are zero, nothing is changed, and the project's markers are left
            // as they are.
            if (TrimEvents_secondsValueStart == 0 && TrimEvents_secondsValueEnd == 0)
            {
                MessageBox.Show("No trimming needed as both values are zero.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Markers are added only when at least one amount is positive. The split and cleanup
            // below still run when neither is positive, for example when both amounts are
            // negative.
            if (TrimEvents_secondsValueStart > 0 || TrimEvents_secondsValueEnd > 0)
            {
                AddTrimMarkers(TrimEvents_selectedEvents, TrimEvents_vegas, TrimEvents_secondsValueStart, TrimEvents_secondsValueEnd);
            }
            SplitAtMarkers(TrimEvents_vegas);
            // Clears every marker in the project, not only the ones just added for the trim.
            TrimEvents_vegas.Project.Markers.Clear();

            TrimEvents_vegas.UpdateUI();

            double TrimEvents_maxValue = Math.Max(TrimEvents_secondsValueStart, TrimEvents_secondsValueEnd);
            // The larger trim amount, in milliseconds, becomes the deletion threshold. For
            // example, a start of 2 s and an end of 0.5 s give 2000 ms, so any event on any track
            // that lasts 2 s or less is removed, not only the trimmed pieces.
            double TrimEvents_removingEventsValue = TrimEvents_maxValue * 1000;

            RemoveShortEvents(TrimEvents_vegas, TrimEvents_removingEventsValue);

            TrimEvents_vegas.UpdateUI();
        }

        /// <summary>
        /// Deletes every event, on every track, whose length in milliseconds is at or below the
        /// threshold. The comparison is inclusive, so an event exactly as long as the threshold is
        /// removed too.
        /// </summary>
        internal static void RemoveShortEvents(Vegas vegas, double removingEventsValue)
        {
            foreach (Track track in vegas.Project.Tracks)
            {
                // Events are collected first and removed in a second loop, because removing items
                // from track.Events while a foreach is walking it would change the collection
                // under the loop.
                List<TrackEvent> eventsToRemove = new List<TrackEvent>();

                foreach (TrackEvent evt in track.Events)
                {
                    if (evt.Length.ToMilliseconds() <= removingEventsValue)
                    {
                        eventsToRemove.Add(evt);
                    }
                }

                foreach (TrackEvent e in eventsToRemove)
                {
                    track.Events.Remove(e);
                }
            }
            vegas.UpdateUI();
        }

        /// <summary>
        /// Places the start markers first and the end markers second. The boolean tells
        /// AddMarkersAt which of the two it is placing.
        /// </summary>
        void AddTrimMarkers(List<TrackEvent> selectedEvents, Vegas vegas, double secondsValueStart, double secondsValueEnd)
        {
            AddMarkersAt(selectedEvents, vegas, secondsValueStart, true);
            AddMarkersAt(selectedEvents, vegas, secondsValueEnd, false);
        }

        /// <summary>
        /// Closes gaps between selected events: each event is lengthened so it ends where the next
        /// selected event, in start order, begins. For example, an event from 0 s to 4 s followed
        /// by one at 6 s gets a length of 6 s. Events that touch or overlap the next one are left
        /// as they are.
        /// </summary>
        void ExtendEventsToNextEvent(Vegas vegas)
        {
            List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);

            foreach (Track track in vegas.Project.Tracks)
            {
                // A null or empty selection stops the command before it changes anything.
                if (selectedEvents == null || selectedEvents.Count == 0)
                {
                    break;
                }

                // The selection list holds events from all tracks, so after sorting, neighbours in
                // the list may sit on different tracks.
                selectedEvents.Sort((e1, e2) => e1.Start.CompareTo(e2.Start));

                for (int i = 0; i < selectedEvents.Count - 1; i++)
                {
                    var currentEvent = selectedEvents[i];
                    var nextEvent = selectedEvents[i + 1];

                    if (nextEvent.Start > currentEvent.End)
                    {
                        var newLength = nextEvent.Start - currentEvent.Start;
                        currentEvent.Length = newLength;
                    }
                }

            }
        }

        /// <summary>
        /// Makes each selected video event hold its last frame: the velocity envelope is emptied,
        /// then given a point of 1 just before the end and a point of 0 at the end. Any speed
        /// changes the event had before are lost when its points are cleared.
        /// </summary>
        void FreezeLastFrame(Vegas FreezeLastFrame_vegas)
        {
            List<TrackEvent> FreezeLastFrame_selectedEvents = GetSelectedEvents(FreezeLastFrame_vegas);

            // Only a null list is rejected here. An empty list passes, but then no event below is
            // selected, so nothing changes.
            if (FreezeLastFrame_selectedEvents == null)
            {
                MessageBox.Show("No Event Selected.", "Upps!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            foreach (Track FreezeLastFrame_track in FreezeLastFrame_vegas.Project.Tracks)
            {
                if (!FreezeLastFrame_track.IsVideo())
                {
                    continue;
                }

                foreach (TrackEvent FreezeLastFrame_evnt in FreezeLastFrame_track.Events)
                {
                    if (!FreezeLastFrame_evnt.Selected)
                    {
                        continue;
                    }

                    // The cast relies on events on a video track being VideoEvent instances.
                    VideoEvent FreezeLastFrame_vEvent = (VideoEvent)FreezeLastFrame_evnt;

                    Envelope FreezeLastFrame_vEnv = GetOrCreateVelocityEnvelope(FreezeLastFrame_vEvent);

                    ResetVelocityEnvelopePoints(FreezeLastFrame_vEnv);

                    // One millisecond before the end, so normal speed (1) lasts until the final
                    // instant and then drops to 0. Envelope times are relative to the event's
                    // start.
                    Timecode FreezeLastFrame_timeInEvent = FreezeLastFrame_vEvent.Length - Timecode.FromMilliseconds(1);

                    AddVelocityPoint(FreezeLastFrame_vEnv, FreezeLastFrame_timeInEvent, 1);

                    AddVelocityPoint(FreezeLastFrame_vEnv, FreezeLastFrame_vEvent.Length, 0);
                }
            }
        }

        /// <summary>
        /// Returns the event's first velocity envelope, or creates one and adds it to the event, so
        /// callers always get an envelope attached to the event.
        /// </summary>
        internal static Envelope GetOrCreateVelocityEnvelope(VideoEvent vEvent)
        {
            Envelope existingEnvelope = GetVelocityEnvelope(vEvent);
            if (existingEnvelope == null)
            {
                existingEnvelope = new Envelope(EnvelopeType.Velocity);
                vEvent.Envelopes.Add(existingEnvelope);
            }
            return existingEnvelope;
        }

        /// <summary>
        /// Returns the first envelope of type Velocity, or null if the event has none.
        /// </summary>
        internal static Envelope GetVelocityEnvelope(VideoEvent vEvent)
        {
            foreach (Envelope env in vEvent.Envelopes)
            {
                if (env.Type == EnvelopeType.Velocity)
                {
                    return env;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes all points, so the envelope starts again from its default shape before new
        /// points are added.
        /// </summary>
        internal static void ResetVelocityEnvelopePoints(Envelope vEnv)
        {
            vEnv.Points.Clear();
        }

        /// <summary>
        /// Toggles a freeze at the play cursor on each selected video event that spans the cursor.
        /// </summary>
        void ToggleFreezeFrame(Vegas vegas)
        {
            vegas.ResumePlaybackOnScriptExit = true;
            Timecode cursorTime = vegas.Transport.CursorPosition;

            foreach (Track track in vegas.Project.Tracks)
            {
                if (!track.IsVideo()) continue;
                foreach (TrackEvent evnt in track.Events)
                {
                    if (!evnt.Selected) continue;
                    // The start is inclusive and the end exclusive, so an event that ends exactly
                    // at the cursor is skipped.
                    if (evnt.Start <= cursorTime && evnt.End > cursorTime)
                    {
                        VideoEvent ev = (VideoEvent)evnt;
                        ToggleFreezeAtCursor(ev, cursorTime);
                    }
                }
            }
        }

        /// <summary>
        /// Flips the event's speed at the cursor between frozen and running. It pins the current
        /// value at the cursor and places the opposite value one frame later. For example, for an
        /// event starting at 10 s with the cursor at 12 s and a speed of 1, it adds (2 s, 1) and (2
        /// s + 1 frame, 0).
        /// </summary>
        void ToggleFreezeAtCursor(VideoEvent evnt, Timecode cursorTime)
        {
            Envelope videoEnvelope = null;

            foreach (Envelope env in evnt.Envelopes)
            {
                if (env.Type == EnvelopeType.Velocity)
                {
                    videoEnvelope = env;
                    break;
                }
            }

            if (videoEnvelope == null)
            {
                videoEnvelope = new Envelope(EnvelopeType.Velocity);
                evnt.Envelopes.Add(videoEnvelope);
            }

            // Envelope points are relative to the event's start, so the cursor position is
            // converted before reading or writing points.
            Timecode relativeTime = cursorTime - evnt.Start;
            Timecode offsetTime = Timecode.FromFrames(1);
            Timecode nextTime = relativeTime + offsetTime;

            double currentValue = videoEnvelope.ValueAt(relativeTime);
            // Only an exact 0 counts as frozen. Any other value, such as 0.5, is treated as
            // running and becomes 0.
            double newValue = currentValue == 0 ? 1.0 : 0.0;

            // Writing the current value at the cursor keeps the speed unchanged up to that point,
            // so the change affects only the time after it.
            AddPointSafe(videoEnvelope, relativeTime, currentValue);
            AddPointSafe(videoEnvelope, nextTime, newValue);
        }

        /// <summary>
        /// Groups each audio event with the video events that share its start, end and media. A
        /// group is created only when at least one match exists.
        /// </summary>
        void GroupAudioVideoEvents(Vegas vegas)
        {
            try
            {
                List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);

                // Only a null list stops the command. The scan below then covers every event in
                // the project, not only the selected ones.
                if (selectedEvents == null)
                {
                    MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                List<TrackEvent> videoEvents = new List<TrackEvent>();
                List<TrackEvent> audioEvents = new List<TrackEvent>();

                try
                {
                    foreach (Track track in vegas.Project.Tracks)
                    {
                        foreach (TrackEvent trackEvent in track.Events)
                        {
                            // An event is sorted by both its track type and whether its media
                            // actually has a stream of that kind. Events that fail both tests are
                            // ignored.
                            if (trackEvent.MediaType == MediaType.Video && trackEvent.ActiveTake.Media.HasVideo())
                                videoEvents.Add(trackEvent);
                            else if (trackEvent.MediaType == MediaType.Audio && trackEvent.ActiveTake.Media.HasAudio())
                                audioEvents.Add(trackEvent);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error separating audio and video events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                int audioCount = audioEvents.Count;
                // Each audio event has its own try block, so an error on one is reported and the
                // loop goes on with the next.
                for (int a = 0; a < audioCount; a++)
                {
                    try
                    {
                        TrackEvent audioEvent = audioEvents[a];
                        TrackEventGroup foundGroup = null;
                        bool groupCreated = false;
                        int videoCount = videoEvents.Count;
                        // The loop runs backwards, so RemoveAt(i) only shifts entries that have
                        // already been checked, and no video event is skipped.
                        for (int i = videoCount - 1; i >= 0; i--)
                        {
                            TrackEvent videoEvent = videoEvents[i];
                            bool sameStart = audioEvent.Start == videoEvent.Start;
                            bool sameEnd = audioEvent.End == videoEvent.End;
                            bool sameMedia = audioEvent.ActiveTake.Media == videoEvent.ActiveTake.Media;

                            if (sameStart && sameEnd && sameMedia)
                            {
                                // The group is created and the audio event added on the first
                                // match only. Later matches for the same audio event join that
                                // same group.
                                if (!groupCreated)
                                {
                                    groupCreated = true;
                                    foundGroup = new TrackEventGroup();
                                    vegas.Project.TrackEventGroups.Add(foundGroup);
                                    foundGroup.Add(audioEvent);
                                }
                                foundGroup.Add(videoEvent);
                                // Removing a matched video event means it can join only one group,
                                // even if another audio event also matches it.
                                videoEvents.RemoveAt(i);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error grouping events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Merges pieces of a split event back into one: on each track, when the selected events
        /// butt end to end, all use the first piece's media at playback rate 1.0, and their lengths
        /// add up exactly to that media's length, the first piece is stretched to the last piece's
        /// end and the rest are removed. For example, 10 s media split into 0–4 s and 4–10 s
        /// becomes one event from 0 to 10 s.
        /// </summary>
        internal static void UnSplitEvents(Vegas UnSplitEvents_vegas)
        {
            try
            {
                List<TrackEvent> UnSplitEvents_selectedEvents = new List<TrackEvent>();


                foreach (Track UnSplitEvents_track in UnSplitEvents_vegas.Project.Tracks)
                {
                    foreach (TrackEvent UnSplitEvents_evnt in UnSplitEvents_track.Events)
                    {
                        if (UnSplitEvents_evnt.Selected)
                        {
                            UnSplitEvents_selectedEvents.Add(UnSplitEvents_evnt);
                        }
                    }
                }

                if (UnSplitEvents_selectedEvents.Count > 0)
                {
                    // Each selected event triggers a check of its whole track, so a track with
                    // several selected events is handled once per selected event.
                    foreach (TrackEvent UnSplitEvents_selectedEvent in UnSplitEvents_selectedEvents)
                    {
                        try
                        {
                            Track UnSplitEvents_track = UnSplitEvents_selectedEvent.Track;
                            List<TrackEvent> UnSplitEvents_eventsOnSameTrack = new List<TrackEvent>();

                            foreach (TrackEvent UnSplitEvents_evnt in UnSplitEvents_track.Events)
                            {
                                if (UnSplitEvents_evnt.Selected)
                                {
                                    UnSplitEvents_eventsOnSameTrack.Add(UnSplitEvents_evnt);
                                }
                            }

                            // SortEventsByStartTime sorts the list in place and returns it, so the
                            // three checks below see the same sorted list. If the sort fails, it
                            // returns an empty list, the index access below throws, and the
                            // per-event catch reports the error.
                            List<TrackEvent> UnSplitEvents_sortedEvents = SortEventsByStartTime(UnSplitEvents_eventsOnSameTrack);

                            TrackEvent UnSplitEvents_firstEvent = UnSplitEvents_sortedEvents[0];
                            TrackEvent UnSplitEvents_lastEvent = UnSplitEvents_sortedEvents[UnSplitEvents_sortedEvents.Count - 1];

                            bool UnSplitEvents_miniCheck = AreEventsContiguous(UnSplitEvents_sortedEvents);
                            if (UnSplitEvents_miniCheck)
                            {
                                Media UnSplitEvents_mediaForComparison = UnSplitEvents_firstEvent.ActiveTake.Media;

                                bool UnSplitEvents_sameMedia = AreEventsSameMedia(UnSplitEvents_eventsOnSameTrack, UnSplitEvents_mediaForComparison);
                                // The pieces must cover the full media length exactly. Pieces that
                                // were trimmed, so that their total is shorter, are not merged.
                                bool UnSplitEvents_sameLength = AreEventsSameLength(UnSplitEvents_eventsOnSameTrack, UnSplitEvents_mediaForComparison.Length);
                                bool UnSplitEvents_samePlaybackRate = AreEventsSamePlaybackRate(UnSplitEvents_eventsOnSameTrack);

                                if (UnSplitEvents_sameMedia && UnSplitEvents_sameLength && UnSplitEvents_samePlaybackRate)
                                {
                                    Timecode UnSplitEvents_splitPoint = UnSplitEvents_lastEvent.End;
                                    Timecode UnSplitEvents_capturedSplitPointLength = UnSplitEvents_splitPoint - UnSplitEvents_firstEvent.Start;
                                    // The first piece is lengthened before the others are removed,
                                    // so its end comes to match the last piece's end.
                                    UnSplitEvents_firstEvent.Length = UnSplitEvents_capturedSplitPointLength;

                                    for (int UnSplitEvents_i = 1; UnSplitEvents_i < UnSplitEvents_sortedEvents.Count; UnSplitEvents_i++)
                                    {
                                        UnSplitEvents_track.Events.Remove(UnSplitEvents_sortedEvents[UnSplitEvents_i]);
                                    }
                                }
                            }

                        }
                        catch (Exception UnSplitEvents_ex)
                        {
                            MessageBox.Show("Error processing events on track: " + UnSplitEvents_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                    }
                }
                else
                {
                    MessageBox.Show("No selected events found.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                UnSplitEvents_vegas.UpdateUI();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Returns true when each event starts exactly where the previous one in the list ends. Any
        /// gap or overlap returns false. The list must already be sorted by start, and a list of
        /// zero or one events counts as contiguous.
        /// </summary>
        internal static bool AreEventsContiguous(List<TrackEvent> events)
        {
            try
            {
                for (int i = 1; i < events.Count; i++)
                {
                    if (events[i].Start != events[i - 1].End)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error checking event contiguity: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Sums the event lengths and compares the total to the media length for exact equality. An
        /// empty list sums to zero.
        /// </summary>
        internal static bool AreEventsSameLength(List<TrackEvent> events, Timecode mediaLength)
        {
            try
            {
                Timecode totalLength = new Timecode(0.0);
                foreach (TrackEvent evt in events)
                {
                    totalLength += evt.Length;
                }
                return totalLength == mediaLength;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error checking event length: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns true only if every event's active take uses the given media, compared with ==.
        /// An empty list returns true.
        /// </summary>
        internal static bool AreEventsSameMedia(List<TrackEvent> events, Media media)
        {
            try
            {
                foreach (TrackEvent evt in events)
                {
                    if (evt.ActiveTake.Media != media)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error checking event media: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Only a rate of exactly 1.0 passes, so any sped-up or slowed-down piece blocks the merge.
        /// </summary>
        internal static bool AreEventsSamePlaybackRate(List<TrackEvent> events)
        {
            try
            {
                foreach (TrackEvent evt in events)
                {
                    if (evt.PlaybackRate != 1.0)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error checking playback rate: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Sorts the given list in place and returns that same list. List.Sort is not stable, so
        /// events with equal starts may come out in any order. On error, an empty list is returned
        /// instead.
        /// </summary>
        internal static List<TrackEvent> SortEventsByStartTime(List<TrackEvent> events)
        {
            List<TrackEvent> returnValue;
            try
            {
                events.Sort((a, b) => a.Start.CompareTo(b.Start));
                returnValue = events;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error sorting events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                returnValue = new List<TrackEvent>();
            }
            return returnValue;
        }

        /// <summary>
        /// Flips the bypass state of every effect on the selected audio events, inside one undo
        /// block, so a single undo reverts them all.
        /// </summary>
        void BypassAudioEffects(Vegas BypassAudioEffects_vegas)
        {
            AudioEvent[] BypassAudioEffects_selectedAudioEvents = GetSelectedAudioEvents(BypassAudioEffects_vegas);
            using (UndoBlock undo = new UndoBlock(BypassAudioEffects_vegas.Project, "Remove Audio Effects"))
            {
                foreach (AudioEvent BypassAudioEffects_audioEvent in BypassAudioEffects_selectedAudioEvents)
                {
                    BypassAudioFX(BypassAudioEffects_audioEvent);
                }
            }
        }

        /// <summary>
        /// Each effect is flipped on its own, so an event with some effects bypassed and some
        /// active ends up with those states swapped, not all set the same.
        /// </summary>
        internal static void BypassAudioFX(AudioEvent audioEvent)
        {
            foreach (Effect effect in audioEvent.Effects)
                effect.Bypass = !effect.Bypass;
        }

        /// <summary>
        /// Deletes every effect from each selected audio event, inside one undo block, so one undo
        /// restores them.
        /// </summary>
        void RemoveAudioEffects(Vegas RemoveAudioEffects_vegas)
        {
            AudioEvent[] RemoveAudioEffects_selectedAudioEvents = GetSelectedAudioEvents(RemoveAudioEffects_vegas);
            using (UndoBlock undo = new UndoBlock(RemoveAudioEffects_vegas.Project, "Remove Audio Effects"))
            {
                foreach (AudioEvent RemoveAudioEffects_audioEvent in RemoveAudioEffects_selectedAudioEvents)
                {
                    ClearAudioFX(RemoveAudioEffects_audioEvent);
                }
            }
        }

        internal static void ClearAudioFX(AudioEvent audioEvent)
        {
            audioEvent.Effects.Clear();
        }
    }
}
