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
        internal static void DetectLoopedEvents(ScriptPortal.Vegas.Vegas DetectLoopEvents_vegas)
        {
            List<TrackEvent> looped = new List<TrackEvent>();
            List<TrackEvent> nonlooped = new List<TrackEvent>();
            List<TrackEvent> invalidPlaybackEvents = new List<TrackEvent>();
            bool anyLoopedEventSelected = false; // Flag to track if any looped event is selected

            // Collect all events in the project, separating valid playback rates, looped, non-looped events, and invalid playback rates
            foreach (Track track in DetectLoopEvents_vegas.Project.Tracks)
            {
                foreach (TrackEvent evnt in track.Events)
                {
                    double rate = evnt.PlaybackRate;

                    // Allow playback rates within the typical hardware-supported range: 0.5x to 4.0x
                    if (rate >= 0.5 && rate <= 4.0)
                    {
                        Timecode naturalDuration = evnt.ActiveTake.Length;
                        Timecode adjustedDuration = Timecode.FromMilliseconds(naturalDuration.ToMilliseconds() * (1.0 / rate));

                        if (evnt.Length > adjustedDuration)
                        {
                            looped.Add(evnt);
                            evnt.Selected = true;
                            anyLoopedEventSelected = true; // A looped event is selected
                        }
                        else
                        {
                            nonlooped.Add(evnt);
                            evnt.Selected = false;
                        }
                    }
                    else
                    {
                        // Handle cases where playback rates are outside the valid range
                        invalidPlaybackEvents.Add(evnt);
                    }
                }
            }

            // Handle events with invalid playback rates
            if (invalidPlaybackEvents.Count > 0)
            {
                string message = $"Found {invalidPlaybackEvents.Count.ToString()} events with playback rates below 0.5. Regions will be added, but looping will not be removed for these events.";
                MessageBox.Show(message, "Invalid Playback Rates", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Handle looped events
            if (anyLoopedEventSelected)
            {
                if (looped.Count > 0)
                {
                    DialogResult removeLoopConfirm = MessageBox.Show("Do you want to remove the looping from selected events?", "Remove Looping", MessageBoxButtons.YesNo);

                    foreach (TrackEvent evnt in looped)
                    {
                        Timecode naturalDuration = evnt.ActiveTake.Length;

                        if (removeLoopConfirm == DialogResult.Yes)
                        {
                            evnt.Length = naturalDuration;
                            Region newRegion = new Region(evnt.Start, naturalDuration);
                            DetectLoopEvents_vegas.Project.Regions.Add(newRegion);
                        }
                        else
                        {
                            Region newRegion = new Region(evnt.Start, evnt.Length);
                            DetectLoopEvents_vegas.Project.Regions.Add(newRegion);
                        }
                    }
                }
            }
            else
            {
                // No looped events found, show info
                MessageBox.Show("No looped events found in the project.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // Add regions for invalid playback rate events separately (regardless of looped/non-looped)
            foreach (TrackEvent evnt in invalidPlaybackEvents)
            {
                Timecode naturalDuration = evnt.ActiveTake.Length;
                Region newRegion = new Region(evnt.Start, naturalDuration);
                DetectLoopEvents_vegas.Project.Regions.Add(newRegion);
            }

            // Deselect non-looped events at the end
            foreach (TrackEvent evnt in nonlooped)
            {
                evnt.Selected = false;
            }
        }

        private void AddRegionsAtJoints(ScriptPortal.Vegas.Vegas AddRegionsAtJoints_vegas)
        {
            try
            {
                // Get the selected events
                List<TrackEvent> selectedEvents = GetSelectedEvents(AddRegionsAtJoints_vegas);
                if (selectedEvents == null)
                {
                    MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Sort events by start time
                selectedEvents.Sort((AddRegionsAtJoints_e1, AddRegionsAtJoints_e2) => AddRegionsAtJoints_e1.Start.CompareTo(AddRegionsAtJoints_e2.Start));

                Timecode previousEventEnd = Timecode.FromSeconds(0);
                int previousTrack = -1;
                foreach (TrackEvent evnt in selectedEvents)
                {
                    try
                    {
                        // Handle joint regions on the same track
                        if (evnt.Track.Index == previousTrack)
                        {
                            // Adjust boundaries by 200 milliseconds to include overlap
                            Timecode regionStart = previousEventEnd - Timecode.FromMilliseconds(200);
                            Timecode regionEnd = evnt.Start + Timecode.FromMilliseconds(200);

                            // Calculate the length of the region
                            Timecode regionLength = regionEnd - regionStart;

                            // Ensure region length is valid
                            if (regionLength.ToMilliseconds() > 0)
                            {
                                // Create a region with dynamic timecodes as the name
                                string regionName = $"Region_{(regionStart.ToMilliseconds() / 1000.0)}s_to_{(regionEnd.ToMilliseconds() / 1000.0)}s";
                                Region region = new Region(regionStart, regionLength, regionName);

                                // Add the region directly to the project
                                AddRegionsAtJoints_vegas.Project.Regions.Add(region);
                            }
                        }

                        // Update tracking variables
                        previousEventEnd = evnt.End;
                        previousTrack = evnt.Track.Index;
                    }
                    catch (Exception innerEx)
                    {
                        MessageBox.Show("Error processing event: " + innerEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        internal static void AddCrossfade(ScriptPortal.Vegas.Vegas AddCrossfade_vegas)
        {
            double AddCrossfade_overlapAmount = PromptForOverlapAmount();
            if (AddCrossfade_overlapAmount >= 0)
            {
                ApplyOverlap(AddCrossfade_vegas, AddCrossfade_overlapAmount);
                RemoveFadeInOut(AddCrossfade_vegas);
                AddCrossfade_vegas.UpdateUI();
            }
        }

        internal static void ApplyOverlap(ScriptPortal.Vegas.Vegas AddCrossfade_ApplyOverlap_vegas, double AddCrossfade_ApplyOverlap_overlapAmount)
        {
            int overlapAmountMs = (int)(AddCrossfade_ApplyOverlap_overlapAmount * 1000);
            int skippedEvents = 0;

            foreach (Track track in AddCrossfade_ApplyOverlap_vegas.Project.Tracks)
            {
                List<TrackEvent> selectedEvents = new List<TrackEvent>();
                foreach (TrackEvent evnt in track.Events)
                {
                    if (evnt.Selected)
                    {
                        selectedEvents.Add(evnt);
                    }
                }

                for (int i = 1; i < selectedEvents.Count; i++)
                {
                    var previousEvent = selectedEvents[i - 1];
                    var currentEvent = selectedEvents[i];

                    bool currentTooShort = currentEvent.Length < Timecode.FromMilliseconds(overlapAmountMs * 3);
                    if (currentTooShort)
                    {
                        currentEvent.Start = previousEvent.End;
                        skippedEvents++;
                        continue;
                    }

                    bool previousTooShort = previousEvent.Length < Timecode.FromMilliseconds(overlapAmountMs * 3);
                    if (previousTooShort)
                    {
                        currentEvent.Start = previousEvent.End;
                        skippedEvents++;
                        continue;
                    }

                    var overlapStart = previousEvent.End - Timecode.FromMilliseconds(overlapAmountMs);
                    if (currentEvent.Length >= Timecode.FromMilliseconds(overlapAmountMs * 3))
                    {
                        currentEvent.Start = overlapStart;
                    }
                    else
                    {
                        currentEvent.Start = previousEvent.End;
                        skippedEvents++;
                    }

                    // Find corresponding events on the same track
                    List<TrackEvent> correspondingEvents = FindCorrespondingEvents(AddCrossfade_ApplyOverlap_vegas, currentEvent);
                    foreach (var correspondingEvent in correspondingEvents)
                    {
                        correspondingEvent.Start = currentEvent.Start;
                    }
                }
            }
            AddCrossfade_ApplyOverlap_vegas.UpdateUI();

            if (skippedEvents > 0)
            {
                MessageBox.Show(string.Format("{0} event(s) skipped or adjusted due to insufficient length for overlap.", skippedEvents), "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        internal static List<TrackEvent> FindCorrespondingEvents(ScriptPortal.Vegas.Vegas AddCrossfade_ApplyOverlap_FindCorrespondingEvents_vegas, TrackEvent AddCrossfade_ApplyOverlap_FindCorrespondingEvents_selectedEvent)
        {
            List<TrackEvent> correspondingEvents = new List<TrackEvent>();
            foreach (Track track in AddCrossfade_ApplyOverlap_FindCorrespondingEvents_vegas.Project.Tracks)
            {
                foreach (TrackEvent evnt in track.Events)
                {
                    if (evnt != AddCrossfade_ApplyOverlap_FindCorrespondingEvents_selectedEvent)
                    {
                        if (track.Index == AddCrossfade_ApplyOverlap_FindCorrespondingEvents_selectedEvent.Track.Index &&
                            evnt.Start == AddCrossfade_ApplyOverlap_FindCorrespondingEvents_selectedEvent.Start &&
                            evnt.ActiveTake != null && AddCrossfade_ApplyOverlap_FindCorrespondingEvents_selectedEvent.ActiveTake != null &&
                            evnt.ActiveTake.Media == AddCrossfade_ApplyOverlap_FindCorrespondingEvents_selectedEvent.ActiveTake.Media)
                        {
                            correspondingEvents.Add(evnt);
                        }
                    }
                }
            }
            return correspondingEvents;
        }

        internal static double PromptForOverlapAmount()
        {
            double AddCrossfade_PromptForOverlapAmount_amount = -1;
            Form AddCrossfade_PromptForOverlapAmount_prompt = new Form()
            {
                Width = 210,
                Height = 130,
                Left = 50,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                Text = "Input Overlap Duration"
            };
            Label AddCrossfade_PromptForOverlapAmount_label = new Label()
            {
                Left = 10,
                Top = 10,
                Width = 200,
                Text = "Overlap Duration (In Seconds):",
            };
            NumericUpDown AddCrossfade_PromptForOverlapAmount_numericUpDown = new NumericUpDown()
            {
                Left = 10,
                Top = 30,
                Width = 170,
                Minimum = (decimal)0.0,
                DecimalPlaces = 1,
                Increment = (decimal)0.1,
                Value = (decimal)1.0
            };
            Button AddCrossfade_PromptForOverlapAmount_okButton = new Button()
            {
                Text = "Ok",
                Left = 10,
                Width = 170,
                Top = 60,
                DialogResult = DialogResult.OK
            };
            AddCrossfade_PromptForOverlapAmount_okButton.Click += (AddCrossfade_PromptForOverlapAmount_sender, AddCrossfade_PromptForOverlapAmount_e) =>
            {
                AddCrossfade_PromptForOverlapAmount_amount = (double)AddCrossfade_PromptForOverlapAmount_numericUpDown.Value;
                AddCrossfade_PromptForOverlapAmount_prompt.Close();
            };
            AddCrossfade_PromptForOverlapAmount_prompt.Controls.Add(AddCrossfade_PromptForOverlapAmount_okButton);
            AddCrossfade_PromptForOverlapAmount_prompt.Controls.Add(AddCrossfade_PromptForOverlapAmount_label);
            AddCrossfade_PromptForOverlapAmount_prompt.Controls.Add(AddCrossfade_PromptForOverlapAmount_numericUpDown);
            AddCrossfade_PromptForOverlapAmount_prompt.AcceptButton = AddCrossfade_PromptForOverlapAmount_okButton;
            AddCrossfade_PromptForOverlapAmount_prompt.ShowDialog();
            return AddCrossfade_PromptForOverlapAmount_amount;
        }

        internal static void RemoveFadeInOut(ScriptPortal.Vegas.Vegas AddCrossfade_RemoveFadeInOut_vegas)
        {
            foreach (Track track in AddCrossfade_RemoveFadeInOut_vegas.Project.Tracks)
            {
                foreach (TrackEvent evnt in track.Events)
                {
                    if (evnt.Selected)
                    {
                        evnt.FadeIn.Length = Timecode.FromMilliseconds(0);
                        evnt.FadeOut.Length = Timecode.FromMilliseconds(0);
                    }
                }
            }
        }

        private void RemoveSelectedTransitions(ScriptPortal.Vegas.Vegas TransitionToCrossfade_vegas)
        {
            VideoEvent[] events = GetSelectedVideoEvents(TransitionToCrossfade_vegas);
            if (events.Length == 0)
            {
                MessageBox.Show("No selected video events found.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (UndoBlock undo = new UndoBlock(TransitionToCrossfade_vegas.Project, "Remove All Transitions"))
            {
                foreach (VideoEvent eachEvent in events)
                {
                    eachEvent.FadeIn.Transition = null;
                    eachEvent.FadeOut.Transition = null;
                }
            }
        }

        internal static void CopyNearestEvent(ScriptPortal.Vegas.Vegas CopyNearestEvent_vegas)
        {
            try
            {
                List<Track> selectedTracks = new List<Track>();

                // Iterate through all tracks in the project to find selected tracks
                foreach (Track track in CopyNearestEvent_vegas.Project.Tracks)
                {
                    if (track.Selected)
                    {
                        selectedTracks.Add(track);
                    }
                }

                if (selectedTracks.Count == 0)
                {
                    MessageBox.Show("No tracks are selected.");
                    return;
                }

                // The global timeline position of the cursor
                Timecode cursorPosition = CopyNearestEvent_vegas.Transport.CursorPosition;

                // Iterate through the selected tracks
                foreach (Track track in selectedTracks)
                {
                    TrackEvent earliestEvent = null;

                    // Find the nearest event on the track before the cursor without modifying its selection state
                    foreach (TrackEvent trackEvent in track.Events)
                    {
                        if (trackEvent.End <= cursorPosition)
                        {
                            if (earliestEvent == null || trackEvent.End > earliestEvent.End)
                            {
                                earliestEvent = trackEvent;
                            }
                        }
                    }

                    // Check if we found any events before the cursor on this track
                    if (earliestEvent == null)
                    {
                        MessageBox.Show("No events found before the cursor position on track '" + track.Name + "'.");
                        continue; // Skip this track
                    }

                    // Attempt to copy the event to the cursor position
                    TrackEvent copiedEvent = earliestEvent.Copy(track, cursorPosition);

                    // Check if the copy was successful
                    if (copiedEvent == null)
                    {
                        MessageBox.Show("Failed to copy the event on track '" + track.Name + "'.");
                        continue; // Skip this track
                    }
                }
            }
            catch (Exception ex)
            {
                // Catch any unexpected errors and display a message
                MessageBox.Show("An error occurred: " + ex.Message);
            }
        }

        internal static void RemoveAudioStream(ScriptPortal.Vegas.Vegas RemoveAudioStream_vegas)
        {
            foreach (Track track in RemoveAudioStream_vegas.Project.Tracks)
            {
                if (track.IsVideo())
                {
                    foreach (TrackEvent trackEvent in track.Events)
                    {
                        if (trackEvent.Selected)
                        {
                            bool foundAudioInGroup = false;

                            // Ensure the event is part of a group and has a valid Media reference
                            if (trackEvent.Group != null && trackEvent.ActiveTake != null && trackEvent.ActiveTake.Media != null)
                            {
                                foreach (TrackEvent eventInGroup in trackEvent.Group)
                                {
                                    if (eventInGroup != trackEvent && eventInGroup.ActiveTake != null && eventInGroup.ActiveTake.Media != null &&
                                        eventInGroup.ActiveTake.Media == trackEvent.ActiveTake.Media &&
                                        eventInGroup.MediaType == MediaType.Audio)
                                    {
                                        foundAudioInGroup = true;
                                        break;
                                    }
                                }

                                if (foundAudioInGroup)
                                {
                                    // Only remove the audio event that has media
                                    foreach (TrackEvent eventInGroup in trackEvent.Group)
                                    {
                                        if (eventInGroup != trackEvent && eventInGroup.ActiveTake != null && eventInGroup.ActiveTake.Media != null &&
                                            eventInGroup.ActiveTake.Media == trackEvent.ActiveTake.Media &&
                                            eventInGroup.MediaType == MediaType.Audio)
                                        {
                                            eventInGroup.Track.Events.Remove(eventInGroup);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        internal static void ExtendSelectedEvents(ScriptPortal.Vegas.Vegas ExtendSelectedEvents_vegas)
        {
            try
            {
                Form ExtendSelectedEvents_form = new Form();
                ExtendSelectedEvents_form.Text = "Extend Selected Events";
                ExtendSelectedEvents_form.StartPosition = FormStartPosition.CenterScreen;
                ExtendSelectedEvents_form.FormBorderStyle = FormBorderStyle.FixedDialog;
                ExtendSelectedEvents_form.ClientSize = new Size(400, 280);
                ExtendSelectedEvents_form.MaximizeBox = false;
                ExtendSelectedEvents_form.MinimizeBox = false;
                ExtendSelectedEvents_form.Font = new Font("Segoe UI", 9F);
                Label ExtendSelectedEvents_lblPrompt = new Label();
                ExtendSelectedEvents_lblPrompt.Text = "Extend selected events upto:";
                ExtendSelectedEvents_lblPrompt.Location = new Point(20, 20);
                ExtendSelectedEvents_lblPrompt.AutoSize = true;
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_lblPrompt);
                int ExtendSelectedEvents_startY = 50;
                int ExtendSelectedEvents_spacing = 28;
                RadioButton ExtendSelectedEvents_rdoCursor = new RadioButton() { Text = "Cursor Position", Location = new Point(40, ExtendSelectedEvents_startY), AutoSize = true, Checked = true };
                RadioButton ExtendSelectedEvents_rdoTime = new RadioButton() { Text = "Custom Timecode", Location = new Point(40, ExtendSelectedEvents_startY + ExtendSelectedEvents_spacing), AutoSize = true };
                RadioButton ExtendSelectedEvents_rdoMarker = new RadioButton() { Text = "Next Marker", Location = new Point(40, ExtendSelectedEvents_startY + ExtendSelectedEvents_spacing * 2), AutoSize = true };
                RadioButton ExtendSelectedEvents_rdoEvent = new RadioButton() { Text = "Next Event on Same Track", Location = new Point(40, ExtendSelectedEvents_startY + ExtendSelectedEvents_spacing * 3), AutoSize = true };
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_rdoCursor);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_rdoTime);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_rdoMarker);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_rdoEvent);
                Label ExtendSelectedEvents_lblH = new Label() { Text = "H", Location = new Point(60, 175), AutoSize = true };
                Label ExtendSelectedEvents_lblM = new Label() { Text = "M", Location = new Point(130, 175), AutoSize = true };
                Label ExtendSelectedEvents_lblS = new Label() { Text = "S", Location = new Point(200, 175), AutoSize = true };
                Label ExtendSelectedEvents_lblF = new Label() { Text = "F", Location = new Point(270, 175), AutoSize = true };
                NumericUpDown ExtendSelectedEvents_numH = new NumericUpDown() { Location = new Point(75, 170), Width = 50, Minimum = 0, Maximum = 99, Enabled = false };
                NumericUpDown ExtendSelectedEvents_numM = new NumericUpDown() { Location = new Point(145, 170), Width = 50, Minimum = 0, Maximum = 59, Enabled = false };
                NumericUpDown ExtendSelectedEvents_numS = new NumericUpDown() { Location = new Point(215, 170), Width = 50, Minimum = 0, Maximum = 59, Enabled = false };
                NumericUpDown ExtendSelectedEvents_numF = new NumericUpDown() { Location = new Point(285, 170), Width = 50, Minimum = 0, Maximum = 59, Enabled = false };
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_lblH);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_lblM);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_lblS);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_lblF);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_numH);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_numM);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_numS);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_numF);
                ExtendSelectedEvents_rdoTime.CheckedChanged += (ExtendSelectedEvents_s, ExtendSelectedEvents_e) =>
                {
                    bool ExtendSelectedEvents_s_enabled = ExtendSelectedEvents_rdoTime.Checked;
                    ExtendSelectedEvents_numH.Enabled = ExtendSelectedEvents_numM.Enabled = ExtendSelectedEvents_numS.Enabled = ExtendSelectedEvents_numF.Enabled = ExtendSelectedEvents_s_enabled;
                };
                Button ExtendSelectedEvents_btnOK = new Button() { Text = "OK", Location = new Point(100, 215), Size = new Size(80, 30), DialogResult = DialogResult.OK };
                Button ExtendSelectedEvents_btnCancel = new Button() { Text = "Cancel", Location = new Point(200, 215), Size = new Size(80, 30), DialogResult = DialogResult.Cancel };
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_btnOK);
                ExtendSelectedEvents_form.Controls.Add(ExtendSelectedEvents_btnCancel);
                ExtendSelectedEvents_form.AcceptButton = ExtendSelectedEvents_btnOK;
                ExtendSelectedEvents_form.CancelButton = ExtendSelectedEvents_btnCancel;

                if (ExtendSelectedEvents_form.ShowDialog() != DialogResult.OK)
                    return;

                // Create temporary marker if using custom timecode
                Marker tempMarker = null;
                bool tempMarkerCreated = false;
                Timecode specifiedTimecode = null;
                
                if (ExtendSelectedEvents_rdoTime.Checked)
                {
                    // Get frame rate from project
                    double frameRate = ExtendSelectedEvents_vegas.Project.Video.FrameRate;
                    
                    // Convert HH:MM:SS:FF to timecode
                    double totalSec = (double)ExtendSelectedEvents_numH.Value * 3600.0
                                    + (double)ExtendSelectedEvents_numM.Value * 60.0
                                    + (double)ExtendSelectedEvents_numS.Value
                                    + (double)ExtendSelectedEvents_numF.Value / frameRate;
                    specifiedTimecode = Timecode.FromSeconds(totalSec);
                    
                    // Try to create temporary marker at specified timecode for snapping
                    try
                    {
                        tempMarker = new Marker(specifiedTimecode, "TEMP_EXTEND_MARKER");
                        ExtendSelectedEvents_vegas.Project.Markers.Add(tempMarker);
                        tempMarkerCreated = true;
                        
                        // Try to refresh timeline to show the marker
                        try
                        {
                            ExtendSelectedEvents_vegas.UpdateUI();
                        }
                        catch
                        {
                            // A failed refresh does not affect the marker
                        }
                        System.Windows.Forms.Application.DoEvents(); // Process UI updates
                    }
                    catch
                    {
                        // If marker creation fails entirely, use specifiedTimecode as fallback
                        tempMarkerCreated = false;
                        tempMarker = null;
                    }
                }

                foreach (Track ExtendSelectedEvents_track in ExtendSelectedEvents_vegas.Project.Tracks)
                {
                    foreach (TrackEvent ExtendSelectedEvents_evnt in ExtendSelectedEvents_track.Events)
                    {
                        if (!ExtendSelectedEvents_evnt.Selected)
                            continue;

                        Timecode targetTime = ExtendSelectedEvents_evnt.Start + ExtendSelectedEvents_evnt.Length;

                        if (ExtendSelectedEvents_rdoCursor.Checked)
                        {
                            // Cursor position
                            targetTime = ExtendSelectedEvents_vegas.Transport.CursorPosition;
                        }
                        else if (ExtendSelectedEvents_rdoTime.Checked)
                        {
                            // Custom timecode - use temporary marker if available
                            if (tempMarkerCreated && tempMarker != null)
                            {
                                targetTime = tempMarker.Position;
                            }
                            else
                            {
                                // Fallback to exact timecode if marker creation failed
                                targetTime = specifiedTimecode;
                            }
                        }
                        else if (ExtendSelectedEvents_rdoMarker.Checked)
                        {
                            // Next marker
                            bool ExtendSelectedEvents_markerFound = false;

                            foreach (Marker ExtendSelectedEvents_marker in ExtendSelectedEvents_vegas.Project.Markers)
                            {
                                if (ExtendSelectedEvents_marker.Position > ExtendSelectedEvents_evnt.Start)
                                {
                                    targetTime = ExtendSelectedEvents_marker.Position;
                                    ExtendSelectedEvents_markerFound = true;
                                    break;
                                }
                            }

                            if (!ExtendSelectedEvents_markerFound)
                            {
                                continue; // Skip this event if no marker found
                            }
                        }
                        else if (ExtendSelectedEvents_rdoEvent.Checked)
                        {
                            // Next event on same track
                            bool ExtendSelectedEvents_eventFound = false;
                            foreach (TrackEvent ExtendSelectedEvents_nextEvent in ExtendSelectedEvents_track.Events)
                            {
                                if (ExtendSelectedEvents_nextEvent.Start > ExtendSelectedEvents_evnt.Start)
                                {
                                    targetTime = ExtendSelectedEvents_nextEvent.Start;
                                    ExtendSelectedEvents_eventFound = true;
                                    break;
                                }
                            }

                            if (!ExtendSelectedEvents_eventFound)
                            {
                                continue; // Skip this event if no next event found
                            }
                        }

                        Timecode ExtendSelectedEvents_newLength = targetTime - ExtendSelectedEvents_evnt.Start;

                        if (ExtendSelectedEvents_newLength > ExtendSelectedEvents_evnt.Length)
                            ExtendSelectedEvents_evnt.Length = ExtendSelectedEvents_newLength;
                    }
                }

                // Clean up temporary marker if we created one
                if (tempMarkerCreated && tempMarker != null)
                {
                    try
                    {
                        ExtendSelectedEvents_vegas.Project.Markers.Remove(tempMarker);
                    }
                    catch
                    {
                        // If removal fails, try removing by label
                        try
                        {
                            List<Marker> markersToRemove = new List<Marker>();
                            foreach (Marker marker in ExtendSelectedEvents_vegas.Project.Markers)
                            {
                                if (marker.Label != null && marker.Label.StartsWith("TEMP_EXTEND_MARKER"))
                                {
                                    markersToRemove.Add(marker);
                                }
                            }
                            foreach (Marker markerToRemove in markersToRemove)
                            {
                                ExtendSelectedEvents_vegas.Project.Markers.Remove(markerToRemove);
                            }
                        }
                        catch
                        {
                            // Marker removal failed, but extension was successful
                            // User may need to manually delete the temp marker
                        }
                    }
                    
                    // Update timeline after removing marker
                    try
                    {
                        ExtendSelectedEvents_vegas.UpdateUI();
                    }
                    catch
                    {
                        // A failed refresh is ignored
                    }
                    System.Windows.Forms.Application.DoEvents(); // Process UI updates
                }
                else
                {
                    // Even if no marker to remove, update UI to ensure timeline is refreshed
                    try
                    {
                        ExtendSelectedEvents_vegas.UpdateUI();
                    }
                    catch
                    {
                        // A failed refresh is ignored
                    }
                    System.Windows.Forms.Application.DoEvents(); // Process UI updates
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error extending events:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        internal static bool IsValidValue(double IsValidValue_value)
        {
            return IsValidValue_value > 0;
        }
    }
}
