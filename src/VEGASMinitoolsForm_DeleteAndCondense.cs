/*
 * Deletes, shuffles and condenses timeline events and tracks in a VEGAS project, using small modal
 * WinForms dialogs to gather options first. Each command returns early on cancel or on an empty
 * selection, and only then changes the project. Removals gather events or tracks into a list and
 * remove them after the scan, so a collection is never changed while it is being enumerated. The
 * condense path splits the track list into zones bounded by adjustment barriers and works from the
 * bottom track up. In each zone it moves events from a lower track into the nearest matching track
 * above when nothing overlaps, drops tracks left empty, and passes a small struct holding the
 * Vegas instance by ref. DeleteHiddenEvents shares the class fields selectedTracks and
 * processFullProject with the helpers it calls.
 */
using ScriptPortal.Vegas;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Timers;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        /// <summary>
        /// Bundles the Vegas instance so the condense helpers can pass one value by ref; it holds
        /// no other state.
        /// </summary>
        private struct SmartTrackCondenseState
        {
            /// <summary>
            /// Set once in SmartCondenseTracks before any zone is processed; every condense helper
            /// reads the project's track list through it.
            /// </summary>
            public Vegas SmartTrackCondense_vegas;
        }

        // Helper methods
        static int PromptForPositiveInt(string prompt, int numberOfSelectedEvents)
        {
            // Returns the chosen count, or -1 when the dialog is dismissed, the text is not a
            // positive integer, or anything throws, so callers can treat any negative result as no
            // answer. The selected-event count seeds the default: 3 selected events open the box
            // at 3, while 0 passes an empty default and the box opens at 1.
            try
            {
                int result;
                string defaultValue = numberOfSelectedEvents > 0 ? numberOfSelectedEvents.ToString() : "";
                string userInput = PromptUserForText(prompt, defaultValue);
                // Null comes back when the dialog closed without OK or when PromptUserForText
                // caught an error.
                if (userInput == null) return -1;
                if (int.TryParse(userInput, out result) && result > 0)
                {
                    return result;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occurred while getting user input: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
        }


        /// <summary>
        /// Although it returns text, it shows a numeric spinner with a minimum of 1 and returns the
        /// value as a string on OK, or null on close or error. The default must be empty or an
        /// integer string; anything else makes int.Parse throw, and the catch turns that into an
        /// error box and a null result.
        /// </summary>
        static string PromptUserForText(string prompt, string defaultValue)
        {
            try
            {
                using (Form promptForm = new Form())
                {
                    TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
                    tableLayoutPanel.Dock = DockStyle.Fill;

                    Label promptLabel = new Label() { Text = prompt, Width = 200 };

                    // Maximum is raised before Value is assigned, so a default above the
                    // control's default 100 fits; an empty default shows the minimum, 1.
                    int defaultCount = defaultValue == "" ? 1 : int.Parse(defaultValue);
                    NumericUpDown numericUpDown = new NumericUpDown()
                    {
                        Width = 120,
                        Maximum = Math.Max(100, defaultCount),
                        Value = defaultCount,
                        Minimum = 1
                    };

                    Button okButton = new Button() { Text = "Repeat", Width = 120 };
                    // The button, which is also the AcceptButton, closes the dialog with OK by
                    // setting DialogResult, and that ends ShowDialog.
                    okButton.Click += (sender, e) => { promptForm.DialogResult = DialogResult.OK; };

                    numericUpDown.KeyPress += (sender, e) =>
                    {
                        // Enter typed in the spinner closes with OK as well; marking the key
                        // handled stops the control from processing it further.
                        if (e.KeyChar == '\r')
                        {
                            promptForm.DialogResult = DialogResult.OK;
                            e.Handled = true;
                        }
                    };

                    tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                    // Three fixed rows give 15 px to the label and 25 px each to the spinner and
                    // the button; the single column takes the full width.
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 15));
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));

                    tableLayoutPanel.Controls.Add(promptLabel, 0, 0);
                    tableLayoutPanel.Controls.Add(numericUpDown, 0, 1);
                    tableLayoutPanel.Controls.Add(okButton, 0, 2);
                    tableLayoutPanel.SetColumnSpan(okButton, 1);

                    promptForm.Controls.Add(tableLayoutPanel);

                    promptForm.StartPosition = FormStartPosition.CenterScreen;
                    promptForm.ClientSize = new Size(150, 70);
                    promptForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                    promptForm.MaximizeBox = false;
                    promptForm.MinimizeBox = false;
                    promptForm.ShowInTaskbar = false;
                    // The title-bar close box stays, and closing with it gives a non-OK result,
                    // which becomes null below.
                    promptForm.ControlBox = true;
                    promptForm.AcceptButton = okButton;

                    DialogResult dialogResult = promptForm.ShowDialog();
                    // Value is a decimal; PromptForPositiveInt parses this string back with
                    // int.TryParse.
                    return dialogResult == DialogResult.OK ? numericUpDown.Value.ToString() : null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occurred while prompting user: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Reorders the selected events at random, keeping each event group together, and lays them
        /// end to end from the start of the first group collected. Groups are collected in track
        /// order and then in event order within a track, so the anchor is the first selected event
        /// found that way, not necessarily the earliest on the timeline.
        /// </summary>
        static void ShuffleSelectedEventGroups(Vegas ShuffleEvents_vegas)
        {
            try
            {
                List<List<TrackEvent>> selectedEvents = new List<List<TrackEvent>>();
                List<Timecode> eventPositions = new List<Timecode>();

                foreach (Track track in ShuffleEvents_vegas.Project.Tracks)
                {
                    foreach (TrackEvent evt in track.Events)
                    {
                        if (evt.Selected)
                        {
                            // A grouped event adds its whole group once; later members are found
                            // by Contains and skipped, so the members move as one unit.
                            if (evt.IsGrouped)
                            {
                                // Check if this event's group is already added
                                bool groupAlreadyAdded = false;
                                foreach (List<TrackEvent> group in selectedEvents)
                                {
                                    if (group.Contains(evt))
                                    {
                                        groupAlreadyAdded = true;
                                        break;
                                    }
                                }
                                if (!groupAlreadyAdded)
                                {
                                    // Add all events in the group
                                    List<TrackEvent> group = new List<TrackEvent>();
                                    // Every member of evt.Group is added without checking
                                    // Selected, so a partly selected group moves whole.
                                    foreach (TrackEvent groupedEvt in evt.Group)
                                    {
                                        group.Add(groupedEvt);
                                    }
                                    selectedEvents.Add(group);
                                    // Each unit records the Start of its first member, but only
                                    // eventPositions[0] is used later, as the anchor.
                                    eventPositions.Add(group[0].Start);
                                }
                            }
                            else
                            {
                                selectedEvents.Add(new List<TrackEvent> { evt });
                                eventPositions.Add(evt.Start);
                            }
                        }
                    }
                }

                if (selectedEvents.Count == 0)
                {
                    MessageBox.Show("No selected events found to randomize.");
                    return;
                }

                // Shuffle the list of event groups
                Random rng = new Random();
                // This is a Fisher–Yates shuffle: each step swaps slot i with a random slot in
                // 0..i, so every order is equally likely. With only one unit the loop body never
                // runs.
                for (int i = selectedEvents.Count - 1; i > 0; i--)
                {
                    int randomIndex = rng.Next(i + 1);
                    List<TrackEvent> temp = selectedEvents[i];
                    selectedEvents[i] = selectedEvents[randomIndex];
                    selectedEvents[randomIndex] = temp;
                }

                // Reposition groups sequentially, without gaps or overlap
                Timecode position = eventPositions[0];
                // With the anchor at 10 s and shuffled units of 4 s and 2 s, the first unit starts
                // at 10 s and the second at 14 s. Every member of a unit gets the same Start, and
                // the advance uses the first member's Length.
                foreach (List<TrackEvent> group in selectedEvents)
                {
                    try
                    {
                        foreach (TrackEvent evt in group)
                        {
                            evt.Start = position;
                        }
                        // Move position forward by group's length to avoid overlap
                        position += group[0].Length;
                    }
                    catch (Exception ex)
                    {
                        // A failure is reported and the loop goes on with later units. If the
                        // failure happens while starts are being set, the position is not
                        // advanced, so the next unit takes the same slot.
                        MessageBox.Show("Error while placing event group: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                // This only lists the final Start of each event in shuffled order; the project has
                // already been changed.
                Console.WriteLine("Shuffled event groups (with video/audio kept together and no overlap):");
                foreach (var group in selectedEvents)
                {
                    foreach (var evt in group)
                    {
                        Console.WriteLine($"Event: {evt.Name}, Position: {evt.Start}");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Asks whether to work on the whole project or only on checked video tracks, then runs a
        /// fixed chain of helpers on the project. Cancelling the dialog, or choosing the track
        /// option and checking nothing, returns before any project change.
        /// </summary>
        private void DeleteHiddenEvents(Vegas DeleteHiddenEvents_vegas)
        {
            // These class fields are reset on every call so a previous run's choices do not carry
            // over; MuteHiddenEvents receives both later.
            selectedTracks.Clear(); // Clear previous selections
            processFullProject = true; // Default

            using (Form optionsForm = new Form())
            {
                optionsForm.Text = "Delete Hidden Events Options";
                optionsForm.Size = new System.Drawing.Size(400, 340);
                optionsForm.StartPosition = FormStartPosition.CenterParent;
                optionsForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                optionsForm.MaximizeBox = false;

                // Radio buttons for processing options
                RadioButton rbFullProject = new RadioButton()
                {
                    Text = "Delete Hidden Events From Full Project",
                    Location = new System.Drawing.Point(20, 20),
                    AutoSize = true,
                    Checked = true
                };

                RadioButton rbSelected = new RadioButton()
                {
                    Text = "Considering Only Events From Selected Tracks",
                    Location = new System.Drawing.Point(20, 50),
                    AutoSize = true
                };

                CheckedListBox DeleteHiddenEvents_chkTracks = new CheckedListBox()
                {
                    Location = new System.Drawing.Point(40, 80),
                    Size = new System.Drawing.Size(320, 140),
                    Enabled = false,
                    CheckOnClick = true
                };

                // The track list can be edited only while the selected-tracks option is on.
                rbSelected.CheckedChanged += (DeleteHiddenEvents_s, DeleteHiddenEvents_e) => DeleteHiddenEvents_chkTracks.Enabled = rbSelected.Checked;

                // Populate tracks
                foreach (Track track in DeleteHiddenEvents_vegas.Project.Tracks)
                {
                    // Only video tracks are offered, and a track's current selection pre-checks
                    // its entry.
                    if (track.IsVideo())
                    {
                        string trackName = string.IsNullOrEmpty(track.Name) ? $"Track {track.Index + 1}" : track.Name;
                        // Entries are written as "index: name" so the index can be read back after
                        // the dialog. An empty Name falls back to a 1-based label, so index 0
                        // shows "0: Track 1".
                        int itemIndex = DeleteHiddenEvents_chkTracks.Items.Add($"{track.Index}: {trackName}");
                        if (track.Selected)
                        {
                            DeleteHiddenEvents_chkTracks.SetItemChecked(itemIndex, true);
                        }
                    }
                }

                // OK and Cancel buttons
                Button DeleteHiddenEvents_okButton = new Button()
                {
                    Text = "OK",
                    Location = new System.Drawing.Point(190, 250),
                    DialogResult = DialogResult.OK
                };

                Button DeleteHiddenEvents_cancelButton = new Button()
                {
                    Text = "Cancel",
                    Location = new System.Drawing.Point(280, 250),
                    DialogResult = DialogResult.Cancel
                };

                optionsForm.Controls.Add(rbFullProject);
                optionsForm.Controls.Add(rbSelected);
                optionsForm.Controls.Add(DeleteHiddenEvents_chkTracks);
                optionsForm.Controls.Add(DeleteHiddenEvents_okButton);
                optionsForm.Controls.Add(DeleteHiddenEvents_cancelButton);

                optionsForm.AcceptButton = DeleteHiddenEvents_okButton;
                optionsForm.CancelButton = DeleteHiddenEvents_cancelButton;

                if (optionsForm.ShowDialog() == DialogResult.OK)
                {
                    // In full-project mode the checked list is ignored, even if items in it are
                    // checked.
                    processFullProject = rbFullProject.Checked;

                    if (!processFullProject)
                    {
                        foreach (string itemText in DeleteHiddenEvents_chkTracks.CheckedItems)
                        {
                            // Only the text before the first colon is parsed, so a track name that
                            // itself contains colons still yields the right index.
                            int trackIndex = int.Parse(itemText.Split(':')[0]);
                            selectedTracks.Add(DeleteHiddenEvents_vegas.Project.Tracks[trackIndex]);
                        }

                        // Check if no tracks were selected
                        if (selectedTracks.Count == 0)
                        {
                            MessageBox.Show("No tracks were selected. Operation canceled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }
                else
                {
                    return;
                }
            }

            // Execute the operations
            try
            {
                // Both branches call the same marker and split helpers; they differ in which
                // events are selected when the markers are added. In selected mode only the chosen
                // tracks' events are selected for the marker steps, and every event is selected
                // again before the split step.
                if (processFullProject)
                {
                    // Full project processing (all tracks)
                    SelectAllEvents(DeleteHiddenEvents_vegas);
                    AddMarkersToEventStart(DeleteHiddenEvents_vegas);
                    AddMarkersToEventEnd(DeleteHiddenEvents_vegas);
                    SplitAtMarkersHelper(DeleteHiddenEvents_vegas);
                }
                else
                {
                    // Selected tracks processing
                    DeselectAllEvents(DeleteHiddenEvents_vegas);
                    SelectEventsOnTracks(DeleteHiddenEvents_vegas, selectedTracks);
                    AddMarkersToEventStart(DeleteHiddenEvents_vegas);
                    AddMarkersToEventEnd(DeleteHiddenEvents_vegas);
                    SelectAllEvents(DeleteHiddenEvents_vegas);
                    SplitAtMarkersHelper(DeleteHiddenEvents_vegas);
                }

                // Clears every marker in the project, not only those the previous steps added,
                // before the mute and delete steps.
                DeleteHiddenEvents_vegas.Project.Markers.Clear();

                MuteHiddenEvents(DeleteHiddenEvents_vegas, processFullProject, selectedTracks);
                DeleteMutedEvents(DeleteHiddenEvents_vegas);

                DeleteEmptyTracks(DeleteHiddenEvents_vegas);

                DeleteHiddenEvents_vegas.UpdateUI();
            }
            catch (Exception ex)
            {
                // Any exception in the chain shows its message and skips the success box; steps
                // that already ran are not undone here.
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            MessageBox.Show("Hidden events deleted successfully", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Clears selection on every event in every track, so the selection that follows comes only
        /// from the chosen tracks.
        /// </summary>
        static void DeselectAllEvents(Vegas vegas)
        {
            foreach (Track track in vegas.Project.Tracks)
            {
                foreach (TrackEvent evt in track.Events)
                {
                    evt.Selected = false;
                }
            }
        }

        /// <summary>
        /// Sets each event's selection from its track: events on listed tracks are selected and all
        /// others deselected. Matching uses List.Contains against tracks that DeleteHiddenEvents
        /// takes from Project.Tracks.
        /// </summary>
        static void SelectEventsOnTracks(Vegas vegas, List<Track> tracksToSelect)
        {
            foreach (Track track in vegas.Project.Tracks)
            {
                bool shouldSelect = tracksToSelect.Contains(track);
                foreach (TrackEvent evt in track.Events)
                {
                    evt.Selected = shouldSelect;
                }
            }
        }

        /// <summary>
        /// Scans only until one selected audio event is found, to decide whether to ask at all.
        /// After a Yes it removes selected audio events that are not locked and reports how many
        /// were removed.
        /// </summary>
        private void DeleteSelectedAudioEvents(Vegas DeleteAudioEvents_vegas)
        {
            bool hasSelectedAudio = false;

            // Check if there are any selected audio events
            foreach (Track track in DeleteAudioEvents_vegas.Project.Tracks)
            {
                foreach (TrackEvent evt in track.Events)
                {
                    if (evt.IsAudio() && evt.Selected)
                    {
                        hasSelectedAudio = true;
                        // This break leaves only the inner loop; the check after that loop leaves
                        // the outer one.
                        break;
                    }
                }
                if (hasSelectedAudio) break;
            }

            if (!hasSelectedAudio)
            {
                MessageBox.Show("No selected audio events found in the project.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Confirm deletion
            DialogResult result = MessageBox.Show(
                "This will remove all selected unlocked audio events. Do you want to proceed?",
                "Warning",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning
            );

            // The box offers only Yes and No, so only an explicit No cancels.
            if (result == DialogResult.No)
            {
                return;
            }

            int deletedCount = 0;

            // Delete selected and unlocked audio events
            foreach (Track track in DeleteAudioEvents_vegas.Project.Tracks)
            {
                // Events are gathered first and removed after the scan, because removing from
                // track.Events while enumerating it would change the collection mid-loop.
                List<TrackEvent> toDelete = new List<TrackEvent>();

                foreach (TrackEvent evt in track.Events)
                {
                    if (evt.IsAudio() && evt.Selected && !evt.Locked)
                    {
                        toDelete.Add(evt);
                    }
                }

                foreach (TrackEvent evt in toDelete)
                {
                    track.Events.Remove(evt);
                    deletedCount++;
                }

                DeleteEmptyTracks(DeleteAudioEvents_vegas);
                RemoveEmptyAudioTracks(DeleteAudioEvents_vegas);
                DeleteAudioEvents_vegas.UpdateUI();
            }

            // Locked events are not counted, so the number can be lower than the number selected.
            string message = "Deleted " + deletedCount.ToString() + " selected audio events along with empty tracks";
            MessageBox.Show(message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Removes selected events whose length is at or below a user-chosen number of seconds,
        /// track by track, with no confirmation and no success message.
        /// </summary>
        private void DeleteEventsShorterThanLimit(Vegas DeleteEventsByLength_vegas)
        {
            try
            {
                List<TrackEvent> selectedEvents = GetSelectedEvents(DeleteEventsByLength_vegas);
                if (selectedEvents == null || selectedEvents.Count == 0)
                {
                    MessageBox.Show("No events selected.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // PromptForShortLength returns -1 on cancel, so cancelling shows the invalid-value
                // message and nothing is removed.
                double deleteSeconds = PromptForShortLength();
                if (deleteSeconds < 0)
                {
                    MessageBox.Show("Invalid delete seconds value.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Counts the selected events across all tracks, separately from the
                // GetSelectedEvents result.
                int selectedCount = 0;
                foreach (Track track in DeleteEventsByLength_vegas.Project.Tracks)
                {
                    foreach (TrackEvent evt in track.Events)
                    {
                        if (evt.Selected)
                            selectedCount++;
                    }
                }

                if (selectedCount == 0)
                {
                    MessageBox.Show("No events selected for deletion.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                foreach (Track track in DeleteEventsByLength_vegas.Project.Tracks)
                {
                    List<TrackEvent> toDelete = new List<TrackEvent>();
                    foreach (TrackEvent evt in track.Events)
                    {
                        if (evt.Selected)
                        {
                            // The value is in milliseconds despite the variable's name, which is
                            // why the limit is scaled by 1000. The test is inclusive: a limit of 2
                            // removes events of 2000 ms and shorter, and a limit of 0 removes only
                            // zero-length events.
                            double eventLengthInSeconds = evt.Length.ToMilliseconds();
                            if (eventLengthInSeconds <= deleteSeconds * 1000)
                            {
                                toDelete.Add(evt);
                            }
                        }
                    }

                    foreach (TrackEvent evt in toDelete)
                    {
                        track.Events.Remove(evt);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while deleting short events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// Shows a spinner from 0 to 100 that starts at 0, and returns its value as a double on OK,
        /// or -1 on Cancel, on close or on an error.
        /// </summary>
        static double PromptForShortLength()
        {
            try
            {
                using (Form promptForm = new Form())
                {
                    Label label = new Label();
                    NumericUpDown numericUpDown = new NumericUpDown();
                    Button okButton = new Button();
                    Button cancelButton = new Button();

                    promptForm.Text = "Specify Short Length";
                    label.Text = "Enter length of events to delete:";
                    numericUpDown.Minimum = 0;
                    numericUpDown.Maximum = 100;
                    numericUpDown.Value = 0;
                    okButton.Text = "OK";
                    cancelButton.Text = "Cancel";

                    okButton.DialogResult = DialogResult.OK;
                    cancelButton.DialogResult = DialogResult.Cancel;

                    label.SetBounds(10, 10, 150, 20);
                    numericUpDown.SetBounds(10, 40, 150, 20);
                    okButton.SetBounds(10, 70, 75, 23);
                    cancelButton.SetBounds(90, 70, 75, 23);

                    label.AutoSize = true;
                    promptForm.ClientSize = new Size(200, 120);
                    promptForm.Controls.AddRange(new Control[] { label, numericUpDown, okButton, cancelButton });
                    // The width is recomputed after the controls are added so the auto-sized label
                    // fits: at least 200 px, or the label's right edge plus 10 px if that is
                    // wider.
                    promptForm.ClientSize = new Size(Math.Max(200, label.Right + 10), promptForm.ClientSize.Height);

                    promptForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                    promptForm.StartPosition = FormStartPosition.CenterScreen;
                    promptForm.MinimizeBox = false;
                    promptForm.MaximizeBox = false;

                    // Enter triggers OK through AcceptButton; the Cancel button closes with Cancel
                    // through its own DialogResult.
                    promptForm.AcceptButton = okButton;
                    DialogResult result = promptForm.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        return (double)numericUpDown.Value;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while getting delete seconds: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
        }

        /// <summary>
        /// Removes every track whose Mute flag is set. Tracks are collected first and removed
        /// afterwards, so the Tracks collection is not changed while it is being enumerated.
        /// </summary>
        static void DeleteMuteTracks(Vegas DeleteMuteTracks_vegas)
        {
            List<Track> tracksToRemove = new List<Track>();
            foreach (Track track in DeleteMuteTracks_vegas.Project.Tracks)
            {
                if (track.Mute)
                {
                    tracksToRemove.Add(track);
                }
            }

            foreach (Track track in tracksToRemove)
            {
                DeleteMuteTracks_vegas.Project.Tracks.Remove(track);
            }
        }

        /// <summary>
        /// Splits the track list into zones bounded by adjustment-barrier tracks and condenses each
        /// zone, working from the bottom zone up. Going bottom-up means any track removed inside a
        /// zone sits below every index still to be visited, so the remaining indices stay valid.
        /// </summary>
        void SmartCondenseTracks(Vegas SmartTrackCondense_vegas)
        {
            SmartTrackCondenseState state;
            state.SmartTrackCondense_vegas = SmartTrackCondense_vegas;
            Tracks allTracks = state.SmartTrackCondense_vegas.Project.Tracks;
            int idxPZ = allTracks.Count - 1;
            // With six tracks where only index 2 is a barrier, zone 3–5 runs first, then index 2
            // is skipped, then zone 0–1 runs, and the loop ends when idxPZ drops below 1. A
            // one-track zone changes nothing, because CondenseZone only takes sources from below
            // the zone's top.
            while (idxPZ > 0)
            {
                if (IsAdjustmentBarrier(allTracks[idxPZ]))     // never start a zone on an adjustment track
                { idxPZ--; continue; }
                int end = idxPZ, start = idxPZ;
                while (start > 0 && !IsAdjustmentBarrier(allTracks[start - 1])) start--;
                CondenseZone(start, end, ref state);
                // Start - 1 is either a barrier, which the skip above handles, or -1 when the zone
                // reached the top of the list.
                idxPZ = start - 1;
            }
        }

        /* Zone processor – operates on an existing track range          */
        void CondenseZone(int start, int end, ref SmartTrackCondenseState state)
        {
            // Walks the zone from its bottom track up to just below its top; the top track can
            // receive events but is never a source.
            Tracks allTracks = state.SmartTrackCondense_vegas.Project.Tracks;
            int srcIdx = end;                     // bottom track in this zone
            while (srcIdx > start)
            {
                Track source = allTracks[srcIdx];
                if (!IsClean(source)) { srcIdx--; continue; }      // nothing to move from a full track

                /* find nearest higher‑indexed **clean** track in same zone
                   but do NOT cross an adjustment barrier */
                Track target = FindUpperCleanTrack(srcIdx - 1, start, ref state);
                if (target == null) { srcIdx--; continue; }           // barrier or no clean track found

                /* move each event individually if no overlap on target */
                var toRemove = new List<TrackEvent>();
                // An event moves only if nothing on any track above the source overlaps it and
                // nothing on the target overlaps it; every other event stays on the source.
                foreach (TrackEvent ev in source.Events)
                {
                    /* skip *and keep* if overlaps on target OR on any higher track */
                    if (HasOverlapAboveSource(ev, source, ref state) ||
                        HasOverlapInTrack(target, ev))
                        continue;                             // leave that event alone

                    toRemove.Add(ev);          // safe → remove after loop
                }
                // The moves happen after the scan because setting Track takes the event out of
                // source.Events, which the foreach was enumerating.
                foreach (var ev in toRemove) ev.Track = target;   // move

                /* if source now empty, delete it */
                if (source.Events.Count == 0)
                    state.SmartTrackCondense_vegas.Project.Tracks.Remove(source);
                // Removing the source at srcIdx shifts only the tracks below it, which this loop
                // has already passed, so srcIdx - 1 still names the next track up.
                srcIdx--;
            }
        }

        /* search upward within [zoneStart .. fromIndex] for clean track */
        Track FindUpperCleanTrack(int fromIndex, int zoneStart, ref SmartTrackCondenseState state)
        {
            // Callers pass srcIdx - 1, so fromIndex + 1 is the source and media types are compared
            // against it; an audio source, for example, is matched only with an audio track.
            // Reaching zoneStart without a match returns null, as meeting a barrier does.
            Tracks all = state.SmartTrackCondense_vegas.Project.Tracks;
            for (int i = fromIndex; i >= zoneStart; i--)
            {
                Track t = all[i];
                if (IsAdjustmentBarrier(t)) return null;    // cannot cross barrier
                if (IsClean(t) && t.MediaType == all[fromIndex + 1].MediaType) return t;   // same kind as the source, just below fromIndex
            }
            return null;
        }



        /* overlap check via Start/Stop intersection */
        static bool HasOverlapInTrack(Track target, TrackEvent ev)
        {
            // The intervals are treated as half-open: events at 0–5 s and 5–8 s touch but do not
            // count as overlapping.
            foreach (TrackEvent t in target.Events)
                if (t.Start < ev.End && ev.Start < t.End) return true;
            return false;
        }

        /// <summary>
        /// Checks every track above the source, all the way up to index 0, ignoring zone barriers
        /// and media type, so an overlap on any higher track keeps the event where it is. It uses
        /// the same half-open test as HasOverlapInTrack.
        /// </summary>
        static bool HasOverlapAboveSource(TrackEvent ev, Track source, ref SmartTrackCondenseState state)
        {
            Tracks all = state.SmartTrackCondense_vegas.Project.Tracks;
            // The index is looked up at call time, so it reflects any tracks already removed
            // during condensing.
            int from = all.IndexOf(source);          // source index
            for (int i = from - 1; i >= 0; i--)                        // every higher track
                foreach (TrackEvent other in all[i].Events)
                    if (other.Start < ev.End && ev.Start < other.End)
                        return true;
            return false;
        }

        /// <summary>
        /// Returns true if otherEvent lies entirely within the period of videoEvent.
        /// </summary>
        static bool IsCoveredBy(TrackEvent IsCovered_videoEvent, TrackEvent IsCovered_otherEvent)
        {
            // Both bounds are inclusive: with videoEvent at 2–10 s, an event at 2–10 s counts as
            // covered, while one at 1–5 s does not.
            return IsCovered_otherEvent.Start >= IsCovered_videoEvent.Start && IsCovered_otherEvent.End <= IsCovered_videoEvent.End;
        }
    }
}
