/*
 * Button handlers for a VEGAS panel each open one named UndoBlock, so the project changes a
 * command makes form a single undo step. Inside it they call project operations in a fixed order
 * and then refresh the interface with vegas.UpdateUI. Several commands act through event
 * selection: one call selects or moves the selection and the next acts on whatever is selected at
 * that moment, so the order of calls matters. Helpers here gather selected events by walking every
 * track, move the selection to a neighbouring track, nudge event lengths and pad typed timecodes.
 * Two small modal dialogs are built in code and return the user's choice as a string, or null on
 * cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using ScriptPortal.Vegas;
using Region = ScriptPortal.Vegas.Region;
namespace VEGASMinitools {
    public partial class VEGASMinitoolsForm : UserControl {

        #region before/after (mute detection)
        /// <summary>
        /// Runs five steps in sequence, each in its own try block. The first failure shows a
        /// message naming that step and returns, so no later step runs on a half-finished result.
        /// The return still leaves the using block, so the UndoBlock is disposed and the steps
        /// already done stay in one undo entry. A failure in the final UpdateUI only shows its
        /// message, since nothing follows it.
        /// </summary>
        private void detectBlank_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Detect Blank Spaces")) {
                try {
                    SelectAllEvents(vegas);
                }
                catch (Exception ex) {
                    MessageBox.Show("Error selecting all events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try {
                    AddRegionsOnSelectedEvents(vegas);
                }
                catch (Exception ex) {
                    MessageBox.Show("Error adding regions on selected events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try {
                    InvertRegions(vegas);
                }
                catch (Exception ex) {
                    MessageBox.Show("Error detecting empty spaces: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try {
                    DeselectEvents(vegas);
                }
                catch (Exception ex) {
                    MessageBox.Show("Error deselecting events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try {
                    vegas.UpdateUI();
                }
                catch (Exception ex) {
                    MessageBox.Show("Error updating UI: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #endregion before/after (mute detection)

        #region find offline events

        /// <summary>
        /// Returns true only when the event has an active take with media and a non-empty media
        /// path that File.Exists does not find. A null event, take or media, or an empty path,
        /// counts as not offline. File.Exists also returns false for paths it cannot check, such as
        /// ones the process may not read, so such events are reported offline as well.
        /// </summary>
        private bool IsEventOffline(TrackEvent trackEvent) {
            if (trackEvent == null || trackEvent.ActiveTake == null || trackEvent.ActiveTake.Media == null) return false;
            string mediaPath = trackEvent.ActiveTake.MediaPath;
            if (string.IsNullOrEmpty(mediaPath)) return false;

            // Static check: If file doesn't exist, it's definitively offline
            return !System.IO.File.Exists(mediaPath);
        }

        /// <summary>
        /// Replaces the current selection with exactly the offline events: every event on every
        /// track is either selected or deselected, so nothing from an earlier selection survives.
        /// When none are offline, all events end up deselected and the info message appears after
        /// the UI refresh.
        /// </summary>
        private void findOffline_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Find Offline Events")) {
                try {
                    bool found = false;
                    foreach (Track track in vegas.Project.Tracks) {
                        foreach (TrackEvent trackEvent in track.Events) {
                            if (IsEventOffline(trackEvent)) {
                                trackEvent.Selected = true;
                                found = true;
                            } else {
                                trackEvent.Selected = false;
                            }
                        }
                    }
                    vegas.UpdateUI();
                    if (!found) {
                        MessageBox.Show("No offline events found on the timeline.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex) {
                    MessageBox.Show("Error finding offline events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #endregion find offline events

        /// <summary>
        /// Selects all events, then clears every region in the project, including ones the user
        /// made, before DetectLoopedEvents runs, so any regions present afterwards were added by
        /// that step. As in the blank-space command, each failing step shows a message and returns
        /// early.
        /// </summary>
        private void detectLoops_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Detect Loops")) {

                try {
                    SelectAllEvents(vegas);
                }
                catch (Exception ex) {
                    MessageBox.Show("Error selecting all events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try {
                    vegas.Project.Regions.Clear();
                }
                catch (Exception ex) {
                    MessageBox.Show("Error clearing regions: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try {
                    vegas.UpdateUI();
                }
                catch (Exception ex) {
                    MessageBox.Show("Error updating UI: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try {
                    DetectLoopedEvents(vegas);
                }
                catch (Exception ex) {
                    MessageBox.Show("Error detecting loop events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try {
                    vegas.UpdateUI();
                }
                catch (Exception ex) {
                    MessageBox.Show("Error updating UI: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #region Add overlay transition
        /// <summary>
        /// CopyEventInRegions runs only when AddRegionsAtJoints returns true; the UI is refreshed
        /// in both cases.
        /// </summary>
        private void addOverlayTransition_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Add Overlay Transition")) {
                if (AddRegionsAtJoints(vegas))
                    CopyEventInRegions(vegas);
                vegas.UpdateUI();
            }
        }
        #endregion Add overlay transition

        #region Add crossfade
        private void crossfade_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Add Crossfade")) {
                AddCrossfade(vegas);
                vegas.UpdateUI();
            }
        }
        #endregion Add crossfade

        #region Transition to Crossfade

        private void trans2crossfade_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Transition To Crossfade")) {
                RemoveSelectedTransitions(vegas);
                vegas.UpdateUI();
            }
        }
        #endregion Transition to Crossfade

        #region copy nearest event
        private void copyNearestEvent_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Copy Nearest Event")) {
                CopyNearestEvent(vegas);
                vegas.UpdateUI();
            }
        }
        #endregion copy nearest event

        #region Remove audio stream

        private void removeAudioStream_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Remove Audio Stream")) {
                RemoveAudioStream(vegas);
                vegas.UpdateUI();
            }
        }
        #endregion Remove audio stream

        #region organize events
        private void muteHiddenEvents_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Mute Hidden Events")) {
                // processFullProject and selectedTracks are passed through unchanged; this handler
                // reads both fields but does not set them.
                MuteHiddenEvents(vegas, processFullProject, selectedTracks);
                vegas.UpdateUI();
            }
        }

        private void extendEventToE_Click(object sender, EventArgs e) {
            using (UndoBlock undo = new UndoBlock("Extend Events To Next Event")) {
                ExtendSelectedEvents(vegas);
                vegas.UpdateUI();
            }
        }
        #endregion organize events


        /// <summary>
        /// Adds one marker per event, secondsValue into the event from its start when isStart is
        /// true, or back from its end otherwise. Example: an event from 10 s to 20 s with
        /// secondsValue 2 gets a marker at 12 s (start) or 18 s (end). When IsValidValue rejects
        /// the value, no markers are added at all. The offset is not clamped, so a value longer
        /// than the event puts the marker outside it.
        /// </summary>
        private void AddMarkersAt(List<TrackEvent> selectedEvents, Vegas vegas, double secondsValue, bool isStart) {
            foreach (TrackEvent trackEvent in selectedEvents) {
                if (!IsValidValue(secondsValue)) continue;

                Timecode markerTimecode = isStart
                    ? trackEvent.Start + Timecode.FromSeconds(secondsValue)
                    : trackEvent.End - Timecode.FromSeconds(secondsValue);

                Marker marker = new Marker(markerTimecode);
                vegas.Project.Markers.Add(marker);
            }
        }

        #region local copy event

        /// <summary>
        /// Adds a new video track and a new audio track, then copies every selected event to the
        /// start position of every region: video copies go onto the new video track, audio copies
        /// onto the new audio track. Example: 3 regions and 2 selected events give 6 copies. The
        /// dialog at the end then decides whether the copies are fitted to their regions.
        /// </summary>
        private void CopyEventInRegions(Vegas vegas) {
            VideoTrack videoTrack = new VideoTrack(0);
            vegas.Project.Tracks.Add(videoTrack);

            AudioTrack audioTrack = new AudioTrack(0);
            vegas.Project.Tracks.Add(audioTrack);

            // Taken as a snapshot before copying starts, so the copies made below, which are
            // selected as they are created, are never copied again in the same run.
            List<TrackEvent> selectedEvents = new List<TrackEvent>();
            foreach (Track _track in vegas.Project.Tracks) {
                foreach (TrackEvent _event in _track.Events) {
                    if (_event.Selected) {
                        selectedEvents.Add(_event);
                    }
                }
            }

            foreach (Region _region in vegas.Project.Regions) {
                Timecode regionPosition = _region.Position;
                // Events that are neither video nor audio are skipped. A source event is
                // deselected on its first copy and stays so, so after the loop only copies are
                // selected.
                foreach (TrackEvent selectedEvent in selectedEvents) {
                    if (selectedEvent.IsVideo()) {
                        TrackEvent newEvent = selectedEvent.Copy(videoTrack, regionPosition);
                        selectedEvent.Selected = false;
                        newEvent.Selected = true;
                    }
                    else if (selectedEvent.IsAudio()) {
                        TrackEvent newEvent = selectedEvent.Copy(audioTrack, regionPosition);
                        selectedEvent.Selected = false;
                        newEvent.Selected = true;
                    }
                }
            }

            // Every event on the two new tracks is one of the copies made above, so these loops
            // select exactly the copies.
            foreach (TrackEvent trackEvent in videoTrack.Events) {
                trackEvent.Selected = true;
            }
            foreach (TrackEvent trackEvent in audioTrack.Events) {
                trackEvent.Selected = true;
            }

            // Answering Yes sets the project's own markers aside, places a marker at each region
            // end, then removes all regions. Each copy is extended to the next marker. After that
            // those markers are deleted and the project's own put back, and empty tracks are
            // deleted, which can include the two tracks added above if nothing was copied onto
            // them. Answering No leaves the copies and regions as they are.
            DialogResult result = MessageBox.Show("Do you want to fit events within region?", "Adjust Playback Rate", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes) {
                // The project's markers are held in a new list before Clear, so they can be added
                // back once the region-end markers have served.
                List<Marker> userMarkers = new List<Marker>(vegas.Project.Markers);
                vegas.Project.Markers.Clear();
                foreach (Region _region in vegas.Project.Regions) {
                    // Marks each region's End with a marker named "Marker". The regions must still
                    // exist at this point, which is why Regions.Clear comes only after this loop.
                    Marker marker = new Marker(_region.End, "Marker");
                    vegas.Project.Markers.Add(marker);
                }

                // Every project region is cleared here, including ones that existed before this
                // command ran.
                vegas.Project.Regions.Clear();
                ExtendEventsToNextMarker(vegas);
                vegas.Project.Markers.Clear();
                foreach (Marker userMarker in userMarkers) vegas.Project.Markers.Add(userMarker);
                DeleteEmptyTracks(vegas);

                vegas.UpdateUI();

            }
            else {
                return;
            }
        }
        #endregion local copy event






        /// <summary>
        /// Pads a typed timecode to four two-digit fields joined by colons; dots count as colons.
        /// Example: "1.5" becomes "00:01:05:00". A three-part input is read as minutes, seconds and
        /// frames, so "1:2:3" gives "00:01:02:03". Any other part count shows a message and returns
        /// null, so callers must check for null.
        /// </summary>
        private string EnsureFourPairs(string timecode) {
            // Trim runs on the whole string, so outer spaces are dropped but spaces next to inner
            // separators stay in their fields. A null argument throws at Replace before any
            // message is shown.
            timecode = timecode.Replace('.', ':').Trim();
            // A string with no separator, including an empty one, splits into a single part and
            // falls to the error branch, as do five or more parts.
            string[] asdf = timecode.Split(':');

            if (asdf.Length == 2) {
                return "00:" + asdf[0].PadLeft(2, '0') + ":" + asdf[1].PadLeft(2, '0') + ":00";
            }
            else if (asdf.Length == 3) {
                return "00:" + asdf[0].PadLeft(2, '0') + ":" + asdf[1].PadLeft(2, '0') + ":" + asdf[2].PadLeft(2, '0');
            }
            else if (asdf.Length == 4) {
                // PadLeft only adds characters, so fields longer than two characters are kept
                // whole: "123:4:5:6" gives "123:04:05:06".
                return asdf[0].PadLeft(2, '0') + ":" + asdf[1].PadLeft(2, '0') + ":" + asdf[2].PadLeft(2, '0') + ":" + asdf[3].PadLeft(2, '0');
            }
            else {
                MessageBox.Show("Invalid timecode format: " + timecode);
                return null;
            }
        }

        /// <summary>
        /// Collects each distinct event start, with duplicates found by Timecode ==, then sorts
        /// them ascending by Nanos. Example: starts at 5 s, 2 s and 5 s give [2 s, 5 s]. An empty
        /// event list gives an empty result.
        /// </summary>
        private List<Timecode> GetChronologicalStarts(List<TrackEvent> events) {
            List<Timecode> chronologicalStarts = new List<Timecode>();
            foreach (TrackEvent trackEvent in events) {

                bool alreadyExists = false;
                foreach (Timecode start in chronologicalStarts) {
                    if (start == trackEvent.Start) {
                        alreadyExists = true;
                        break;
                    }
                }
                if (!alreadyExists)
                    chronologicalStarts.Add(trackEvent.Start);
            }
            // Sort the list by nanoseconds
            chronologicalStarts.Sort((t1, t2) => t1.Nanos.CompareTo(t2.Nanos));
            return chronologicalStarts;
        }

        /// <summary>
        /// Walks only audio tracks and keeps events that cast to AudioEvent and are selected.
        /// Errors are caught at three levels. An error on one event or on one track shows a message
        /// and the walk goes on. An error from enumerating the tracks themselves shows a message
        /// and returns an empty array, discarding anything collected so far.
        /// </summary>
        private AudioEvent[] GetSelectedAudioEvents(Vegas vegas) {
            List<AudioEvent> selectedAudioEvents = new List<AudioEvent>();

            try {
                foreach (Track track in vegas.Project.Tracks) {
                    try {
                        if (track.IsAudio()) {
                            foreach (TrackEvent trackEvent in track.Events) {
                                try {
                                    AudioEvent audioEvent = trackEvent as AudioEvent;
                                    if (audioEvent != null && audioEvent.Selected) {
                                        selectedAudioEvents.Add(audioEvent);
                                    }
                                }
                                catch (Exception ex) {
                                    MessageBox.Show("Error processing TrackEvent: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        MessageBox.Show("Error processing Track: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error retrieving selected audio events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return new AudioEvent[0];
            }

            return selectedAudioEvents.ToArray();
        }


        /// <summary>
        /// Collects selected events from all tracks, in track order and then each track's event
        /// order. An error on one event shows a message and skips that event. Any other error
        /// discards the partial list and returns a new empty list, so the result is never null.
        /// </summary>
        private List<TrackEvent> GetSelectedEvents(Vegas vegas) {

            List<TrackEvent> SelectedEvents = new List<TrackEvent>();

            try {
                foreach (Track track in vegas.Project.Tracks) {
                    foreach (TrackEvent trackEvent in track.Events) {
                        try {
                            if (trackEvent.Selected) {
                                SelectedEvents.Add(trackEvent);
                            }
                        }
                        catch (Exception ex) {
                            MessageBox.Show("Error processing TrackEvent: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error retrieving selected events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return new List<TrackEvent>();
            }

            return SelectedEvents;
        }


        /// <summary>
        /// Mirrors GetSelectedAudioEvents on video tracks. A selected event that fails the
        /// VideoEvent cast is skipped, and a failure in the outer walk returns an empty array.
        /// </summary>
        private VideoEvent[] GetSelectedVideoEvents(Vegas vegas) {
            List<VideoEvent> selectedVideoEvents = new List<VideoEvent>();

            try {
                foreach (Track track in vegas.Project.Tracks) {
                    try {
                        if (track.IsVideo()) {
                            foreach (TrackEvent trackEvent in track.Events) {
                                try {
                                    VideoEvent videoEvent = trackEvent as VideoEvent;
                                    if (videoEvent != null && videoEvent.Selected) {
                                        selectedVideoEvents.Add(videoEvent);
                                    }
                                }
                                catch (Exception ex) {
                                    MessageBox.Show("Error processing TrackEvent: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        MessageBox.Show("Error processing Track: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error retrieving selected video events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return new VideoEvent[0];
            }

            return selectedVideoEvents.ToArray();
        }



        /// <summary>
        /// Returns -1 both on cancel and on a negative entry, so callers must treat any negative
        /// result as "no value" and cannot tell the two apart. Zero is accepted, and only the
        /// negative case shows an error message.
        /// </summary>
        private double PromptForSeconds(string promptText, string caption) {
            double? input = VEGASMinitoolsForm.Prompt.ShowDialog(promptText, caption);
            if (!input.HasValue) {
                return -1; // Return -1 if the user cancels the prompt
            }

            double minSeconds = input.Value;
            if (minSeconds < 0) {
                MessageBox.Show("Invalid input. Please enter a valid non-negative number.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
            return minSeconds;
        }


        /// <summary>
        /// Starts from the track of the first selected event, which is first in track order from
        /// GetSelectedEvents. It walks upward to the nearest track that has any events, skipping
        /// empty ones. On a match it deselects all previously selected events on every track and
        /// selects every event on the found track. Example: selection on track 3, tracks 2 and 1
        /// empty, track 0 with events: track 0's events become the selection. If no track above has
        /// events, the selection is left unchanged and an error is shown.
        /// </summary>
        private void SelectAboveTrackEvents(Vegas vegas) {
            List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
            if (selectedEvents.Count == 0) {
                MessageBox.Show("No events selected.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Track currentTrack = selectedEvents[0].Track;
            int currentIndex = vegas.Project.Tracks.IndexOf(currentTrack);

            while (currentIndex > 0) {
                currentIndex--;
                Track aboveTrack = vegas.Project.Tracks[currentIndex];
                if (aboveTrack.Events.Count > 0) {
                    foreach (TrackEvent trackEvent in selectedEvents) {
                        trackEvent.Selected = false;
                    }
                    foreach (TrackEvent trackEvent in aboveTrack.Events) {
                        trackEvent.Selected = true;
                    }
                    return;
                }
            }
            MessageBox.Show("No Above Track with Events Exists.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Mirrors the upward walk: it steps down from the first selected event's track to the
        /// nearest following track that has events, and stops at the last index.
        /// </summary>
        private void SelectBelowTrackEvents(Vegas vegas) {
            List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
            if (selectedEvents.Count == 0) {
                MessageBox.Show("No events selected.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Track currentTrack = selectedEvents[0].Track;
            int currentIndex = vegas.Project.Tracks.IndexOf(currentTrack);

            while (currentIndex < vegas.Project.Tracks.Count - 1) {
                currentIndex++;
                Track belowTrack = vegas.Project.Tracks[currentIndex];
                if (belowTrack.Events.Count > 0) {
                    foreach (TrackEvent trackEvent in selectedEvents) {
                        trackEvent.Selected = false;
                    }
                    foreach (TrackEvent trackEvent in belowTrack.Events) {
                        trackEvent.Selected = true;
                    }
                    return;
                }
            }
            MessageBox.Show("No Below Track with Events Exists.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        /// <summary>
        /// Returns the clicked quick type, an empty string for the "All Types" button, the text box
        /// contents for "Use Custom", or null on Cancel or when the window is closed. The empty
        /// string and null are different results, so callers must check for null rather than for
        /// empty.
        /// </summary>
        private string ShowMediaFormatDialog(string title, string[] quickTypes) {
            using Form form = new Form();
            form.Text = title;
            form.Width = 300;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MaximizeBox = false;
            form.MinimizeBox = false;

            string selectedType = null;
            int currentY = 15;

            Label lbl = new Label() {
                Text = "Click a quick format or enter a custom one:",
                Left = 20,
                Top = currentY,
                Width = 250
            };
            form.Controls.Add(lbl);
            currentY += 30;

            // Quick Buttons (2 per row)
            for (int i = 0; i < quickTypes.Length; i++) {
                // Lays the buttons out two per row: i % 2 picks one of two columns 120 px apart
                // and i / 2 picks a row 40 px down. Example: with five types, index 4 sits in
                // column 0 of row 2, at Top = currentY + 80.
                Button btn = new Button() {
                    Text = quickTypes[i],
                    Left = 20 + (i % 2) * 120,
                    Top = currentY + (i / 2) * 40,
                    Width = 100,
                    Height = 30
                };
                // A fresh local for each pass, so each handler keeps its own string. A handler
                // that captured i would read it after the loop ends, where it equals
                // quickTypes.Length, and would throw.
                string currentType = quickTypes[i];
                // Setting DialogResult on the form closes the modal dialog and makes ShowDialog
                // return OK.
                btn.Click += (sender, e) => { selectedType = currentType; form.DialogResult = DialogResult.OK; };
                form.Controls.Add(btn);
            }
            // (Length + 1) / 2 rounds the row count up, so five types take three rows: 3 * 40 + 10
            // = 130 px. With no types only the 10 px gap is added.
            currentY += ((quickTypes.Length + 1) / 2) * 40 + 10;

            // Blank Button
            Button btnBlank = new Button() {
                Text = "All Types (Blank)",
                Left = 20,
                Top = currentY,
                Width = 220,
                Height = 30
            };
            btnBlank.Click += (sender, e) => { selectedType = ""; form.DialogResult = DialogResult.OK; };
            form.Controls.Add(btnBlank);
            currentY += 45;

            // Custom Entry
            TextBox txtCustom = new TextBox() {
                Left = 20,
                Top = currentY + 2,
                Width = 120,
                Text = "."
            };
            // The box starts as ".", so pressing "Use Custom" without editing returns ".".
            form.Controls.Add(txtCustom);

            Button btnCustom = new Button() {
                Text = "Use Custom",
                Left = 150,
                Top = currentY,
                Width = 90,
                Height = 25
            };
            btnCustom.Click += (sender, e) => { selectedType = txtCustom.Text; form.DialogResult = DialogResult.OK; };
            form.Controls.Add(btnCustom);
            currentY += 45;

            // Cancel
            Button btnCancel = new Button() {
                Text = "Cancel",
                Left = 90,
                Top = currentY,
                Width = 100,
                Height = 30,
                DialogResult = DialogResult.Cancel
            };
            // This button's DialogResult closes the form with Cancel, so null is returned and
            // selectedType is ignored.
            form.Controls.Add(btnCancel);

            // Sized from the running layout offset, so the form grows with the number of quick
            // buttons. It extends 80 px below the Cancel button's top.
            form.Height = currentY + 80;
            // The using declaration disposes the form when the method returns, after ShowDialog
            // has closed it.
            return (form.ShowDialog() == DialogResult.OK) ? selectedType : null;
        }

        /// <summary>
        /// Same layout and return rules as ShowMediaFormatDialog, without a blank option. It
        /// returns the clicked quick value, the text box contents (prefilled with defaultCustom)
        /// for "Use Custom", or null on cancel. Values come back as raw strings; nothing here
        /// checks that they parse as numbers.
        /// </summary>
        private string ShowValueSelectionDialog(string title, string[] quickValues, string defaultCustom) {
            using Form form = new Form();
            form.Text = title;
            form.Width = 300;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MaximizeBox = false;
            form.MinimizeBox = false;

            string selectedVal = null;
            int currentY = 15;

            Label lbl = new Label() {
                Text = "Click a quick value or enter a custom one:",
                Left = 20,
                Top = currentY,
                Width = 250
            };
            form.Controls.Add(lbl);
            currentY += 30;

            // Quick Buttons
            for (int i = 0; i < quickValues.Length; i++) {
                Button btn = new Button() {
                    Text = quickValues[i],
                    Left = 20 + (i % 2) * 120,
                    Top = currentY + (i / 2) * 40,
                    Width = 100,
                    Height = 30
                };
                string currentVal = quickValues[i];
                btn.Click += (sender, e) => { selectedVal = currentVal; form.DialogResult = DialogResult.OK; };
                form.Controls.Add(btn);
            }
            // The gap after the button rows is 15 px here. Example: four values take two rows, 2 *
            // 40 + 15 = 95 px.
            currentY += ((quickValues.Length + 1) / 2) * 40 + 15;

            // Custom Entry
            TextBox txtCustom = new TextBox() {
                Left = 20,
                Top = currentY + 2,
                Width = 120,
                Text = defaultCustom
            };
            form.Controls.Add(txtCustom);

            Button btnCustom = new Button() {
                Text = "Use Custom",
                Left = 150,
                Top = currentY,
                Width = 90,
                Height = 25
            };
            btnCustom.Click += (sender, e) => { selectedVal = txtCustom.Text; form.DialogResult = DialogResult.OK; };
            form.Controls.Add(btnCustom);
            currentY += 45;

            // Cancel
            Button btnCancel = new Button() {
                Text = "Cancel",
                Left = 90,
                Top = currentY,
                Width = 100,
                Height = 30,
                DialogResult = DialogResult.Cancel
            };
            form.Controls.Add(btnCancel);

            form.Height = currentY + 80;
            return (form.ShowDialog() == DialogResult.OK) ? selectedVal : null;
        }


        /// <summary>
        /// Shortens each selected event on every track by 0.1 s, so a 2.0 s event becomes 1.9 s. No
        /// lower bound on the length is checked here.
        /// </summary>
        private void ShrinkEventLength(Vegas vegas) {
            foreach (Track track in vegas.Project.Tracks) {
                foreach (TrackEvent trackEvent in track.Events) {
                    if (trackEvent.Selected) {
                        trackEvent.Length = trackEvent.Length - Timecode.FromSeconds(0.1);
                    }
                }
            }
        }

        /// <summary>
        /// Lengthens each selected event on every track by 0.1 s through its Length; Start is not
        /// touched, and neighbouring events are not checked.
        /// </summary>
        private void StretchEventLength(Vegas vegas) {
            foreach (Track track in vegas.Project.Tracks) {
                foreach (TrackEvent trackEvent in track.Events) {
                    if (trackEvent.Selected) {
                        trackEvent.Length = trackEvent.Length + Timecode.FromSeconds(0.1);
                    }
                }
            }
        }
        /// <summary>
        /// Returns with a message when nothing is selected. Otherwise it runs a fixed chain in
        /// which SelectBelowTrackEvents and SelectAboveTrackEvents move the selection down to a
        /// track with events and back up, so each call between them acts on whatever is selected at
        /// that point. Those two helpers show their own error and return when no such track exists,
        /// but the chain still goes on. Markers.Clear removes every project marker, including any
        /// the project had before this command ran.
        /// </summary>
        private void SubEffect(Vegas vegas) {
            List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
            if (selectedEvents == null || selectedEvents.Count == 0) {
                MessageBox.Show("No Event Selected.", "Upps!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DuplicateEvents(vegas);
            MoveSelectedEvents(vegas);
            SelectBelowTrackEvents(vegas);
            AddMarkersToEventEnd(vegas);
            SelectAboveTrackEvents(vegas);
            SplitAtMarkers(vegas);
            vegas.Project.Markers.Clear();
            DeleteShortEvents(vegas);
            vegas.UpdateUI();
        }

        /// <summary>
        /// Only this control's own colors are set here: background RGB 45,45,45 and text
        /// 220,220,220. Its child controls are passed to ApplyDarkThemeToControls through
        /// this.Controls.
        /// </summary>
        private void ApplyVegasDarkTheme() {
            this.BackColor = Color.FromArgb(45, 45, 45);
            this.ForeColor = Color.FromArgb(220, 220, 220);

            // Iterate through and theme all child controls
            ApplyDarkThemeToControls(this.Controls);
        }
    }
}
