using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Region = ScriptPortal.Vegas.Region;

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
                        Timecode naturalDuration = Timecode.FromMilliseconds(evnt.ActiveTake.Length.ToMilliseconds() * (1.0 / evnt.PlaybackRate));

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

        private bool AddRegionsAtJoints(ScriptPortal.Vegas.Vegas vegas)
        {
            try
            {
                // Get the selected events
                List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
                if (selectedEvents == null || selectedEvents.Count == 0)
                {
                    MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // Sort events by track, then by start time
                selectedEvents.Sort((e1, e2) => e1.Track.Index != e2.Track.Index ? e1.Track.Index.CompareTo(e2.Track.Index) : e1.Start.CompareTo(e2.Start));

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
                                vegas.Project.Regions.Add(region);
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
            return true;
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

        internal static void ApplyOverlap(ScriptPortal.Vegas.Vegas vegas, double overlapAmount)
        {
            int overlapAmountMs = (int)(overlapAmount * 1000);
            int skippedEvents = 0;

            foreach (Track track in vegas.Project.Tracks)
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
                    List<TrackEvent> correspondingEvents = FindCorrespondingEvents(vegas, currentEvent);
                    foreach (var correspondingEvent in correspondingEvents)
                    {
                        correspondingEvent.Start = currentEvent.Start;
                    }
                }
            }
            vegas.UpdateUI();

            if (skippedEvents > 0)
            {
                MessageBox.Show(string.Format("{0} event(s) skipped or adjusted due to insufficient length for overlap.", skippedEvents), "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        internal static List<TrackEvent> FindCorrespondingEvents(ScriptPortal.Vegas.Vegas vegas, TrackEvent selectedEvent)
        {
            List<TrackEvent> correspondingEvents = new List<TrackEvent>();
            foreach (Track track in vegas.Project.Tracks)
            {
                foreach (TrackEvent evnt in track.Events)
                {
                    if (evnt != selectedEvent)
                    {
                        if (track.Index == selectedEvent.Track.Index &&
                            evnt.Start == selectedEvent.Start &&
                            evnt.ActiveTake != null && selectedEvent.ActiveTake != null &&
                            evnt.ActiveTake.Media == selectedEvent.ActiveTake.Media)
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
            double amount = -1;
            using Form prompt = new Form()
            {
                Width = 210,
                Height = 130,
                Left = 50,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                Text = "Input Overlap Duration"
            };
            Label label = new Label()
            {
                Left = 10,
                Top = 10,
                Width = 200,
                Text = "Overlap Duration (In Seconds):",
            };
            NumericUpDown numericUpDown = new NumericUpDown()
            {
                Left = 10,
                Top = 30,
                Width = 170,
                Minimum = (decimal)0.0,
                DecimalPlaces = 1,
                Increment = (decimal)0.1,
                Value = (decimal)1.0
            };
            Button okButton = new Button()
            {
                Text = "Ok",
                Left = 10,
                Width = 170,
                Top = 60,
                DialogResult = DialogResult.OK
            };
            okButton.Click += (sender, e) =>
            {
                amount = (double)numericUpDown.Value;
                prompt.Close();
            };
            prompt.Controls.Add(okButton);
            prompt.Controls.Add(label);
            prompt.Controls.Add(numericUpDown);
            prompt.AcceptButton = okButton;
            prompt.ShowDialog();
            return amount;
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
                using Form ExtendSelectedEvents_form = new Form();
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
                NumericUpDown ExtendSelectedEvents_numF = new NumericUpDown() { Location = new Point(285, 170), Width = 50, Minimum = 0, Maximum = Math.Max(59, (int)Math.Ceiling(ExtendSelectedEvents_vegas.Project.Video.FrameRate) - 1), Enabled = false };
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
                                if (ExtendSelectedEvents_marker.Position > ExtendSelectedEvents_evnt.End)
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

        #region Component Designer generated code

        /// <summary>
        /// Creates the panel's designed controls: the resolution/fps row, the search row and the
        /// tool buttons under their section titles, each added directly to this control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.resCombo = new System.Windows.Forms.ComboBox();
            this.fpsCombo = new System.Windows.Forms.ComboBox();
            this.applyBtn = new System.Windows.Forms.Button();
            this.lblSearch = new System.Windows.Forms.Label();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSelectDuplicate = new System.Windows.Forms.Button();
            this.findOffline = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.closeGap = new System.Windows.Forms.Button();
            this.addGap = new System.Windows.Forms.Button();
            this.repEvents = new System.Windows.Forms.Button();
            this.shuffleIMG = new System.Windows.Forms.Button();
            this.paraEvents = new System.Windows.Forms.Button();
            this.extendEventToE = new System.Windows.Forms.Button();
            this.speedLength = new System.Windows.Forms.Button();
            this.trimHeadTails = new System.Windows.Forms.Button();
            this.detectLoops = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.grpEvents = new System.Windows.Forms.Button();
            this.grpOvrEvents = new System.Windows.Forms.Button();
            this.sortImages = new System.Windows.Forms.Button();
            this.deleteMEvents = new System.Windows.Forms.Button();
            this.deleteHEvents = new System.Windows.Forms.Button();
            this.deleteEAudio = new System.Windows.Forms.Button();
            this.deleteELength = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.crossfade = new System.Windows.Forms.Button();
            this.trans2crossfade = new System.Windows.Forms.Button();
            this.copyEvntMarkers = new System.Windows.Forms.Button();
            this.copyEvntRegions = new System.Windows.Forms.Button();
            this.freezeFrame = new System.Windows.Forms.Button();
            this.freezeUnfreeze = new System.Windows.Forms.Button();
            this.matchEventLength = new System.Windows.Forms.Button();
            this.resizeGenerator = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.addMSelection = new System.Windows.Forms.Button();
            this.addMatEventStart = new System.Windows.Forms.Button();
            this.addMatEventEnd = new System.Windows.Forms.Button();
            this.addRegionEvents = new System.Windows.Forms.Button();
            this.regionLabels = new System.Windows.Forms.Button();
            this.midPointM = new System.Windows.Forms.Button();
            this.deleteSRegions = new System.Windows.Forms.Button();
            this.deleteMarkers = new System.Windows.Forms.Button();
            this.deleteRegions = new System.Windows.Forms.Button();
            this.exportMarkers = new System.Windows.Forms.Button();
            this.importMarkers = new System.Windows.Forms.Button();
            this.splitAtMark = new System.Windows.Forms.Button();
            this.splitAtRegions = new System.Windows.Forms.Button();
            this.snapAtMark = new System.Windows.Forms.Button();
            this.detectBlank = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.matchOutput = new System.Windows.Forms.Button();
            this.resetPAN = new System.Windows.Forms.Button();
            this.panKeysD = new System.Windows.Forms.Button();
            this.panKeysL = new System.Windows.Forms.Button();
            this.setPANkey = new System.Windows.Forms.Button();
            this.swapPAN = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.ofxKeysD = new System.Windows.Forms.Button();
            this.ofxKeysL = new System.Windows.Forms.Button();
            this.setOFXkey = new System.Windows.Forms.Button();
            this.swapOFX = new System.Windows.Forms.Button();
            this.bypassVFX = new System.Windows.Forms.Button();
            this.remVFX = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.deleteEmptyTracks = new System.Windows.Forms.Button();
            this.delMuteTracks = new System.Windows.Forms.Button();
            this.smartTracks = new System.Windows.Forms.Button();
            this.removeAudioStream = new System.Windows.Forms.Button();
            this.batchRename = new System.Windows.Forms.Button();
            this.projInfo = new System.Windows.Forms.Button();
            this.labelExtra = new System.Windows.Forms.Label();
            this.cleanUnusedMedia = new System.Windows.Forms.Button();
            this.collectMedia = new System.Windows.Forms.Button();
            this.mostlyUsed = new System.Windows.Forms.Button();
            this.openNested = new System.Windows.Forms.Button();
            this.resizeImagesBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // resCombo
            // 
            this.resCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resCombo.Items.AddRange(new object[] {
            "1920x1080",
            "1280x720",
            "3840x2160",
            "1080x1920",
            "2560x1440",
            "720x480"});
            this.resCombo.Location = new System.Drawing.Point(14, 10);
            this.resCombo.Name = "resCombo";
            this.resCombo.Size = new System.Drawing.Size(90, 21);
            this.resCombo.TabIndex = 0;
            // 
            // fpsCombo
            // 
            this.fpsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fpsCombo.Items.AddRange(new object[] {
            "23.976",
            "24",
            "25",
            "29.97",
            "30",
            "50",
            "59.94",
            "60"});
            this.fpsCombo.Location = new System.Drawing.Point(110, 10);
            this.fpsCombo.Name = "fpsCombo";
            this.fpsCombo.Size = new System.Drawing.Size(60, 21);
            this.fpsCombo.TabIndex = 1;
            // 
            // applyBtn
            // 
            this.applyBtn.Location = new System.Drawing.Point(176, 9);
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.Size = new System.Drawing.Size(60, 23);
            this.applyBtn.TabIndex = 2;
            this.applyBtn.Text = "Apply";
            this.applyBtn.UseVisualStyleBackColor = true;
            this.applyBtn.Click += new System.EventHandler(this.applyBtn_Click);
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new System.Drawing.Point(12, 43);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(44, 13);
            this.lblSearch.TabIndex = 3;
            this.lblSearch.Text = "Search:";
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(62, 40);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(174, 20);
            this.txtSearch.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(62, 72);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 15);
            this.label1.TabIndex = 5;
            this.label1.Text = "Selection";
            // 
            // btnSelectDuplicate
            // 
            this.btnSelectDuplicate.Location = new System.Drawing.Point(14, 97);
            this.btnSelectDuplicate.Name = "btnSelectDuplicate";
            this.btnSelectDuplicate.Size = new System.Drawing.Size(200, 28);
            this.btnSelectDuplicate.TabIndex = 6;
            this.btnSelectDuplicate.Text = "Filter Selected Events";
            this.btnSelectDuplicate.UseVisualStyleBackColor = true;
            this.btnSelectDuplicate.Click += new System.EventHandler(this.btnSelectEvents_Click);
            // 
            // findOffline
            // 
            this.findOffline.Location = new System.Drawing.Point(14, 131);
            this.findOffline.Name = "findOffline";
            this.findOffline.Size = new System.Drawing.Size(200, 28);
            this.findOffline.TabIndex = 7;
            this.findOffline.Text = "Find Offline Events";
            this.findOffline.UseVisualStyleBackColor = true;
            this.findOffline.Click += new System.EventHandler(this.findOffline_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(62, 171);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 15);
            this.label2.TabIndex = 8;
            this.label2.Text = "Timing";
            // 
            // closeGap
            // 
            this.closeGap.Location = new System.Drawing.Point(14, 196);
            this.closeGap.Name = "closeGap";
            this.closeGap.Size = new System.Drawing.Size(200, 28);
            this.closeGap.TabIndex = 9;
            this.closeGap.Text = "Close Gaps";
            this.closeGap.UseVisualStyleBackColor = true;
            this.closeGap.Click += new System.EventHandler(this.closeGap_Click);
            // 
            // addGap
            // 
            this.addGap.Location = new System.Drawing.Point(14, 230);
            this.addGap.Name = "addGap";
            this.addGap.Size = new System.Drawing.Size(200, 28);
            this.addGap.TabIndex = 10;
            this.addGap.Text = "Add Gaps";
            this.addGap.UseVisualStyleBackColor = true;
            this.addGap.Click += new System.EventHandler(this.addGap_Click);
            // 
            // repEvents
            // 
            this.repEvents.Location = new System.Drawing.Point(14, 264);
            this.repEvents.Name = "repEvents";
            this.repEvents.Size = new System.Drawing.Size(200, 28);
            this.repEvents.TabIndex = 11;
            this.repEvents.Text = "Repeat Events";
            this.repEvents.UseVisualStyleBackColor = true;
            this.repEvents.Click += new System.EventHandler(this.repEvents_Click);
            // 
            // shuffleIMG
            // 
            this.shuffleIMG.Location = new System.Drawing.Point(14, 298);
            this.shuffleIMG.Name = "shuffleIMG";
            this.shuffleIMG.Size = new System.Drawing.Size(200, 28);
            this.shuffleIMG.TabIndex = 12;
            this.shuffleIMG.Text = "Shuffle Events";
            this.shuffleIMG.UseVisualStyleBackColor = true;
            this.shuffleIMG.Click += new System.EventHandler(this.shuffleIMG_Click);
            // 
            // paraEvents
            // 
            this.paraEvents.Location = new System.Drawing.Point(14, 332);
            this.paraEvents.Name = "paraEvents";
            this.paraEvents.Size = new System.Drawing.Size(200, 28);
            this.paraEvents.TabIndex = 13;
            this.paraEvents.Text = "Align Event Ends";
            this.paraEvents.UseVisualStyleBackColor = true;
            this.paraEvents.Click += new System.EventHandler(this.paraEvents_Click);
            // 
            // extendEventToE
            // 
            this.extendEventToE.Location = new System.Drawing.Point(14, 366);
            this.extendEventToE.Name = "extendEventToE";
            this.extendEventToE.Size = new System.Drawing.Size(200, 28);
            this.extendEventToE.TabIndex = 14;
            this.extendEventToE.Text = "Extend Selected Events";
            this.extendEventToE.UseVisualStyleBackColor = true;
            this.extendEventToE.Click += new System.EventHandler(this.extendEventToE_Click);
            // 
            // speedLength
            // 
            this.speedLength.Location = new System.Drawing.Point(14, 400);
            this.speedLength.Name = "speedLength";
            this.speedLength.Size = new System.Drawing.Size(200, 28);
            this.speedLength.TabIndex = 15;
            this.speedLength.Text = "Playback Rate & Length";
            this.speedLength.UseMnemonic = false;
            this.speedLength.UseVisualStyleBackColor = true;
            this.speedLength.Click += new System.EventHandler(this.speedLength_Click);
            // 
            // trimHeadTails
            // 
            this.trimHeadTails.Location = new System.Drawing.Point(14, 434);
            this.trimHeadTails.Name = "trimHeadTails";
            this.trimHeadTails.Size = new System.Drawing.Size(200, 28);
            this.trimHeadTails.TabIndex = 16;
            this.trimHeadTails.Text = "Trim Heads / Tails";
            this.trimHeadTails.UseVisualStyleBackColor = true;
            this.trimHeadTails.Click += new System.EventHandler(this.trimHeadTails_Click);
            // 
            // detectLoops
            // 
            this.detectLoops.Location = new System.Drawing.Point(14, 468);
            this.detectLoops.Name = "detectLoops";
            this.detectLoops.Size = new System.Drawing.Size(200, 28);
            this.detectLoops.TabIndex = 17;
            this.detectLoops.Text = "Detect Looped Events";
            this.detectLoops.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(62, 508);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 15);
            this.label4.TabIndex = 18;
            this.label4.Text = "Arrangement";
            // 
            // grpEvents
            // 
            this.grpEvents.Location = new System.Drawing.Point(14, 533);
            this.grpEvents.Name = "grpEvents";
            this.grpEvents.Size = new System.Drawing.Size(200, 28);
            this.grpEvents.TabIndex = 19;
            this.grpEvents.Text = "Group A/V Events";
            this.grpEvents.UseVisualStyleBackColor = true;
            this.grpEvents.Click += new System.EventHandler(this.grpEvents_Click);
            // 
            // grpOvrEvents
            // 
            this.grpOvrEvents.Location = new System.Drawing.Point(14, 567);
            this.grpOvrEvents.Name = "grpOvrEvents";
            this.grpOvrEvents.Size = new System.Drawing.Size(200, 28);
            this.grpOvrEvents.TabIndex = 20;
            this.grpOvrEvents.Text = "Group Overlapping Events";
            this.grpOvrEvents.UseVisualStyleBackColor = true;
            // 
            // sortImages
            // 
            this.sortImages.Location = new System.Drawing.Point(14, 601);
            this.sortImages.Name = "sortImages";
            this.sortImages.Size = new System.Drawing.Size(200, 28);
            this.sortImages.TabIndex = 21;
            this.sortImages.Text = "Sort Image Events";
            this.sortImages.UseVisualStyleBackColor = true;
            this.sortImages.Click += new System.EventHandler(this.sortImages_Click);
            // 
            // deleteMEvents
            // 
            this.deleteMEvents.Location = new System.Drawing.Point(14, 635);
            this.deleteMEvents.Name = "deleteMEvents";
            this.deleteMEvents.Size = new System.Drawing.Size(200, 28);
            this.deleteMEvents.TabIndex = 22;
            this.deleteMEvents.Text = "Delete Muted Events";
            this.deleteMEvents.UseVisualStyleBackColor = true;
            this.deleteMEvents.Click += new System.EventHandler(this.deleteMEvents_Click);
            // 
            // deleteHEvents
            // 
            this.deleteHEvents.Location = new System.Drawing.Point(14, 669);
            this.deleteHEvents.Name = "deleteHEvents";
            this.deleteHEvents.Size = new System.Drawing.Size(200, 28);
            this.deleteHEvents.TabIndex = 23;
            this.deleteHEvents.Text = "Delete Hidden Events";
            this.deleteHEvents.UseVisualStyleBackColor = true;
            this.deleteHEvents.Click += new System.EventHandler(this.deleteHEvents_Click);
            // 
            // deleteEAudio
            // 
            this.deleteEAudio.Location = new System.Drawing.Point(14, 703);
            this.deleteEAudio.Name = "deleteEAudio";
            this.deleteEAudio.Size = new System.Drawing.Size(200, 28);
            this.deleteEAudio.TabIndex = 24;
            this.deleteEAudio.Text = "Delete Selected Audio";
            this.deleteEAudio.UseVisualStyleBackColor = true;
            this.deleteEAudio.Click += new System.EventHandler(this.deleteEAudio_Click);
            // 
            // deleteELength
            // 
            this.deleteELength.Location = new System.Drawing.Point(14, 737);
            this.deleteELength.Name = "deleteELength";
            this.deleteELength.Size = new System.Drawing.Size(200, 28);
            this.deleteELength.TabIndex = 25;
            this.deleteELength.Text = "Delete Events By Length";
            this.deleteELength.UseVisualStyleBackColor = true;
            this.deleteELength.Click += new System.EventHandler(this.deleteELength_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(62, 777);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 15);
            this.label6.TabIndex = 26;
            this.label6.Text = "Copies && Generators";
            // 
            // crossfade
            // 
            this.crossfade.Location = new System.Drawing.Point(14, 802);
            this.crossfade.Name = "crossfade";
            this.crossfade.Size = new System.Drawing.Size(200, 28);
            this.crossfade.TabIndex = 27;
            this.crossfade.Text = "Add Crossfade";
            this.crossfade.UseVisualStyleBackColor = true;
            this.crossfade.Click += new System.EventHandler(this.crossfade_Click);
            // 
            // trans2crossfade
            // 
            this.trans2crossfade.Location = new System.Drawing.Point(14, 836);
            this.trans2crossfade.Name = "trans2crossfade";
            this.trans2crossfade.Size = new System.Drawing.Size(200, 28);
            this.trans2crossfade.TabIndex = 28;
            this.trans2crossfade.Text = "Transitions To Crossfades";
            this.trans2crossfade.UseVisualStyleBackColor = true;
            this.trans2crossfade.Click += new System.EventHandler(this.trans2crossfade_Click);
            // 
            // copyEvntMarkers
            // 
            this.copyEvntMarkers.Location = new System.Drawing.Point(14, 870);
            this.copyEvntMarkers.Name = "copyEvntMarkers";
            this.copyEvntMarkers.Size = new System.Drawing.Size(200, 28);
            this.copyEvntMarkers.TabIndex = 29;
            this.copyEvntMarkers.Text = "Copy Events At Markers";
            this.copyEvntMarkers.UseVisualStyleBackColor = true;
            this.copyEvntMarkers.Click += new System.EventHandler(this.copyEvntMarkers_Click);
            // 
            // copyEvntRegions
            // 
            this.copyEvntRegions.Location = new System.Drawing.Point(14, 904);
            this.copyEvntRegions.Name = "copyEvntRegions";
            this.copyEvntRegions.Size = new System.Drawing.Size(200, 28);
            this.copyEvntRegions.TabIndex = 30;
            this.copyEvntRegions.Text = "Copy Event Into Regions";
            this.copyEvntRegions.UseVisualStyleBackColor = true;
            this.copyEvntRegions.Click += new System.EventHandler(this.copyEvntRegions_Click);
            // 
            // freezeFrame
            // 
            this.freezeFrame.Location = new System.Drawing.Point(14, 938);
            this.freezeFrame.Name = "freezeFrame";
            this.freezeFrame.Size = new System.Drawing.Size(200, 28);
            this.freezeFrame.TabIndex = 31;
            this.freezeFrame.Text = "Freeze Last Frame";
            this.freezeFrame.UseVisualStyleBackColor = true;
            this.freezeFrame.Click += new System.EventHandler(this.freezeFrame_Click);
            // 
            // freezeUnfreeze
            // 
            this.freezeUnfreeze.Location = new System.Drawing.Point(14, 972);
            this.freezeUnfreeze.Name = "freezeUnfreeze";
            this.freezeUnfreeze.Size = new System.Drawing.Size(200, 28);
            this.freezeUnfreeze.TabIndex = 32;
            this.freezeUnfreeze.Text = "Freeze / Unfreeze";
            this.freezeUnfreeze.UseVisualStyleBackColor = true;
            this.freezeUnfreeze.Click += new System.EventHandler(this.freezeUnfreeze_Click);
            // 
            // matchEventLength
            // 
            this.matchEventLength.Location = new System.Drawing.Point(14, 1006);
            this.matchEventLength.Name = "matchEventLength";
            this.matchEventLength.Size = new System.Drawing.Size(200, 28);
            this.matchEventLength.TabIndex = 33;
            this.matchEventLength.Text = "Match Generator Length";
            this.matchEventLength.UseVisualStyleBackColor = true;
            this.matchEventLength.Click += new System.EventHandler(this.matchEventLength_Click);
            // 
            // resizeGenerator
            // 
            this.resizeGenerator.Location = new System.Drawing.Point(14, 1040);
            this.resizeGenerator.Name = "resizeGenerator";
            this.resizeGenerator.Size = new System.Drawing.Size(200, 28);
            this.resizeGenerator.TabIndex = 34;
            this.resizeGenerator.Text = "Resize Generators";
            this.resizeGenerator.UseVisualStyleBackColor = true;
            this.resizeGenerator.Click += new System.EventHandler(this.resizeGenerator_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(62, 1080);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(100, 15);
            this.label7.TabIndex = 35;
            this.label7.Text = "Markers && Regions";
            // 
            // addMSelection
            // 
            this.addMSelection.Location = new System.Drawing.Point(14, 1105);
            this.addMSelection.Name = "addMSelection";
            this.addMSelection.Size = new System.Drawing.Size(200, 28);
            this.addMSelection.TabIndex = 36;
            this.addMSelection.Text = "Markers In Time Selection";
            this.addMSelection.UseVisualStyleBackColor = true;
            this.addMSelection.Click += new System.EventHandler(this.addMSelection_Click);
            // 
            // addMatEventStart
            // 
            this.addMatEventStart.Location = new System.Drawing.Point(14, 1139);
            this.addMatEventStart.Name = "addMatEventStart";
            this.addMatEventStart.Size = new System.Drawing.Size(200, 28);
            this.addMatEventStart.TabIndex = 37;
            this.addMatEventStart.Text = "Markers At Event Starts";
            this.addMatEventStart.UseVisualStyleBackColor = true;
            this.addMatEventStart.Click += new System.EventHandler(this.addMatEventStart_Click);
            // 
            // addMatEventEnd
            // 
            this.addMatEventEnd.Location = new System.Drawing.Point(14, 1173);
            this.addMatEventEnd.Name = "addMatEventEnd";
            this.addMatEventEnd.Size = new System.Drawing.Size(200, 28);
            this.addMatEventEnd.TabIndex = 38;
            this.addMatEventEnd.Text = "Markers At Event Ends";
            this.addMatEventEnd.UseVisualStyleBackColor = true;
            this.addMatEventEnd.Click += new System.EventHandler(this.addMatEventEnd_Click);
            // 
            // addRegionEvents
            // 
            this.addRegionEvents.Location = new System.Drawing.Point(14, 1207);
            this.addRegionEvents.Name = "addRegionEvents";
            this.addRegionEvents.Size = new System.Drawing.Size(200, 28);
            this.addRegionEvents.TabIndex = 39;
            this.addRegionEvents.Text = "Regions On Events";
            this.addRegionEvents.UseVisualStyleBackColor = true;
            this.addRegionEvents.Click += new System.EventHandler(this.addRegionEvents_Click);
            // 
            // regionLabels
            // 
            this.regionLabels.Location = new System.Drawing.Point(14, 1241);
            this.regionLabels.Name = "regionLabels";
            this.regionLabels.Size = new System.Drawing.Size(200, 28);
            this.regionLabels.TabIndex = 40;
            this.regionLabels.Text = "Region Labels";
            this.regionLabels.UseVisualStyleBackColor = true;
            this.regionLabels.Click += new System.EventHandler(this.regionLabels_Click);
            // 
            // midPointM
            // 
            this.midPointM.Location = new System.Drawing.Point(14, 1275);
            this.midPointM.Name = "midPointM";
            this.midPointM.Size = new System.Drawing.Size(200, 28);
            this.midPointM.TabIndex = 41;
            this.midPointM.Text = "Midpoint Marker";
            this.midPointM.UseVisualStyleBackColor = true;
            this.midPointM.Click += new System.EventHandler(this.midPointM_Click);
            // 
            // deleteSRegions
            // 
            this.deleteSRegions.Location = new System.Drawing.Point(14, 1309);
            this.deleteSRegions.Name = "deleteSRegions";
            this.deleteSRegions.Size = new System.Drawing.Size(200, 28);
            this.deleteSRegions.TabIndex = 42;
            this.deleteSRegions.Text = "Delete Chosen Regions";
            this.deleteSRegions.UseVisualStyleBackColor = true;
            this.deleteSRegions.Click += new System.EventHandler(this.deleteSRegions_Click);
            // 
            // deleteMarkers
            // 
            this.deleteMarkers.Location = new System.Drawing.Point(14, 1343);
            this.deleteMarkers.Name = "deleteMarkers";
            this.deleteMarkers.Size = new System.Drawing.Size(200, 28);
            this.deleteMarkers.TabIndex = 43;
            this.deleteMarkers.Text = "Delete All Markers";
            this.deleteMarkers.UseVisualStyleBackColor = true;
            this.deleteMarkers.Click += new System.EventHandler(this.deleteMarkers_Click);
            // 
            // deleteRegions
            // 
            this.deleteRegions.Location = new System.Drawing.Point(14, 1377);
            this.deleteRegions.Name = "deleteRegions";
            this.deleteRegions.Size = new System.Drawing.Size(200, 28);
            this.deleteRegions.TabIndex = 44;
            this.deleteRegions.Text = "Delete All Regions";
            this.deleteRegions.UseVisualStyleBackColor = true;
            this.deleteRegions.Click += new System.EventHandler(this.deleteRegions_Click);
            // 
            // exportMarkers
            // 
            this.exportMarkers.Location = new System.Drawing.Point(14, 1411);
            this.exportMarkers.Name = "exportMarkers";
            this.exportMarkers.Size = new System.Drawing.Size(200, 28);
            this.exportMarkers.TabIndex = 45;
            this.exportMarkers.Text = "Export Markers CSV";
            this.exportMarkers.UseVisualStyleBackColor = true;
            this.exportMarkers.Click += new System.EventHandler(this.exportMarkers_Click);
            // 
            // importMarkers
            // 
            this.importMarkers.Location = new System.Drawing.Point(14, 1445);
            this.importMarkers.Name = "importMarkers";
            this.importMarkers.Size = new System.Drawing.Size(200, 28);
            this.importMarkers.TabIndex = 46;
            this.importMarkers.Text = "Import Markers CSV";
            this.importMarkers.UseVisualStyleBackColor = true;
            this.importMarkers.Click += new System.EventHandler(this.importMarkers_Click);
            // 
            // splitAtMark
            // 
            this.splitAtMark.Location = new System.Drawing.Point(14, 1479);
            this.splitAtMark.Name = "splitAtMark";
            this.splitAtMark.Size = new System.Drawing.Size(200, 28);
            this.splitAtMark.TabIndex = 47;
            this.splitAtMark.Text = "Split At Markers";
            this.splitAtMark.UseVisualStyleBackColor = true;
            this.splitAtMark.Click += new System.EventHandler(this.splitAtMark_Click);
            // 
            // splitAtRegions
            // 
            this.splitAtRegions.Location = new System.Drawing.Point(14, 1513);
            this.splitAtRegions.Name = "splitAtRegions";
            this.splitAtRegions.Size = new System.Drawing.Size(200, 28);
            this.splitAtRegions.TabIndex = 48;
            this.splitAtRegions.Text = "Split At Regions";
            this.splitAtRegions.UseVisualStyleBackColor = true;
            this.splitAtRegions.Click += new System.EventHandler(this.splitAtRegions_Click);
            // 
            // snapAtMark
            // 
            this.snapAtMark.Location = new System.Drawing.Point(14, 1547);
            this.snapAtMark.Name = "snapAtMark";
            this.snapAtMark.Size = new System.Drawing.Size(200, 28);
            this.snapAtMark.TabIndex = 49;
            this.snapAtMark.Text = "Snapshots At Markers";
            this.snapAtMark.UseVisualStyleBackColor = true;
            this.snapAtMark.Click += new System.EventHandler(this.snapAtMark_Click);
            // 
            // detectBlank
            // 
            this.detectBlank.Location = new System.Drawing.Point(14, 1581);
            this.detectBlank.Name = "detectBlank";
            this.detectBlank.Size = new System.Drawing.Size(200, 28);
            this.detectBlank.TabIndex = 50;
            this.detectBlank.Text = "Detect Blank Spaces";
            this.detectBlank.UseVisualStyleBackColor = true;
            this.detectBlank.Click += new System.EventHandler(this.detectBlank_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label8.Location = new System.Drawing.Point(62, 1621);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(100, 15);
            this.label8.TabIndex = 51;
            this.label8.Text = "Pan/Crop";
            // 
            // matchOutput
            // 
            this.matchOutput.Location = new System.Drawing.Point(14, 1646);
            this.matchOutput.Name = "matchOutput";
            this.matchOutput.Size = new System.Drawing.Size(200, 28);
            this.matchOutput.TabIndex = 52;
            this.matchOutput.Text = "Match Output Aspect";
            this.matchOutput.UseVisualStyleBackColor = true;
            this.matchOutput.Click += new System.EventHandler(this.matchOutput_Click);
            // 
            // resetPAN
            // 
            this.resetPAN.Location = new System.Drawing.Point(14, 1680);
            this.resetPAN.Name = "resetPAN";
            this.resetPAN.Size = new System.Drawing.Size(200, 28);
            this.resetPAN.TabIndex = 53;
            this.resetPAN.Text = "Reset Pan/Crop";
            this.resetPAN.UseVisualStyleBackColor = true;
            this.resetPAN.Click += new System.EventHandler(this.resetPAN_Click);
            // 
            // panKeysD
            // 
            this.panKeysD.Location = new System.Drawing.Point(14, 1714);
            this.panKeysD.Name = "panKeysD";
            this.panKeysD.Size = new System.Drawing.Size(200, 28);
            this.panKeysD.TabIndex = 54;
            this.panKeysD.Text = "Distribute Pan Keys";
            this.panKeysD.UseVisualStyleBackColor = true;
            this.panKeysD.Click += new System.EventHandler(this.panKeysD_Click);
            // 
            // panKeysL
            // 
            this.panKeysL.Location = new System.Drawing.Point(14, 1748);
            this.panKeysL.Name = "panKeysL";
            this.panKeysL.Size = new System.Drawing.Size(200, 28);
            this.panKeysL.TabIndex = 55;
            this.panKeysL.Text = "Loop Pan Keys";
            this.panKeysL.UseVisualStyleBackColor = true;
            this.panKeysL.Click += new System.EventHandler(this.panKeysL_Click);
            // 
            // setPANkey
            // 
            this.setPANkey.Location = new System.Drawing.Point(14, 1782);
            this.setPANkey.Name = "setPANkey";
            this.setPANkey.Size = new System.Drawing.Size(200, 28);
            this.setPANkey.TabIndex = 56;
            this.setPANkey.Text = "Last Pan Key To End";
            this.setPANkey.UseVisualStyleBackColor = true;
            this.setPANkey.Click += new System.EventHandler(this.setPANkey_Click);
            // 
            // swapPAN
            // 
            this.swapPAN.Location = new System.Drawing.Point(14, 1816);
            this.swapPAN.Name = "swapPAN";
            this.swapPAN.Size = new System.Drawing.Size(200, 28);
            this.swapPAN.TabIndex = 57;
            this.swapPAN.Text = "Swap Pan Keys";
            this.swapPAN.UseVisualStyleBackColor = true;
            this.swapPAN.Click += new System.EventHandler(this.swapPAN_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label9.Location = new System.Drawing.Point(62, 1856);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(100, 15);
            this.label9.TabIndex = 58;
            this.label9.Text = "Effects && Keyframes";
            // 
            // ofxKeysD
            // 
            this.ofxKeysD.Location = new System.Drawing.Point(14, 1881);
            this.ofxKeysD.Name = "ofxKeysD";
            this.ofxKeysD.Size = new System.Drawing.Size(200, 28);
            this.ofxKeysD.TabIndex = 59;
            this.ofxKeysD.Text = "Distribute FX Keys";
            this.ofxKeysD.UseVisualStyleBackColor = true;
            this.ofxKeysD.Click += new System.EventHandler(this.ofxKeysD_Click);
            // 
            // ofxKeysL
            // 
            this.ofxKeysL.Location = new System.Drawing.Point(14, 1915);
            this.ofxKeysL.Name = "ofxKeysL";
            this.ofxKeysL.Size = new System.Drawing.Size(200, 28);
            this.ofxKeysL.TabIndex = 60;
            this.ofxKeysL.Text = "Loop FX Keys";
            this.ofxKeysL.UseVisualStyleBackColor = true;
            this.ofxKeysL.Click += new System.EventHandler(this.ofxKeysL_Click);
            // 
            // setOFXkey
            // 
            this.setOFXkey.Location = new System.Drawing.Point(14, 1949);
            this.setOFXkey.Name = "setOFXkey";
            this.setOFXkey.Size = new System.Drawing.Size(200, 28);
            this.setOFXkey.TabIndex = 61;
            this.setOFXkey.Text = "Last FX Key To End";
            this.setOFXkey.UseVisualStyleBackColor = true;
            this.setOFXkey.Click += new System.EventHandler(this.setOFXkey_Click);
            // 
            // swapOFX
            // 
            this.swapOFX.Location = new System.Drawing.Point(14, 1983);
            this.swapOFX.Name = "swapOFX";
            this.swapOFX.Size = new System.Drawing.Size(200, 28);
            this.swapOFX.TabIndex = 62;
            this.swapOFX.Text = "Swap FX Keys";
            this.swapOFX.UseVisualStyleBackColor = true;
            this.swapOFX.Click += new System.EventHandler(this.swapOFX_Click);
            // 
            // bypassVFX
            // 
            this.bypassVFX.Location = new System.Drawing.Point(14, 2017);
            this.bypassVFX.Name = "bypassVFX";
            this.bypassVFX.Size = new System.Drawing.Size(200, 28);
            this.bypassVFX.TabIndex = 63;
            this.bypassVFX.Text = "Bypass Video Effects";
            this.bypassVFX.UseVisualStyleBackColor = true;
            this.bypassVFX.Click += new System.EventHandler(this.bypassVFX_Click);
            // 
            // remVFX
            // 
            this.remVFX.Location = new System.Drawing.Point(14, 2051);
            this.remVFX.Name = "remVFX";
            this.remVFX.Size = new System.Drawing.Size(200, 28);
            this.remVFX.TabIndex = 64;
            this.remVFX.Text = "Remove Video Effects";
            this.remVFX.UseVisualStyleBackColor = true;
            this.remVFX.Click += new System.EventHandler(this.remVFX_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label10.Location = new System.Drawing.Point(62, 2091);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(100, 15);
            this.label10.TabIndex = 65;
            this.label10.Text = "Tracks && Project";
            // 
            // deleteEmptyTracks
            // 
            this.deleteEmptyTracks.Location = new System.Drawing.Point(14, 2116);
            this.deleteEmptyTracks.Name = "deleteEmptyTracks";
            this.deleteEmptyTracks.Size = new System.Drawing.Size(200, 28);
            this.deleteEmptyTracks.TabIndex = 66;
            this.deleteEmptyTracks.Text = "Delete Empty Tracks";
            this.deleteEmptyTracks.UseVisualStyleBackColor = true;
            this.deleteEmptyTracks.Click += new System.EventHandler(this.deleteEmptyTracks_Click);
            // 
            // delMuteTracks
            // 
            this.delMuteTracks.Location = new System.Drawing.Point(14, 2150);
            this.delMuteTracks.Name = "delMuteTracks";
            this.delMuteTracks.Size = new System.Drawing.Size(200, 28);
            this.delMuteTracks.TabIndex = 67;
            this.delMuteTracks.Text = "Delete Muted Tracks";
            this.delMuteTracks.UseVisualStyleBackColor = true;
            this.delMuteTracks.Click += new System.EventHandler(this.delMuteTracks_Click);
            // 
            // smartTracks
            // 
            this.smartTracks.Location = new System.Drawing.Point(14, 2184);
            this.smartTracks.Name = "smartTracks";
            this.smartTracks.Size = new System.Drawing.Size(200, 28);
            this.smartTracks.TabIndex = 68;
            this.smartTracks.Text = "Smart Condense Tracks";
            this.smartTracks.UseVisualStyleBackColor = true;
            this.smartTracks.Click += new System.EventHandler(this.smartTracks_Click);
            // 
            // removeAudioStream
            // 
            this.removeAudioStream.Location = new System.Drawing.Point(14, 2218);
            this.removeAudioStream.Name = "removeAudioStream";
            this.removeAudioStream.Size = new System.Drawing.Size(200, 28);
            this.removeAudioStream.TabIndex = 69;
            this.removeAudioStream.Text = "Remove Grouped Audio";
            this.removeAudioStream.UseVisualStyleBackColor = true;
            this.removeAudioStream.Click += new System.EventHandler(this.removeAudioStream_Click);
            // 
            // batchRename
            // 
            this.batchRename.Location = new System.Drawing.Point(14, 2252);
            this.batchRename.Name = "batchRename";
            this.batchRename.Size = new System.Drawing.Size(200, 28);
            this.batchRename.TabIndex = 70;
            this.batchRename.Text = "Batch Rename Events";
            this.batchRename.UseVisualStyleBackColor = true;
            this.batchRename.Click += new System.EventHandler(this.batchRename_Click);
            // 
            // projInfo
            // 
            this.projInfo.Location = new System.Drawing.Point(14, 2286);
            this.projInfo.Name = "projInfo";
            this.projInfo.Size = new System.Drawing.Size(200, 28);
            this.projInfo.TabIndex = 71;
            this.projInfo.Text = "Project Info";
            this.projInfo.UseVisualStyleBackColor = true;
            this.projInfo.Click += new System.EventHandler(this.projInfo_Click);
            // 
            // labelExtra
            // 
            this.labelExtra.AutoSize = true;
            this.labelExtra.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.labelExtra.Location = new System.Drawing.Point(62, 2326);
            this.labelExtra.Name = "labelExtra";
            this.labelExtra.Size = new System.Drawing.Size(100, 15);
            this.labelExtra.TabIndex = 72;
            this.labelExtra.Text = "Media";
            // 
            // cleanUnusedMedia
            // 
            this.cleanUnusedMedia.Location = new System.Drawing.Point(14, 2351);
            this.cleanUnusedMedia.Name = "cleanUnusedMedia";
            this.cleanUnusedMedia.Size = new System.Drawing.Size(200, 28);
            this.cleanUnusedMedia.TabIndex = 73;
            this.cleanUnusedMedia.Text = "Clean Unused Media";
            this.cleanUnusedMedia.UseVisualStyleBackColor = true;
            this.cleanUnusedMedia.Click += new System.EventHandler(this.cleanUnusedMedia_Click);
            // 
            // collectMedia
            // 
            this.collectMedia.Location = new System.Drawing.Point(14, 2385);
            this.collectMedia.Name = "collectMedia";
            this.collectMedia.Size = new System.Drawing.Size(200, 28);
            this.collectMedia.TabIndex = 74;
            this.collectMedia.Text = "Collect Project Media";
            this.collectMedia.UseVisualStyleBackColor = true;
            this.collectMedia.Click += new System.EventHandler(this.collectMedia_Click);
            // 
            // mostlyUsed
            // 
            this.mostlyUsed.Location = new System.Drawing.Point(14, 2419);
            this.mostlyUsed.Name = "mostlyUsed";
            this.mostlyUsed.Size = new System.Drawing.Size(200, 28);
            this.mostlyUsed.TabIndex = 75;
            this.mostlyUsed.Text = "Mostly Used Files";
            this.mostlyUsed.UseVisualStyleBackColor = true;
            this.mostlyUsed.Click += new System.EventHandler(this.mostlyUsed_Click);
            // 
            // openNested
            // 
            this.openNested.Location = new System.Drawing.Point(14, 2453);
            this.openNested.Name = "openNested";
            this.openNested.Size = new System.Drawing.Size(200, 28);
            this.openNested.TabIndex = 76;
            this.openNested.Text = "Open Nested Projects";
            this.openNested.UseVisualStyleBackColor = true;
            this.openNested.Click += new System.EventHandler(this.openNested_Click);
            // 
            // resizeImagesBtn
            // 
            this.resizeImagesBtn.Location = new System.Drawing.Point(14, 2487);
            this.resizeImagesBtn.Name = "resizeImagesBtn";
            this.resizeImagesBtn.Size = new System.Drawing.Size(200, 28);
            this.resizeImagesBtn.TabIndex = 77;
            this.resizeImagesBtn.Text = "Optimize Large Images";
            this.resizeImagesBtn.UseVisualStyleBackColor = true;
            this.resizeImagesBtn.Click += new System.EventHandler(this.resizeImagesBtn_Click);
            // 
            // VEGASMinitoolsForm
            // 
            this.AutoScroll = true;
            this.Controls.Add(this.resCombo);
            this.Controls.Add(this.fpsCombo);
            this.Controls.Add(this.applyBtn);
            this.Controls.Add(this.lblSearch);
            this.Controls.Add(this.txtSearch);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnSelectDuplicate);
            this.Controls.Add(this.findOffline);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.closeGap);
            this.Controls.Add(this.addGap);
            this.Controls.Add(this.repEvents);
            this.Controls.Add(this.shuffleIMG);
            this.Controls.Add(this.paraEvents);
            this.Controls.Add(this.extendEventToE);
            this.Controls.Add(this.speedLength);
            this.Controls.Add(this.trimHeadTails);
            this.Controls.Add(this.detectLoops);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.grpEvents);
            this.Controls.Add(this.grpOvrEvents);
            this.Controls.Add(this.sortImages);
            this.Controls.Add(this.deleteMEvents);
            this.Controls.Add(this.deleteHEvents);
            this.Controls.Add(this.deleteEAudio);
            this.Controls.Add(this.deleteELength);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.crossfade);
            this.Controls.Add(this.trans2crossfade);
            this.Controls.Add(this.copyEvntMarkers);
            this.Controls.Add(this.copyEvntRegions);
            this.Controls.Add(this.freezeFrame);
            this.Controls.Add(this.freezeUnfreeze);
            this.Controls.Add(this.matchEventLength);
            this.Controls.Add(this.resizeGenerator);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.addMSelection);
            this.Controls.Add(this.addMatEventStart);
            this.Controls.Add(this.addMatEventEnd);
            this.Controls.Add(this.addRegionEvents);
            this.Controls.Add(this.regionLabels);
            this.Controls.Add(this.midPointM);
            this.Controls.Add(this.deleteSRegions);
            this.Controls.Add(this.deleteMarkers);
            this.Controls.Add(this.deleteRegions);
            this.Controls.Add(this.exportMarkers);
            this.Controls.Add(this.importMarkers);
            this.Controls.Add(this.splitAtMark);
            this.Controls.Add(this.splitAtRegions);
            this.Controls.Add(this.snapAtMark);
            this.Controls.Add(this.detectBlank);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.matchOutput);
            this.Controls.Add(this.resetPAN);
            this.Controls.Add(this.panKeysD);
            this.Controls.Add(this.panKeysL);
            this.Controls.Add(this.setPANkey);
            this.Controls.Add(this.swapPAN);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.ofxKeysD);
            this.Controls.Add(this.ofxKeysL);
            this.Controls.Add(this.setOFXkey);
            this.Controls.Add(this.swapOFX);
            this.Controls.Add(this.bypassVFX);
            this.Controls.Add(this.remVFX);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.deleteEmptyTracks);
            this.Controls.Add(this.delMuteTracks);
            this.Controls.Add(this.smartTracks);
            this.Controls.Add(this.removeAudioStream);
            this.Controls.Add(this.batchRename);
            this.Controls.Add(this.projInfo);
            this.Controls.Add(this.labelExtra);
            this.Controls.Add(this.cleanUnusedMedia);
            this.Controls.Add(this.collectMedia);
            this.Controls.Add(this.mostlyUsed);
            this.Controls.Add(this.openNested);
            this.Controls.Add(this.resizeImagesBtn);
            this.Name = "VEGASMinitoolsForm";
            this.Size = new System.Drawing.Size(250, 600);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
