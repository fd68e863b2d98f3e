/*
 * Handles the tool buttons of the minitools panel. Most click handlers open a named UndoBlock,
 * call one helper that edits the project through the form's vegas field, and then call
 * vegas.UpdateUI so the timeline shows the change. Some handlers wrap each step in its own
 * try/catch and return early after a failure, so later steps such as the UI refresh are skipped.
 * The rest of the file holds shared helpers: track and event filters, deletion passes that collect
 * items before removing them, envelope point setters, and a loop-count dialog. It also holds
 * playback-rate clamping with optional length recalculation, and a routine that parks later events
 * an hour away while a selected event is stretched, then moves them back by the change in length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;


namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        // --- Add markers at the start of each selected event ---
        private void AddMarkersToEventStart(Vegas vegas)
        {
            // Adds one marker at the start of every selected event on every track.
            // GetSelectedEvents is used only to decide whether there is anything to do; the
            // markers come from a fresh scan of all tracks. Any exception from the host ends up in
            // the error message box below instead of propagating.
            try
            {
                var selectedEvents = GetSelectedEvents(vegas);
                if (selectedEvents == null || selectedEvents.Count == 0)
                {
                    MessageBox.Show("No selected events found.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // To avoid duplicate markers at the same position:
                HashSet<Timecode> existingMarkerPositions = new HashSet<Timecode>();
                // Seeding the set with the positions of existing markers means an event start that
                // already has a marker is skipped; only equal Timecode positions count as
                // duplicates, so a marker at any other position does not block a new one.
                foreach (Marker m in vegas.Project.Markers)
                {
                    existingMarkerPositions.Add(m.Position);
                }

                foreach (Track t in vegas.Project.Tracks)
                {
                    foreach (TrackEvent ev in t.Events)
                    {
                        if (ev.Selected)
                        {
                            Timecode startTC = ev.Start;
                            // Adding startTC to the set right after creating the marker keeps two
                            // selected events that begin at the same time, for example a video and
                            // an audio event both at 5 s, from producing two markers.
                            if (!existingMarkerPositions.Contains(startTC))
                            {
                                Marker newMarker = new Marker(startTC);
                                vegas.Project.Markers.Add(newMarker);
                                existingMarkerPositions.Add(startTC);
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

        // --- 1) Add Gaps ---
        private void addGap_Click(object sender, EventArgs e)
        {
            // Everything AddGapsToTracks changes is recorded under this one undo entry. The early
            // return on failure still leaves the using block, so the UndoBlock is disposed and any
            // edits made before the exception stay in that entry.
            using (UndoBlock undo = new UndoBlock("Add Gaps Between Events"))
            {
                try
                {
                    AddGapsToTracks(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error adding gaps: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The refresh has its own try so a refresh error gets its own message and is not
                // reported as a failure to add gaps.
                try
                {
                    vegas.UpdateUI();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error updating UI: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        // --- 2) Trim Head / Tails ---
        private void trimHeadTails_Click(object sender, EventArgs e)
        {
            // Same pattern as Add Gaps: a trim failure returns before the refresh, and the using
            // statement still closes the UndoBlock.
            using (UndoBlock undo = new UndoBlock("Trim Head / Tails"))
            {
                try
                {
                    TrimSelectedEvents(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error trimming events: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try
                {
                    vegas.UpdateUI();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error updating UI: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        // --- 3) Freeze Frame & Extend ---
        private void freezeFrame_Click(object sender, EventArgs e)
        {
            // Steps run in a fixed order: freeze the last frame, ask whether to extend, optionally
            // extend, then refresh. A failure at any step shows its own message and returns, so
            // every later step, including the refresh, is skipped.
            using (UndoBlock undo = new UndoBlock("Freeze Frame and Extend Events"))
            {
                try
                {
                    FreezeLastFrame(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error freezing the last frame: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // result is declared outside the try so the Yes check below can read it; if
                // showing the dialog throws, the method returns before that check.
                DialogResult result;
                try
                {
                    result = MessageBox.Show("Do You Want To Extend Event Upto Next Event?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error displaying confirmation dialog: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Only an explicit Yes extends the events; No keeps the frozen events at their
                // current length and goes straight to the refresh.
                if (result == DialogResult.Yes)
                {
                    try
                    {
                        ExtendEventsToNextEvent(vegas);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error extending events: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                try
                {
                    vegas.UpdateUI();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error updating UI: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        // --- 4) Freeze Unfreeze ---
        private void freezeUnfreeze_Click(object sender, EventArgs e)
        {
            // This handler has no try/catch, so an exception from ToggleFreezeFrame or UpdateUI
            // propagates out of the click handler once the UndoBlock is disposed.
            using (UndoBlock undo = new UndoBlock("Freeze Unfreeze Frame"))
            {
                ToggleFreezeFrame(vegas);
                vegas.UpdateUI();
            }
        }

        // --- Helper: AddPointSafe ---
        private void AddPointSafe(Envelope env, Timecode time, double value)
        {
            // Updates an existing point at exactly this time instead of adding a second one, and
            // forces a linear curve in both branches. Example: a point already at 2 s with value
            // 0.5 becomes 0.8 when called with 2 s and 0.8, and the point count stays the same.
            var p = env.Points.GetPointAtX(time);
            if (p != null)
            {
                p.Y = value;
                p.Curve = CurveType.Linear;
            }
            else
            {
                EnvelopePoint newp = new EnvelopePoint(time, value, CurveType.Linear);
                env.Points.Add(newp);
            }
        }

        /// <summary>
        /// Same find-or-add logic as AddPointSafe, but an existing point keeps its curve type. A
        /// new point uses the EnvelopePoint constructor without a curve argument, so it gets that
        /// constructor's default curve.
        /// </summary>
        private void AddVelocityPoint(Envelope VelEnv, Timecode PointLoc, double PointSpeed)
        {
            EnvelopePoint VelPoint = VelEnv.Points.GetPointAtX(PointLoc);
            if (VelPoint == null)
            {
                VelPoint = new EnvelopePoint(PointLoc, PointSpeed);
                VelEnv.Points.Add(VelPoint);
            }
            else
            {
                VelPoint.Y = PointSpeed;
            }
        }

        // --- 5) Alone 1 ---
        private void grpEvents_Click(object sender, EventArgs e)
        {
            // The handlers from here down use the minimal pattern: one helper call and a refresh
            // inside a named UndoBlock, with no local error handling, so any exception not handled
            // inside the helper propagates out of the handler.
            using (UndoBlock undo = new UndoBlock("Group A/V Events"))
            {
                GroupAudioVideoEvents(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 6) Alone 4 ---
        private void removeExtraSplits_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Remove Extra Splits"))
            {
                UnSplitEvents(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 7) Audio FX Bypass ---
        private void bypassAudioFX_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Bypass Audio Effects"))
            {
                BypassAudioEffects(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 8) Audio FX Remove ---
        private void removeAudioFX_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Remove Audio Effects"))
            {
                RemoveAudioEffects(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 9) OFX Keys Distribute ---
        private void ofxKeysD_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("OFX Keys Distribute"))
            {
                DistributeOfxKeyframes(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 10) OFX Keys Loop ---
        private void ofxKeysL_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("OFX Keys Loop"))
            {
                LoopKeyframes(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 11) Set OFX Key ---
        private void setOFXkey_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Set OFX Key"))
            {
                MoveLastKeyframesToEventEnd(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 12) Swap OFX ---
        private void swapOFX_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Swap OFX Keys"))
            {
                SwapTwoKeyframesOnEvent(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 13) Video FX Bypass ---
        private void bypassVFX_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Bypass Video Effects"))
            {
                BypassVideoEffects(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 14) Video FX Remove ---
        private void remVFX_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Remove Video Effects"))
            {
                RemoveVideoEffects(vegas);
                vegas.UpdateUI();
            }
        }

        /// <summary>
        /// Shows a small modal dialog asking for a loop count. It returns the chosen value, or null
        /// when the dialog is closed any other way than OK, for example with the title-bar close
        /// button.
        /// </summary>
        private int? PromptLoopCount(string title = "Loop Count")
        {
            using (Form prompt = new Form())
            {
                prompt.Text = title;
                prompt.FormBorderStyle = FormBorderStyle.FixedDialog;
                prompt.StartPosition = FormStartPosition.CenterScreen;
                prompt.Width = 200;
                prompt.Height = 140;

                // Add properties to control the form
                prompt.MinimizeBox = false;
                prompt.MaximizeBox = false;
                prompt.ShowInTaskbar = false; // Optional: Hide from taskbar

                Label lblLoop = new Label() { Text = "Number of Loops:", Left = 10, Top = 10, Width = 160 };
                // The spinner limits input to 1 through 100 and starts at 3, so a non-null result
                // from this method is always in that range.
                NumericUpDown numLoop = new NumericUpDown()
                {
                    Minimum = 1,
                    Maximum = 100,
                    Value = 3,
                    Left = 50,
                    Top = 35,
                    Width = 80,
                    TextAlign = HorizontalAlignment.Center
                };
                // Setting DialogResult on the button makes a click close the dialog with OK, and
                // AcceptButton below lets Enter do the same.
                Button btnOK = new Button() { Text = "OK", Width = 80, Left = 50, Top = 70, DialogResult = DialogResult.OK };

                prompt.Controls.Add(lblLoop);
                prompt.Controls.Add(numLoop);
                prompt.Controls.Add(btnOK);
                prompt.AcceptButton = btnOK;

                // ShowDialog blocks until the dialog closes; the spinner value is read here,
                // before the using statement disposes the form and its controls.
                return prompt.ShowDialog() == DialogResult.OK ? (int?)numLoop.Value : null;
            }
        }


        // --- 15) rep Events ---
        private void repEvents_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Repeat Events"))
            {
                RepeatEvents(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 16) Shuffle IMG ---
        private void shuffleIMG_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Shuffle Events"))
            {
                ShuffleSelectedEventGroups(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 17) Delete Empty Tracks ---
        private void deleteEmptyTracks_Click(object sender, EventArgs e)
        {
            // DeleteEmptyTracks runs first and itself ends with an audio-track pass. If it throws,
            // this RemoveEmptyAudioTracks call is skipped, and the refresh is skipped if either
            // step throws.
            using (UndoBlock undo = new UndoBlock("Delete Empty and Audio Tracks"))
            {
                try
                {
                    DeleteEmptyTracks(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error deleting empty tracks: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try
                {
                    RemoveEmptyAudioTracks(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error removing empty audio tracks: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try
                {
                    vegas.UpdateUI();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error updating UI: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }


        // --- 18) Delete Muted Events ---
        private void deleteMEvents_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Delete Muted Events"))
            {
                DeleteMutedEvents(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 19) Delete Hidden Events ---
        private void deleteHEvents_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Delete Hidden Events"))
            {
                DeleteHiddenEvents(vegas);
                vegas.UpdateUI();
            }
        }

        // --- Delete Audio Events ---
        private void deleteEAudio_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Delete Audio Events"))
            {
                DeleteSelectedAudioEvents(vegas);
                vegas.UpdateUI();
            }
        }

        // --- 20) Delete Events By Length ---
        private void deleteELength_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Delete Events By Length"))
            {
                DeleteEventsShorterThanLimit(vegas);
                vegas.UpdateUI();
            }
        }

        private void delMuteTracks_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Delete Mute Tracks"))
            {
                DeleteMuteTracks(vegas);
                vegas.UpdateUI();
            }
        }

        private void smartTracks_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Smart Tracks Condense"))
            {
                SmartCondenseTracks(vegas);
                vegas.UpdateUI();
            }
        }

        /// <summary>
        /// Removes tracks with no events, keeping adjustment tracks and video tracks that are
        /// compositing parents or children. Tracks are collected first and removed afterwards,
        /// because removing from vegas.Project.Tracks inside the foreach would change the
        /// collection while it is being enumerated.
        /// </summary>
        private void DeleteEmptyTracks(Vegas vegas)
        {
            List<Track> tracksToRemove = new List<Track>();

            foreach (Track track in vegas.Project.Tracks)
            {
                if (!IsAdjustmentTrack(track) &&
                    track.Events.Count == 0)
                {

                    // If it's a VideoTrack and is part of compositing, skip it
                    if (track.IsVideo())
                    {
                        // The cast relies on the IsVideo check above. Compositing parents and
                        // children are kept even when they are empty.
                        VideoTrack vt = (VideoTrack)track;
                        if (vt.IsCompositingParent || vt.IsCompositingChild)
                        {
                            continue;
                        }
                    }

                    if (IsAdjustmentTrack(track))
                    {
                        continue;
                    }

                    tracksToRemove.Add(track);
                }
            }

            foreach (var tr in tracksToRemove)
            {
                vegas.Project.Tracks.Remove(tr);
            }

            // Then we also remove audio tracks that ended empty:
            RemoveEmptyAudioTracks(vegas);
        }

        /// <summary>
        /// The first pass only counts muted events across all tracks; with a count of 0 the method
        /// returns before any removal pass.
        /// </summary>
        private void DeleteMutedEvents(Vegas vegas)
        {
            try
            {
                int totalEvents = 0;
                foreach (Track track in vegas.Project.Tracks)
                {
                    foreach (TrackEvent trackEvent in track.Events)
                    {
                        if (trackEvent.Mute)
                        {
                            totalEvents++;
                        }
                    }
                }

                if (totalEvents == 0)
                {

                    return;
                }

                double progressStep = 100.0 / totalEvents;
                int deletedEvents = 0;

                foreach (Track track in vegas.Project.Tracks)
                {
                    // Muted events are copied to a per-track list before removal so track.Events
                    // is not modified while it is being enumerated.
                    List<TrackEvent> mutedEvents = new List<TrackEvent>();

                    foreach (TrackEvent evt in track.Events)
                    {
                        if (evt.Mute)
                        {
                            mutedEvents.Add(evt);
                        }
                    }

                    foreach (TrackEvent evt in mutedEvents)
                    {
                        // A failure on one event shows a message and the loop continues with the
                        // remaining muted events. The outer catch handles errors raised while
                        // scanning the tracks.
                        try
                        {
                            track.Events.Remove(evt);
                            deletedEvents++;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show($"Error deleting muted event: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while deleting muted events: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes every selected event on every track, collecting each track's selection before
        /// removing it for the same enumeration reason as the other deletion passes. With nothing
        /// selected, the project is left unchanged.
        /// </summary>
        private void DeleteSelectedEvents(Vegas vegas)
        {
            // Selected events may be spread across multiple tracks.

            foreach (Track track in vegas.Project.Tracks)
            {
                List<TrackEvent> eventsToDelete = new List<TrackEvent>();

                // Gather *this track's* selected events
                foreach (TrackEvent evt in track.Events)
                {
                    if (evt.Selected)
                    {
                        eventsToDelete.Add(evt);
                    }
                }

                // Remove them from the track
                foreach (TrackEvent evt in eventsToDelete)
                {
                    track.Events.Remove(evt);
                }
            }
        }

        /// <summary>
        /// Flattens the events of the given tracks into one list, ordered by track and then by
        /// event. It does not check media type, so it returns whatever events the supplied tracks
        /// hold.
        /// </summary>
        private List<TrackEvent> GetAllVideoEvents(List<Track> videoTracks)
        {
            List<TrackEvent> videoEvents = new List<TrackEvent>();

            foreach (Track track in videoTracks)
            {
                foreach (TrackEvent evt in track.Events)
                {
                    videoEvents.Add(evt);
                }
            }
            return videoEvents;
        }

        /// <summary>
        /// The as-cast makes any Track that is not a VideoTrack yield false instead of throwing.
        /// </summary>
        private bool IsAdjustmentBarrier(Track t)
        {
            VideoTrack vt = t as VideoTrack;
            return (vt != null && vt.IsAdjustmentTrack);
        }

        /// <summary>
        /// Checks IsVideo before casting to VideoTrack, so audio tracks return false without
        /// reaching the cast.
        /// </summary>
        private bool IsAdjustmentTrack(Track track)
        {
            return track.IsVideo() && ((VideoTrack)track).IsAdjustmentTrack;
        }

        /// <summary>
        /// A track counts as clean only when it is neither muted nor soloed and has no track
        /// effects. A video track must also not be an adjustment or compositing track, and must use
        /// full composite level with SrcAlpha mode. An audio track must have volume 1. The
        /// tolerances absorb float rounding: a level of 0.99995 still counts as 1, while 0.999 does
        /// not.
        /// </summary>
        private bool IsClean(Track t)
        {
            if (t.Mute || t.Solo) return false;
            if (t.Effects.Count > 0) return false;

            VideoTrack vt = t as VideoTrack;
            if (vt != null)
            {
                if (vt.IsAdjustmentTrack) return false;
                if (vt.IsCompositingParent || vt.IsCompositingChild) return false;
                if (Math.Abs(vt.CompositeLevel - 1f) > 0.0001f) return false;
                if (vt.CompositeMode != CompositeMode.SrcAlpha) return false;
            }

            AudioTrack at = t as AudioTrack;
            if (at != null)
            {
                if (Math.Abs(at.Volume - 1.0) > 0.0001) return false;
            }
            return true;
        }

        /// <summary>
        /// selectedTracks is read only when processFullProject is false, so it may be null for a
        /// full-project run but must be non-null otherwise.
        /// </summary>
        private void MuteHiddenEvents(Vegas vegas, bool processFullProject, List<Track> selectedTracks)
        {
            try
            {
                // 1) Collect video tracks
                List<Track> allVideoTracks = new List<Track>();
                foreach (Track track in vegas.Project.Tracks)
                {
                    if (track.MediaType == MediaType.Video)
                    {
                        allVideoTracks.Add(track);
                    }
                }

                // 2) Filter down to the tracks we actually process (full project or selected)
                List<Track> tracksToProcess = new List<Track>();
                foreach (Track track in allVideoTracks)
                {
                    if (processFullProject || selectedTracks.Contains(track))
                    {
                        tracksToProcess.Add(track);
                    }
                }

                // 3) Collect events from those tracks
                List<TrackEvent> tracksToProcessEvents = GetAllVideoEvents(tracksToProcess);

                // 4) Collect events from the entire video track set
                List<TrackEvent> allVideoTrackEvents = GetAllVideoEvents(allVideoTracks);

                // 5) For each event in the "process" list, mute every event
                //    on a lower video track that it covers.
                foreach (TrackEvent evtA in tracksToProcessEvents)
                {
                    // Every processed event is compared with every video event in the project, so
                    // the work grows with the product of the two counts. evtB may sit on a track
                    // that was not selected, so events on selected tracks can mute events on
                    // unselected tracks with higher indexes.
                    foreach (TrackEvent evtB in allVideoTrackEvents)
                    {
                        if (evtB == evtA) continue; // skip comparing with itself

                        if (IsCoveredBy(evtA, evtB))
                        {
                            int trackAIndex = evtA.Track.Index;
                            int trackBIndex = evtB.Track.Index;

                            // Only evtB on a track with a larger index than evtA's track is muted.
                            // For example, an event on track 0 paired by IsCoveredBy with an event
                            // on track 2 mutes the track-2 event, while the reverse pair changes
                            // nothing.
                            if (trackAIndex < trackBIndex)
                            {
                                // Skip muting audio events
                                if (evtB.MediaType == MediaType.Audio)
                                {
                                    continue;
                                }

                                evtB.Mute = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only audio tracks with zero events are removed, and video tracks are not touched here.
        /// The tracks are listed first and removed afterwards so the track collection is not
        /// changed during enumeration.
        /// </summary>
        private void RemoveEmptyAudioTracks(Vegas vegas)
        {
            List<AudioTrack> tracksToRemove = new List<AudioTrack>();

            foreach (Track track in vegas.Project.Tracks)
            {
                if (track.IsAudio() && track.Events.Count == 0)
                {
                    tracksToRemove.Add((AudioTrack)track);
                }
            }

            foreach (AudioTrack tr in tracksToRemove)
            {
                vegas.Project.Tracks.Remove(tr);
            }
        }

        //GROUP 6
        private void batchRename_Click(object sender, EventArgs e)
        {
            // Unlike most handlers, this one and cleanUnusedMedia_Click open no UndoBlock and do
            // not refresh the UI here.
            BatchRenameEvents(vegas);

        }

        private void cleanUnusedMedia_Click(object sender, EventArgs e)
        {
            CleanUnusedMedia(vegas);
        }

        private void collectMedia_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Collect Project Media"))
            {
                CollectProjectMedia(vegas);
                vegas.UpdateUI();
            }
        }

        private void mostlyUsed_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Open Nested Projects"))
            {
                ManageMostlyUsedFiles(vegas);
                vegas.UpdateUI();
            }
        }

        public void openNested_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Close Gaps In Grouped Events"))
            {
                OpenNestedProjects(vegas);
                vegas.UpdateUI();
            }
        }

        private void projInfo_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Project Info"))
            {
                ShowProjectInfo(vegas);
                vegas.UpdateUI();
            }
        }

        private void resizeImagesBtn_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Optimize Images"))
            {
                OptimizeImages(vegas);
                vegas.UpdateUI();
            }
        }

        private void speedLength_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Change Speed or Length"))
            {
                ShowSpeedLengthDialog(vegas);
                vegas.UpdateUI();
            }
        }

        // This is where we apply the actual rate to the TrackEvent
        private void ApplyRate(TrackEvent ev, double val, bool multiply)
        {
            // Derives the new rate from the current one, either by multiplying (val 1.5 turns 2.0
            // into 3.0) or by adding (val -0.5 turns 2.0 into 1.5). The result is clamped before
            // being handed on, so the length logic only ever sees the clamped rate.
            double oldRate = ev.PlaybackRate;
            double newRate = multiply ? (oldRate * val) : (oldRate + val);

            // Clamping example: 3.0 multiplied by 2 gives 6.0, stored as 4.0; 0.5 plus -1.0 gives
            // -0.5, stored as 0.05. This also keeps the later division by newRate away from zero.
            if (newRate > 4.0) newRate = 4.0;
            if (newRate < 0.05) newRate = 0.05;

            HandleRateAndLength(ev, oldRate, newRate);
        }


        /// <summary>
        /// Counts tracks whose MediaType equals the given type; a project with no tracks gives 0.
        /// </summary>
        private int CountTracksByMediaType(Vegas vegas, MediaType mediaType)
        {
            int count = 0;
            foreach (Track track in vegas.Project.Tracks)
            {
                if (track.MediaType == mediaType)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Builds a fixed 250 by 30 button and attaches the handler; the caller must still add the
        /// button to a container for it to appear.
        /// </summary>
        private Button CreateButton(string text, EventHandler onClick)
        {
            Button button = new Button
            {
                Text = text,
                Width = 250,
                Height = 30
            };
            button.Click += onClick;
            return button;
        }

        /// <summary>
        /// Shortens names longer than 100 characters to the first 30 characters, three dots and the
        /// last 8, so a 120-character name becomes 41 characters. Names of 100 characters or fewer
        /// are returned unchanged.
        /// </summary>
        private string GetModifiedFileName(string originalFileName)
        {
            try
            {
                // A null or empty name throws inside the try and is caught below: the user sees
                // the message and the same null or empty value is returned.
                if (string.IsNullOrEmpty(originalFileName))
                {
                    throw new ArgumentException("File name cannot be null or empty.", nameof(originalFileName));
                }

                // Substring runs only for names over 100 characters, so in that branch the two
                // parts are always 30 and 8 characters long.
                int firstPartLength = Math.Min(30, originalFileName.Length);
                int lastPartLength = Math.Min(8, originalFileName.Length);

                if (originalFileName.Length > 100)
                {
                    string firstPart = originalFileName.Substring(0, firstPartLength);
                    string lastPart = originalFileName.Substring(originalFileName.Length - lastPartLength, lastPartLength);

                    return firstPart + "..." + lastPart;
                }
                else
                {
                    return originalFileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error modifying file name: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return originalFileName;
            }
        }

        /// <summary>
        /// Returns the first stream whose MediaType is Video, or null when the media has none, for
        /// example an audio-only file.
        /// </summary>
        private VideoStream GetVideoStream(Media media)
        {
            foreach (MediaStream stream in media.Streams)
                if (stream.MediaType == MediaType.Video)
                    return (VideoStream)stream;
            return null;
        }

        private VideoStream GetVideoStream(TrackEvent evnt)
        {
            // Returns null for a null event or an event without an active take; otherwise it asks
            // the media for its video stream at index 0.
            if (evnt == null || evnt.ActiveTake == null)
                return null;

            Media media = evnt.ActiveTake.Media;
            return media.GetVideoStreamByIndex(0);
        }

        // Called per event after computing newRate
        private void HandleRateAndLength(TrackEvent ev, double oldRate, double newRate)
        {
            // The rate is changed first. Whether the length changes as well depends on
            // setEventLengthCheckBox and resetOffsetCheckBox at the moment of the call.
            ev.AdjustPlaybackRate(newRate, true);

            // If user wants to also resize event
            if (setEventLengthCheckBox.Checked && ev.ActiveTake != null)
            {
                // With offset reset, the event is sized to play the whole source at the new rate:
                // a 10,000 ms media file at rate 2.0 gives a 5,000 ms event.
                if (resetOffsetCheckBox.Checked)
                {
                    // Offsets to zero to get the full source length
                    ev.ActiveTake.Offset = Timecode.FromMilliseconds(0);

                    long newLengthMs = (long)(ev.ActiveTake.Media.Length.ToMilliseconds() / newRate);
                    ev.Length = Timecode.FromMilliseconds(newLengthMs);
                }
                else
                {
                    // Adjust the event’s current length based on the rate change
                    double lengthScale = oldRate / newRate;
                    // Without the reset, the current length is scaled by oldRate / newRate: an
                    // 8,000 ms event going from rate 1.0 to 2.0 becomes 4,000 ms, so the same
                    // source span still fits.
                    ev.Length = Timecode.FromMilliseconds((long)(ev.Length.ToMilliseconds() * lengthScale));
                }
            }
        }

        /// <summary>
        /// Expects the extension with its leading dot. Matching ignores case because of ToLower, so
        /// ".JPG" matches but "jpg" does not.
        /// </summary>
        private bool IsImageFile(string fileExtension)
        {
            string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };
            return Array.IndexOf(imageExtensions, fileExtension.ToLower()) != -1;
        }

        // Helper: Runs a repeated stretch + loop on each selected event
        // in ascending Start order, then shifts subsequent events as needed.
        private void RunUnifiedProcess(Action<TrackEvent> action)
        {
            // Works track by track on the form's vegas field. The action runs once per selected
            // event, and only events on the same track as that event are moved.
            foreach (Track track in vegas.Project.Tracks)
            {
                // 1) Gather selected events
                List<TrackEvent> selectedEvents = new List<TrackEvent>();
                foreach (TrackEvent te in track.Events)
                {
                    if (te.Selected)
                        selectedEvents.Add(te);
                }
                // Sort ascending by Start
                selectedEvents.Sort((a, b) => a.Start.CompareTo(b.Start));

                // Because the events are processed in ascending Start order, each later selected
                // event's End is read after earlier stretches have already moved it.
                foreach (TrackEvent ev in selectedEvents)
                {
                    // End of this selected event
                    Timecode oldEnd = ev.End;

                    // Gather subsequent events for shifting
                    List<TrackEvent> subsequentEvents = new List<TrackEvent>();
                    foreach (TrackEvent other in track.Events)
                    {
                        // The 2 ms tolerance means that when oldEnd is 10.000 s, an event starting
                        // at 9.999 s is still moved. Earlier selected events start before this
                        // point and stay put.
                        if (other != ev && other.Start >= oldEnd - Timecode.FromMilliseconds(2))
                        {
                            subsequentEvents.Add(other);
                        }
                    }

                    // Shift them out by 60 minutes (arbitrary offset to avoid overlap)
                    Timecode tmpOffset = Timecode.FromMilliseconds(60 * 60 * 1000);
                    // Parking the following events an hour later gives the action room to lengthen
                    // ev without running into them; the room is 60 minutes, so growth beyond that
                    // reaches the parked events.
                    foreach (var nxt in subsequentEvents)
                    {
                        nxt.Start += tmpOffset;
                    }

                    // Apply the user’s stretch/loop action
                    action(ev);

                    // Now measure how long the event is
                    Timecode newEnd = ev.End;
                    // offsetNeeded is negative when the action shortens the event, which pulls the
                    // following events earlier. Example: with oldEnd 10 s and newEnd 15 s, a
                    // following event at 10 s sits at 3,610 s during the action and ends at 15 s.
                    Timecode offsetNeeded = newEnd - oldEnd;

                    // Shift those subsequent events so they adjust by offsetNeeded
                    foreach (var nxt in subsequentEvents)
                    {
                        nxt.Start -= tmpOffset;   // revert the big 60-min jump
                        nxt.Start += offsetNeeded;
                    }
                }
            }

            // The host UI is refreshed once, after every track has been processed.
            vegas.UpdateUI();
        }

    }
}
