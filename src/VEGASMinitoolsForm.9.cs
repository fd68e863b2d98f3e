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
        /// Spaces the selected events of one track so that each starts exactly gap after the
        /// previous one ends; unselected events are never moved.
        /// </summary>
        internal static void AddGapsInTrack(Track AddGaps_AddGapsInTrack_track, Timecode AddGaps_AddGapsInTrack_gap)
        {
            try
            {
                List<TrackEvent> AddGaps_AddGapsInTrack_selectedEvents = new List<TrackEvent>();
                foreach (TrackEvent AddGaps_AddGapsInTrack_e in AddGaps_AddGapsInTrack_track.Events)
                {
                    if (AddGaps_AddGapsInTrack_e.Selected)
                    {
                        AddGaps_AddGapsInTrack_selectedEvents.Add(AddGaps_AddGapsInTrack_e);
                    }
                }

                // With fewer than two selected events there is nothing to space apart, so the
                // track is left untouched.
                if (AddGaps_AddGapsInTrack_selectedEvents.Count < 2)
                {
                    return;
                }

                // The sort puts events in timeline order, so the earliest selected event stays
                // where it is and acts as the anchor.
                AddGaps_AddGapsInTrack_selectedEvents.Sort((AddGaps_AddGapsInTrack_a, AddGaps_AddGapsInTrack_b) => AddGaps_AddGapsInTrack_a.Start.CompareTo(AddGaps_AddGapsInTrack_b.Start));

                // Example: first event at 0 s with length 5 s and a 2 s gap gives the next start 7
                // s.
                Timecode AddGaps_AddGapsInTrack_start = AddGaps_AddGapsInTrack_selectedEvents[0].Start + AddGaps_AddGapsInTrack_selectedEvents[0].Length + AddGaps_AddGapsInTrack_gap;
                for (int AddGaps_AddGapsInTrack_i = 1; AddGaps_AddGapsInTrack_i < AddGaps_AddGapsInTrack_selectedEvents.Count; AddGaps_AddGapsInTrack_i++)
                {
                    TrackEvent AddGaps_AddGapsInTrack_evnt = AddGaps_AddGapsInTrack_selectedEvents[AddGaps_AddGapsInTrack_i];
                    AddGaps_AddGapsInTrack_evnt.Start = AddGaps_AddGapsInTrack_start;
                    // Start is read back after the assignment, so the next position follows
                    // wherever the event actually landed.
                    AddGaps_AddGapsInTrack_start = AddGaps_AddGapsInTrack_evnt.Start + AddGaps_AddGapsInTrack_evnt.Length + AddGaps_AddGapsInTrack_gap;
                }
            }

            catch (Exception AddGaps_AddGapsInTrack_ex)
            {
                // Any failure partway leaves the events already moved in their new places.
                MessageBox.Show("Error occurred while adding gaps in track: " + AddGaps_AddGapsInTrack_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns the chosen gap in whole seconds from 1 to 100, or NaN when the dialog is
        /// cancelled or fails; callers must test with double.IsNaN, since NaN never equals itself.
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
                    AddGaps_GetGapDuration_gapTextBox.Minimum = 1;
                    AddGaps_GetGapDuration_gapTextBox.Maximum = 100;
                    AddGaps_GetGapDuration_gapTextBox.Value = 1;

                    AddGaps_GetGapDuration_okButton.Text = "OK";
                    AddGaps_GetGapDuration_cancelButton.Text = "Cancel";
                    AddGaps_GetGapDuration_okButton.DialogResult = DialogResult.OK;
                    AddGaps_GetGapDuration_cancelButton.DialogResult = DialogResult.Cancel;

                    AddGaps_GetGapDuration_gapLabel.SetBounds(10, 10, 200, 20);
                    AddGaps_GetGapDuration_gapTextBox.SetBounds(10, 40, 155, 20);
                    AddGaps_GetGapDuration_okButton.SetBounds(10, 70, 75, 23);
                    AddGaps_GetGapDuration_cancelButton.SetBounds(90, 70, 75, 23);
                    AddGaps_GetGapDuration_gapLabel.AutoSize = true;
                    AddGaps_GetGapDuration_form.ClientSize = new Size(220, 100);
                    AddGaps_GetGapDuration_form.Controls.AddRange(new Control[] { AddGaps_GetGapDuration_gapLabel, AddGaps_GetGapDuration_gapTextBox, AddGaps_GetGapDuration_okButton, AddGaps_GetGapDuration_cancelButton });
                    // The width is set again after the controls are added because the AutoSize
                    // label has only now taken its real width; the dialog is kept at least 180
                    // wide.
                    AddGaps_GetGapDuration_form.ClientSize = new Size(Math.Max(180, AddGaps_GetGapDuration_gapLabel.Right + 10), AddGaps_GetGapDuration_form.ClientSize.Height);
                    AddGaps_GetGapDuration_form.FormBorderStyle = FormBorderStyle.FixedDialog;
                    AddGaps_GetGapDuration_form.StartPosition = FormStartPosition.CenterScreen;
                    AddGaps_GetGapDuration_form.MinimizeBox = false;
                    AddGaps_GetGapDuration_form.MaximizeBox = false;
                    AddGaps_GetGapDuration_form.AcceptButton = AddGaps_GetGapDuration_okButton;

                    DialogResult AddGaps_GetGapDuration_result = AddGaps_GetGapDuration_form.ShowDialog();
                    if (AddGaps_GetGapDuration_result == DialogResult.OK)
                    {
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
        /// Trims the selected events by splitting them at markers placed inside their starts and
        /// ends, then deletes the short leftover pieces.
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
            // Only the case where both values are exactly zero stops early; when neither is
            // positive, no markers are added but the split and marker clearing below still run.
            if (TrimEvents_secondsValueStart == 0 && TrimEvents_secondsValueEnd == 0)
            {
                MessageBox.Show("No trimming needed as both values are zero.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (TrimEvents_secondsValueStart > 0 || TrimEvents_secondsValueEnd > 0)
            {
                AddTrimMarkers(TrimEvents_selectedEvents, TrimEvents_vegas, TrimEvents_secondsValueStart, TrimEvents_secondsValueEnd);
            }
            // Splitting uses every marker in the project, and the next line clears all project
            // markers, not only the ones added here.
            SplitAtMarkers(TrimEvents_vegas);
            TrimEvents_vegas.Project.Markers.Clear();

            TrimEvents_vegas.UpdateUI();

            // The removal threshold is the larger trim in milliseconds. Example: start 2 s and end
            // 0.5 s give 2000 ms, so every event 2000 ms or shorter is removed.
            double TrimEvents_maxValue = Math.Max(TrimEvents_secondsValueStart, TrimEvents_secondsValueEnd);
            double TrimEvents_removingEventsValue = TrimEvents_maxValue * 1000;

            // This removal covers every track in the project, so unselected events at or under the
            // threshold are deleted too.
            RemoveShortEvents(TrimEvents_vegas, TrimEvents_removingEventsValue);

            TrimEvents_vegas.UpdateUI();
        }

        /// <summary>
        /// Deletes every event in the project whose length is at most the given number of
        /// milliseconds; the comparison is inclusive.
        /// </summary>
        internal static void RemoveShortEvents(Vegas TrimEvents_RemoveShortEvents_vegas, double TrimEvents_RemoveShortEvents_removingEventsValue)
        {
            foreach (Track TrimEvents_RemoveShortEvents_track in TrimEvents_RemoveShortEvents_vegas.Project.Tracks)
            {
                // Events are gathered first and removed afterwards so the track's Events
                // collection is not changed while it is being enumerated.
                List<TrackEvent> TrimEvents_RemoveShortEvents_eventsToRemove = new List<TrackEvent>();

                foreach (TrackEvent TrimEvents_RemoveShortEvents_evt in TrimEvents_RemoveShortEvents_track.Events)
                {
                    if (TrimEvents_RemoveShortEvents_evt.Length.ToMilliseconds() <= TrimEvents_RemoveShortEvents_removingEventsValue)
                    {
                        TrimEvents_RemoveShortEvents_eventsToRemove.Add(TrimEvents_RemoveShortEvents_evt);
                    }
                }

                foreach (TrackEvent TrimEvents_RemoveShortEvents_e in TrimEvents_RemoveShortEvents_eventsToRemove)
                {
                    TrimEvents_RemoveShortEvents_track.Events.Remove(TrimEvents_RemoveShortEvents_e);
                }
            }
            TrimEvents_RemoveShortEvents_vegas.UpdateUI();
        }

        /// <summary>
        /// Start markers are placed before end markers; both use the same selected events.
        /// </summary>
        void AddTrimMarkers(List<TrackEvent> TrimEvents_AddMarkers_selectedEvents, Vegas TrimEvents_AddMarkers_vegas, double TrimEvents_AddMarkers_secondsValueStart, double TrimEvents_AddMarkers_secondsValueEnd)
        {
            AddMarkersAt(TrimEvents_AddMarkers_selectedEvents, TrimEvents_AddMarkers_vegas, TrimEvents_AddMarkers_secondsValueStart, true);
            AddMarkersAt(TrimEvents_AddMarkers_selectedEvents, TrimEvents_AddMarkers_vegas, TrimEvents_AddMarkers_secondsValueEnd, false);
        }

        /// <summary>
        /// Lengthens each selected event so it ends where the next selected event starts, closing
        /// the gap between them.
        /// </summary>
        void ExtendEventsToNextEvent(Vegas ExtendEventsToNextEvent_vegas)
        {
            List<TrackEvent> ExtendEventsToNextEvent_selectedEvents = GetSelectedEvents(ExtendEventsToNextEvent_vegas);

            foreach (Track ExtendEventsToNextEvent_track in ExtendEventsToNextEvent_vegas.Project.Tracks)
            {
                if (ExtendEventsToNextEvent_selectedEvents == null || ExtendEventsToNextEvent_selectedEvents.Count == 0)
                {
                    break;
                }

                // The selected events from all tracks are sorted together, so the "next" event is
                // the next one in time and may be on another track. Every pass of the outer loop
                // works on this same list, and a later pass finds no gaps left to close.
                ExtendEventsToNextEvent_selectedEvents.Sort((ExtendEventsToNextEvent_e1, ExtendEventsToNextEvent_e2) => ExtendEventsToNextEvent_e1.Start.CompareTo(ExtendEventsToNextEvent_e2.Start));

                for (int ExtendEventsToNextEvent_i = 0; ExtendEventsToNextEvent_i < ExtendEventsToNextEvent_selectedEvents.Count - 1; ExtendEventsToNextEvent_i++)
                {
                    var ExtendEventsToNextEvent_currentEvent = ExtendEventsToNextEvent_selectedEvents[ExtendEventsToNextEvent_i];
                    var reExtendEventsToNextEvent_currentEvent = ExtendEventsToNextEvent_selectedEvents[ExtendEventsToNextEvent_i + 1];

                    // Only a real gap is closed; events that touch or overlap the next one keep
                    // their length.
                    if (reExtendEventsToNextEvent_currentEvent.Start > ExtendEventsToNextEvent_currentEvent.End)
                    {
                        // Example: an event from 0 s to 3 s followed by one starting at 5 s gets a
                        // length of 5 s.
                        var ExtendEventsToNextEvent_newLength = reExtendEventsToNextEvent_currentEvent.Start - ExtendEventsToNextEvent_currentEvent.Start;
                        ExtendEventsToNextEvent_currentEvent.Length = ExtendEventsToNextEvent_newLength;
                    }
                }

            }
        }

        /// <summary>
        /// Holds the last frame of each selected video event by making its velocity envelope run at
        /// normal speed up to 1 ms before the end and drop to 0 at the end.
        /// </summary>
        void FreezeLastFrame(Vegas FreezeLastFrame_vegas)
        {
            List<TrackEvent> FreezeLastFrame_selectedEvents = GetSelectedEvents(FreezeLastFrame_vegas);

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

                    // The cast holds because only video tracks reach this point.
                    VideoEvent FreezeLastFrame_vEvent = (VideoEvent)FreezeLastFrame_evnt;

                    Envelope FreezeLastFrame_vEnv = GetOrCreateVelocityEnvelope(FreezeLastFrame_vEvent);

                    // Existing velocity points are cleared first, so any earlier speed changes on
                    // the event are lost.
                    ResetVelocityEnvelopePoints(FreezeLastFrame_vEnv);

                    // The point 1 ms before the end keeps the speed at 1 right up to the end, so
                    // the drop to 0 happens only at the very end.
                    Timecode FreezeLastFrame_timeInEvent = FreezeLastFrame_vEvent.Length - Timecode.FromMilliseconds(1);

                    AddVelocityPoint(FreezeLastFrame_vEnv, FreezeLastFrame_timeInEvent, 1);

                    AddVelocityPoint(FreezeLastFrame_vEnv, FreezeLastFrame_vEvent.Length, 0);
                }
            }
        }

        /// <summary>
        /// Returns the event's velocity envelope, adding a new one when none exists, so callers
        /// always get an envelope to write to.
        /// </summary>
        internal static Envelope GetOrCreateVelocityEnvelope(VideoEvent FreezeLastFrame_CreateOrResetVelocityEnvelope_vEvent)
        {
            Envelope FreezeLastFrame_CreateOrResetVelocityEnvelope_existingEnvelope = GetVelocityEnvelope(FreezeLastFrame_CreateOrResetVelocityEnvelope_vEvent);
            if (FreezeLastFrame_CreateOrResetVelocityEnvelope_existingEnvelope == null)
            {
                FreezeLastFrame_CreateOrResetVelocityEnvelope_existingEnvelope = new Envelope(EnvelopeType.Velocity);
                FreezeLastFrame_CreateOrResetVelocityEnvelope_vEvent.Envelopes.Add(FreezeLastFrame_CreateOrResetVelocityEnvelope_existingEnvelope);
            }
            return FreezeLastFrame_CreateOrResetVelocityEnvelope_existingEnvelope;
        }

        /// <summary>
        /// Returns the first velocity envelope found, or null when the event has none.
        /// </summary>
        internal static Envelope GetVelocityEnvelope(VideoEvent FreezeLastFrame_CreateOrResetVelocityEnvelope_GetVelocityEnvelope_vEvent)
        {
            foreach (Envelope FreezeLastFrame_CreateOrResetVelocityEnvelope_GetVelocityEnvelope_env in FreezeLastFrame_CreateOrResetVelocityEnvelope_GetVelocityEnvelope_vEvent.Envelopes)
            {
                if (FreezeLastFrame_CreateOrResetVelocityEnvelope_GetVelocityEnvelope_env.Type == EnvelopeType.Velocity)
                {
                    return FreezeLastFrame_CreateOrResetVelocityEnvelope_GetVelocityEnvelope_env;
                }
            }
            return null;
        }

        internal static void ResetVelocityEnvelopePoints(Envelope FreezeLastFrame_ResetVelocityEnvelopePoints_vEnv)
        {
            FreezeLastFrame_ResetVelocityEnvelopePoints_vEnv.Points.Clear();
        }

        /// <summary>
        /// Freezes or unfreezes the frame under the cursor in each selected video event that spans
        /// the cursor.
        /// </summary>
        void ToggleFreezeFrame(Vegas FreezeUnfreezeFrame_vegas)
        {
            FreezeUnfreezeFrame_vegas.ResumePlaybackOnScriptExit = true;
            Timecode FreezeUnfreezeFrame_cursorTime = FreezeUnfreezeFrame_vegas.Transport.CursorPosition;

            foreach (Track FreezeUnfreezeFrame_track in FreezeUnfreezeFrame_vegas.Project.Tracks)
            {
                if (!FreezeUnfreezeFrame_track.IsVideo()) continue;
                foreach (TrackEvent FreezeUnfreezeFrame_evnt in FreezeUnfreezeFrame_track.Events)
                {
                    if (!FreezeUnfreezeFrame_evnt.Selected) continue;
                    // The range is half-open: an event ending exactly at the cursor is skipped,
                    // and one starting there is included.
                    if (FreezeUnfreezeFrame_evnt.Start <= FreezeUnfreezeFrame_cursorTime && FreezeUnfreezeFrame_evnt.End > FreezeUnfreezeFrame_cursorTime)
                    {
                        VideoEvent FreezeUnfreezeFrame_ev = (VideoEvent)FreezeUnfreezeFrame_evnt;
                        ToggleFreezeAtCursor(FreezeUnfreezeFrame_ev, FreezeUnfreezeFrame_cursorTime);
                    }
                }
            }
        }

        void ToggleFreezeAtCursor(VideoEvent FreezeUnfreezeFrame_ToggleFreezeAtCursor_evnt, Timecode FreezeUnfreezeFrame_ToggleFreezeAtCursor_cursorTime)
        {
            Envelope FreezeUnfreezeFrame_ToggleFreezeAtCursor_videoEnvelope = null;

            foreach (Envelope FreezeUnfreezeFrame_ToggleFreezeAtCursor_env in FreezeUnfreezeFrame_ToggleFreezeAtCursor_evnt.Envelopes)
            {
                if (FreezeUnfreezeFrame_ToggleFreezeAtCursor_env.Type == EnvelopeType.Velocity)
                {
                    FreezeUnfreezeFrame_ToggleFreezeAtCursor_videoEnvelope = FreezeUnfreezeFrame_ToggleFreezeAtCursor_env;
                    break;
                }
            }

            if (FreezeUnfreezeFrame_ToggleFreezeAtCursor_videoEnvelope == null)
            {
                FreezeUnfreezeFrame_ToggleFreezeAtCursor_videoEnvelope = new Envelope(EnvelopeType.Velocity);
                FreezeUnfreezeFrame_ToggleFreezeAtCursor_evnt.Envelopes.Add(FreezeUnfreezeFrame_ToggleFreezeAtCursor_videoEnvelope);
            }

            // Envelope times are relative to the event's start, not to the project timeline.
            Timecode FreezeUnfreezeFrame_ToggleFreezeAtCursor_relativeTime = FreezeUnfreezeFrame_ToggleFreezeAtCursor_cursorTime - FreezeUnfreezeFrame_ToggleFreezeAtCursor_evnt.Start;
            // The new value takes effect one frame after the cursor, so the frame at the cursor
            // keeps its current speed.
            Timecode FreezeUnfreezeFrame_ToggleFreezeAtCursor_offsetTime = Timecode.FromFrames(1);
            Timecode FreezeUnfreezeFrame_ToggleFreezeAtCursor_nextTime = FreezeUnfreezeFrame_ToggleFreezeAtCursor_relativeTime + FreezeUnfreezeFrame_ToggleFreezeAtCursor_offsetTime;

            double FreezeUnfreezeFrame_ToggleFreezeAtCursor_currentValue = FreezeUnfreezeFrame_ToggleFreezeAtCursor_videoEnvelope.ValueAt(FreezeUnfreezeFrame_ToggleFreezeAtCursor_relativeTime);
            // Only a velocity of exactly 0 counts as frozen; any other speed, such as 0.5, becomes
            // 0.
            double FreezeUnfreezeFrame_ToggleFreezeAtCursor_newValue = FreezeUnfreezeFrame_ToggleFreezeAtCursor_currentValue == 0 ? 1.0 : 0.0;

            AddPointSafe(FreezeUnfreezeFrame_ToggleFreezeAtCursor_videoEnvelope, FreezeUnfreezeFrame_ToggleFreezeAtCursor_relativeTime, FreezeUnfreezeFrame_ToggleFreezeAtCursor_currentValue);
            AddPointSafe(FreezeUnfreezeFrame_ToggleFreezeAtCursor_videoEnvelope, FreezeUnfreezeFrame_ToggleFreezeAtCursor_nextTime, FreezeUnfreezeFrame_ToggleFreezeAtCursor_newValue);
        }

        /// <summary>
        /// Groups each audio event with the video events that share its start, end and media. The
        /// selection is checked only for null; the matching itself runs over every event in the
        /// project.
        /// </summary>
        void GroupAudioVideoEvents(Vegas GroupAudioVideoEvents_vegas)
        {
            try
            {
                List<TrackEvent> GroupAudioVideoEvents_selectedEvents = GetSelectedEvents(GroupAudioVideoEvents_vegas);

                if (GroupAudioVideoEvents_selectedEvents == null)
                {
                    MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                List<TrackEvent> GroupAudioVideoEvents_videoEvents = new List<TrackEvent>();
                List<TrackEvent> GroupAudioVideoEvents_audioEvents = new List<TrackEvent>();

                try
                {
                    foreach (Track GroupAudioVideoEvents_track in GroupAudioVideoEvents_vegas.Project.Tracks)
                    {
                        foreach (TrackEvent GroupAudioVideoEvents_trackEvent in GroupAudioVideoEvents_track.Events)
                        {
                            // An event counts only when its track type matches a stream its media
                            // actually has, so audio-only media on a video event is left out.
                            if (GroupAudioVideoEvents_trackEvent.MediaType == MediaType.Video && GroupAudioVideoEvents_trackEvent.ActiveTake.Media.HasVideo())
                                GroupAudioVideoEvents_videoEvents.Add(GroupAudioVideoEvents_trackEvent);
                            else if (GroupAudioVideoEvents_trackEvent.MediaType == MediaType.Audio && GroupAudioVideoEvents_trackEvent.ActiveTake.Media.HasAudio())
                                GroupAudioVideoEvents_audioEvents.Add(GroupAudioVideoEvents_trackEvent);
                        }
                    }
                }
                catch (Exception GroupAudioVideoEvents_ex)
                {
                    MessageBox.Show("Error separating audio and video events: " + GroupAudioVideoEvents_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                int GroupAudioVideoEvents_audioCount = GroupAudioVideoEvents_audioEvents.Count;
                for (int GroupAudioVideoEvents_a = 0; GroupAudioVideoEvents_a < GroupAudioVideoEvents_audioCount; GroupAudioVideoEvents_a++)
                {
                    try
                    {
                        TrackEvent GroupAudioVideoEvents_audioEvent = GroupAudioVideoEvents_audioEvents[GroupAudioVideoEvents_a];
                        TrackEventGroup GroupAudioVideoEvents_foundGroup = null;
                        bool GroupAudioVideoEvents_groupCreated = false;
                        int GroupAudioVideoEvents_videoCount = GroupAudioVideoEvents_videoEvents.Count;
                        // The loop runs backwards because matched video events are removed with
                        // RemoveAt; going forward would skip the element after each removal.
                        for (int GroupAudioVideoEvents_i = GroupAudioVideoEvents_videoCount - 1; GroupAudioVideoEvents_i >= 0; GroupAudioVideoEvents_i--)
                        {
                            TrackEvent GroupAudioVideoEvents_videoEvent = GroupAudioVideoEvents_videoEvents[GroupAudioVideoEvents_i];
                            bool GroupAudioVideoEvents_sameStart = GroupAudioVideoEvents_audioEvent.Start == GroupAudioVideoEvents_videoEvent.Start;
                            bool GroupAudioVideoEvents_sameEnd = GroupAudioVideoEvents_audioEvent.End == GroupAudioVideoEvents_videoEvent.End;
                            bool GroupAudioVideoEvents_sameMedia = GroupAudioVideoEvents_audioEvent.ActiveTake.Media == GroupAudioVideoEvents_videoEvent.ActiveTake.Media;

                            if (GroupAudioVideoEvents_sameStart && GroupAudioVideoEvents_sameEnd && GroupAudioVideoEvents_sameMedia)
                            {
                                // The group is created only on the first match, so an audio event
                                // without a match leaves no empty group, and the audio event is
                                // added exactly once.
                                if (!GroupAudioVideoEvents_groupCreated)
                                {
                                    GroupAudioVideoEvents_groupCreated = true;
                                    GroupAudioVideoEvents_foundGroup = new TrackEventGroup();
                                    GroupAudioVideoEvents_vegas.Project.TrackEventGroups.Add(GroupAudioVideoEvents_foundGroup);
                                    GroupAudioVideoEvents_foundGroup.Add(GroupAudioVideoEvents_audioEvent);
                                }
                                GroupAudioVideoEvents_foundGroup.Add(GroupAudioVideoEvents_videoEvent);
                                // Removing the matched video event means it can never join a
                                // second audio event's group.
                                GroupAudioVideoEvents_videoEvents.RemoveAt(GroupAudioVideoEvents_i);
                            }
                        }

                    }
                    catch (Exception GroupAudioVideoEvents_ex)
                    {
                        // A failure here skips only this audio event; the remaining audio events
                        // are still processed.
                        MessageBox.Show("Error grouping events: " + GroupAudioVideoEvents_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception GroupAudioVideoEvents_ex)
            {
                MessageBox.Show("An unexpected error occurred: " + GroupAudioVideoEvents_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Rejoins the pieces of a split event: the selected events on a track are merged into the
        /// first one when they are back to back, share one media, together cover exactly that
        /// media's length, and all play at rate 1.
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
                    // The work runs once for every selected event, so a track with several
                    // selected pieces is checked again after its first merge.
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

                            // The list is sorted in place. When sorting fails an empty list comes
                            // back, indexing it throws, and the catch below reports the error for
                            // this event.
                            List<TrackEvent> UnSplitEvents_sortedEvents = SortEventsByStartTime(UnSplitEvents_eventsOnSameTrack);

                            TrackEvent UnSplitEvents_firstEvent = UnSplitEvents_sortedEvents[0];
                            TrackEvent UnSplitEvents_lastEvent = UnSplitEvents_sortedEvents[UnSplitEvents_sortedEvents.Count - 1];

                            bool UnSplitEvents_miniCheck = AreEventsContiguous(UnSplitEvents_sortedEvents);
                            if (UnSplitEvents_miniCheck)
                            {
                                Media UnSplitEvents_mediaForComparison = UnSplitEvents_firstEvent.ActiveTake.Media;

                                bool UnSplitEvents_sameMedia = AreEventsSameMedia(UnSplitEvents_eventsOnSameTrack, UnSplitEvents_mediaForComparison);
                                // The pieces must add up exactly to the full media length.
                                // Example: pieces 0–2 s, 2–5 s and 5–9 s of a 9 s clip sum to 9 s
                                // and pass.
                                bool UnSplitEvents_sameLength = AreEventsSameLength(UnSplitEvents_eventsOnSameTrack, UnSplitEvents_mediaForComparison.Length);
                                bool UnSplitEvents_samePlaybackRate = AreEventsSamePlaybackRate(UnSplitEvents_eventsOnSameTrack);

                                if (UnSplitEvents_sameMedia && UnSplitEvents_sameLength && UnSplitEvents_samePlaybackRate)
                                {
                                    Timecode UnSplitEvents_splitPoint = UnSplitEvents_lastEvent.End;
                                    // The first event is stretched to the last event's end; with
                                    // the example above its length becomes 9 s before the other
                                    // pieces are removed.
                                    Timecode UnSplitEvents_capturedSplitPointLength = UnSplitEvents_splitPoint - UnSplitEvents_firstEvent.Start;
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
        /// Returns true when each event starts exactly where the previous one ends; an empty list
        /// or a single event counts as contiguous.
        /// </summary>
        internal static bool AreEventsContiguous(List<TrackEvent> UnSplitEvents_AreEventsContiguous_events)
        {
            try
            {
                for (int UnSplitEvents_AreEventsContiguous_i = 1; UnSplitEvents_AreEventsContiguous_i < UnSplitEvents_AreEventsContiguous_events.Count; UnSplitEvents_AreEventsContiguous_i++)
                {
                    if (UnSplitEvents_AreEventsContiguous_events[UnSplitEvents_AreEventsContiguous_i].Start != UnSplitEvents_AreEventsContiguous_events[UnSplitEvents_AreEventsContiguous_i - 1].End)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception UnSplitEvents_AreEventsContiguous_ex)
            {
                MessageBox.Show("Error checking event contiguity: " + UnSplitEvents_AreEventsContiguous_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Compares the summed event lengths to the media length using exact Timecode equality, so
        /// any rounding difference makes the check fail.
        /// </summary>
        internal static bool AreEventsSameLength(List<TrackEvent> UnSplitEvents_AreEventsSameLength_events, Timecode UnSplitEvents_AreEventsSameLength_mediaLength)
        {
            try
            {
                Timecode UnSplitEvents_AreEventsSameLength_totalLength = new Timecode(0.0);
                foreach (TrackEvent UnSplitEvents_AreEventsSameLength_evt in UnSplitEvents_AreEventsSameLength_events)
                {
                    UnSplitEvents_AreEventsSameLength_totalLength += UnSplitEvents_AreEventsSameLength_evt.Length;
                }
                return UnSplitEvents_AreEventsSameLength_totalLength == UnSplitEvents_AreEventsSameLength_mediaLength;
            }
            catch (Exception UnSplitEvents_AreEventsSameLength_ex)
            {
                MessageBox.Show("Error checking event length: " + UnSplitEvents_AreEventsSameLength_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        internal static bool AreEventsSameMedia(List<TrackEvent> UnSplitEvents_AreEventsSameMedia_events, Media UnSplitEvents_AreEventsSameMedia_media)
        {
            try
            {
                foreach (TrackEvent UnSplitEvents_AreEventsSameMedia_evt in UnSplitEvents_AreEventsSameMedia_events)
                {
                    if (UnSplitEvents_AreEventsSameMedia_evt.ActiveTake.Media != UnSplitEvents_AreEventsSameMedia_media)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception UnSplitEvents_AreEventsSameMedia_ex)
            {
                MessageBox.Show("Error checking event media: " + UnSplitEvents_AreEventsSameMedia_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Only a rate of exactly 1.0 passes; any reversed or speed-changed event blocks the merge.
        /// </summary>
        internal static bool AreEventsSamePlaybackRate(List<TrackEvent> UnSplitEvents_AreEventsSamePlaybackRate_events)
        {
            try
            {
                foreach (TrackEvent UnSplitEvents_AreEventsSamePlaybackRate_evt in UnSplitEvents_AreEventsSamePlaybackRate_events)
                {
                    if (UnSplitEvents_AreEventsSamePlaybackRate_evt.PlaybackRate != 1.0)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception UnSplitEvents_AreEventsSamePlaybackRate_ex)
            {
                MessageBox.Show("Error checking playback rate: " + UnSplitEvents_AreEventsSamePlaybackRate_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Sorts the given list in place and returns that same list, so the caller's list is
        /// reordered too.
        /// </summary>
        internal static List<TrackEvent> SortEventsByStartTime(List<TrackEvent> UnSplitEvents_SortEventsByStartTime_events)
        {
            List<TrackEvent> returnValue;
            try
            {
                UnSplitEvents_SortEventsByStartTime_events.Sort((UnSplitEvents_SortEventsByStartTime_a, UnSplitEvents_SortEventsByStartTime_b) => UnSplitEvents_SortEventsByStartTime_a.Start.CompareTo(UnSplitEvents_SortEventsByStartTime_b.Start));
                returnValue = UnSplitEvents_SortEventsByStartTime_events;
            }
            catch (Exception UnSplitEvents_SortEventsByStartTime_ex)
            {
                MessageBox.Show("Error sorting events: " + UnSplitEvents_SortEventsByStartTime_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                returnValue = new List<TrackEvent>();
            }
            return returnValue;
        }

        /// <summary>
        /// Changes the bypass state of every effect on the selected audio events inside a single
        /// undo step.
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

        internal static void BypassAudioFX(AudioEvent BypassAudioEffects_BypassAudioFX_audioEvent)
        {
            // Bypass is flipped, not set, so a mixed chain stays mixed and running this twice
            // restores the original state.
            foreach (Effect BypassAudioEffects_BypassAudioFX_effect in BypassAudioEffects_BypassAudioFX_audioEvent.Effects)
                BypassAudioEffects_BypassAudioFX_effect.Bypass = !BypassAudioEffects_BypassAudioFX_effect.Bypass;
        }

        /// <summary>
        /// Removes every effect from the selected audio events inside one undo step, so a single
        /// undo restores them all.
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

        internal static void ClearAudioFX(AudioEvent RemoveAudioEffects_ClearAudioFX_audioEvent)
        {
            RemoveAudioEffects_ClearAudioFX_audioEvent.Effects.Clear();
        }
    }
}
