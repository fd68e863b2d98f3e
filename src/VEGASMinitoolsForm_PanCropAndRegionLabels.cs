/*
 * Works on the open VEGAS project in five areas: pan/crop keyframes of selected video events,
 * region labels, region deletion, markers at region midpoints, and copying selected events to
 * marker positions, plus a CSV export of markers and regions. The pan/crop tools find their
 * targets by walking every video track and reading each event's Selected flag. Several region
 * tools follow one pattern: save the current region list, let AddRegionToSelection add to it, run
 * a marker pass that reads the regions, then clear the region list and add the saved ones back.
 * The dialog methods are modal, so each button or input acts on the project before control returns
 * to the caller. Most steps catch their own exceptions and report them in a message box instead of
 * passing them on.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Collections.Generic;
using ScriptPortal.Vegas;
namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        // >>>>>>>>>>>>>> The MAIN Program Function <<<<<<<<<<<<<<<
        void ResetPanCrop(Vegas ResetPanCrop_vegas)
        {
            // GetSelectedEvents only acts as a gate here: a null result stops with a message. The
            // reset itself walks every video track and acts on each event whose Selected flag is
            // set.
            List<TrackEvent> events = GetSelectedEvents(ResetPanCrop_vegas);
            if (events == null)
            {
                MessageBox.Show("No Event Selected.", "Upps!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            foreach (Track ResetPanCrop_track in ResetPanCrop_vegas.Project.Tracks)
            {
                if (ResetPanCrop_track.IsVideo())
                {
                    foreach (VideoEvent ResetPanCrop_eve in ResetPanCrop_track.Events)
                    {
                        if (ResetPanCrop_eve.Selected)
                        {
                            // The frame size comes from the video stream of the event's active
                            // take, chosen by the take's stream index, so the full-frame box
                            // matches the source media rather than the project's output size.
                            VideoStream vStream = (VideoStream)ResetPanCrop_eve.ActiveTake.Media.Streams.GetItemByMediaType(MediaType.Video,ResetPanCrop_eve.ActiveTake.StreamIndex);
                            int width  = vStream.Width;
                            int height = vStream.Height;
                            
                            // Clear existing keyframes
                            ResetPanCrop_eve.VideoMotion.Keyframes.Clear();

                            // Create a new keyframe at time 0
                            VideoMotionKeyframe keyframe = new VideoMotionKeyframe(Timecode.FromFrames(0)); // time = 0
                            // After the clear, the single keyframe at time zero is the only one
                            // the event keeps, so the settings below hold for the whole event.
                            ResetPanCrop_eve.VideoMotion.Keyframes.Add(keyframe);

                            // Set full-frame bounds
                            VideoMotionBounds bounds = keyframe.Bounds;
                            // The four corners span the whole source frame: for 1920x1080 media
                            // they are (0,0), (1920,0), (0,1080) and (1920,1080).
                            bounds.TopLeft     = new VideoMotionVertex(0f, 0f);
                            bounds.TopRight    = new VideoMotionVertex(width, 0f);
                            bounds.BottomLeft  = new VideoMotionVertex(0f, height);
                            bounds.BottomRight = new VideoMotionVertex(width, height);
                            
                            // The edited bounds are assigned back to the keyframe, and rotation is
                            // set to 0, so the event shows the full frame unrotated.
                            keyframe.Bounds = bounds;
                            keyframe.Rotation = 0;
                        }
                    }
                }
            }
        }
        void SetLastKeyframeToEventEnd(Vegas SetLastKeyPAN_vegas)
        {
            // Moves the last pan/crop keyframe of each selected video event to the event's end. As
            // in ResetPanCrop, the selected-event list only guards against a null result, and the
            // real targets are found by scanning video tracks.
            List<TrackEvent> SetLastKeyPAN_events = GetSelectedEvents(SetLastKeyPAN_vegas);
            if (SetLastKeyPAN_events == null)
            {
                MessageBox.Show("No Event Selected.", "Upps!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            foreach (Track SetLastKeyPAN_track in SetLastKeyPAN_vegas.Project.Tracks)
            {
                if (SetLastKeyPAN_track.IsVideo())
                {
                    foreach (VideoEvent SetLastKeyPAN_vEvent in SetLastKeyPAN_track.Events)
                    {
                        if (SetLastKeyPAN_vEvent.Selected)
                        {
                            // Events with zero or one keyframe are left alone. With two or more
                            // keyframes, only the last one in the list is moved.
                            if (SetLastKeyPAN_vEvent.VideoMotion.Keyframes.Count > 1)
                            {
                                var lastKeyframe = SetLastKeyPAN_vEvent.VideoMotion.Keyframes[SetLastKeyPAN_vEvent.VideoMotion.Keyframes.Count - 1];
                                // Keyframe positions count from the start of the event, so the
                                // event's Length puts the keyframe at its end: a 10-second event
                                // gets its last keyframe at 10 s.
                                lastKeyframe.Position = SetLastKeyPAN_vEvent.Length;
                            }
                        }
                    }
                }
            }
        }
        internal static void SwapPanCropKeyframes(Vegas PanKeysSwap_vegas)
        {
            // Acts only on selected events on video tracks. The as-cast skips anything that is not
            // a VideoEvent.
            foreach (Track track in PanKeysSwap_vegas.Project.Tracks)
            {
                if (!track.IsVideo())
                {
                    continue;
                }

                foreach (TrackEvent evt in track.Events)
                {
                    if (!evt.Selected)
                    {
                        continue;
                    }
                    VideoEvent videoEvent = evt as VideoEvent;
                    if (videoEvent == null)
                    {
                        continue;
                    }                    
                    VideoMotionKeyframes keyframes = videoEvent.VideoMotion.Keyframes;
                    int keyframeCount = keyframes.Count;
                    // Any selected video event that does not have exactly two keyframes shows the
                    // error and returns from the whole method. Events handled before it keep their
                    // swap, and events after it are not touched.
                    if (keyframeCount != 2)
                    {
                        MessageBox.Show("Pan/Crop swap works ONLY when exactly 2 keyframes exist.","Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    else if (keyframeCount == 2)
                    {
                        // Swap the positions of the two keyframes
                        Timecode keyframe1Position = keyframes[0].Position;
                        // Both positions are read before either is written. Keyframes at 0 s and 5
                        // s end with the first at 5 s and the second at 0 s, so the pan/crop
                        // motion plays in the opposite direction.
                        Timecode keyframe2Position = keyframes[1].Position;
                        keyframes[0].Position = keyframe2Position;
                        keyframes[1].Position = keyframe1Position;
                    }
                }
            }
        }
        
        void SelectRegionsAndAddMarkers(Vegas vegas)
        {
            // The ArgumentNullException thrown below is caught by the outer catch and shown as a
            // message, so the method never throws to its caller.
            try
            {
                // Check if Vegas object is null
                if (vegas == null)
                {
                    throw new ArgumentNullException("AddMarkersToSelection_vegas", "Vegas object cannot be null.");
                }

                // The project's own regions are set aside while the selection region is the only
                // one, and put back once it is cleared.
                List<Region> userRegions = new List<Region>(vegas.Project.Regions);

                // Attempt to add regions to selection
                try
                {
                    // Each of the three steps has its own try. A failure while adding the
                    // selection region does not stop the marker pass or the restore of the saved
                    // regions.
                    AddRegionToSelection(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error while adding regions to selection: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Attempt to add markers within regions
                try
                {
                    AddMarkersWithinRegions(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error while adding markers within regions: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Clear the regions list
                try
                {
                    // Every region in the project is cleared after markers are added, then the
                    // regions that were there before AddRegionToSelection are put back.
                    vegas.Project.Regions.Clear();
                    foreach (Region userRegion in userRegions) vegas.Project.Regions.Add(userRegion);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error while clearing regions: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        internal static void ShowRegionLabelsDialog(Vegas vegas)
        {
            // Create the dialog
            Form dialog = new Form
            {
                Text = "Region Labels",
                Size = new System.Drawing.Size(250, 0),
                StartPosition = FormStartPosition.CenterScreen,
                AutoSize = true,
                AutoScroll = true,
                MaximizeBox = false, // Remove maximize buton
                MinimizeBox = false, // Remove minimize buton
                BackColor = System.Drawing.Color.White, // Set dialog display color to white and text color to black
                ForeColor = System.Drawing.Color.Black,
                Font = new System.Drawing.Font("Verdana", 10) // Set font for all controls
            };

            // Create controls
            FlowLayoutPanel layoutPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                Padding = new Padding(100),
                AutoSize = true,
                AutoScroll = true
            };

            // Create buttons
            Button clearButton = new Button { Text = "Clear Region Labels" };
            // Each handler runs one labeling method on the project's regions and then calls
            // UpdateUI to redraw. The dialog stays open, so several actions can be applied in turn
            // until it is closed.
            clearButton.Click += (sender, e) => { ClearRegionLabels(vegas); vegas.UpdateUI(); };
            clearButton.Dock = DockStyle.Top;

            Button counterButton = new Button { Text = "Region Counters" };
            counterButton.Click += (sender, e) => { AddRegionCounterLabels(vegas); vegas.UpdateUI(); };
            counterButton.Dock = DockStyle.Top;
            
            Button filenameButton = new Button { Text = "Filename At Labels" };
            filenameButton.Click += (sender, e) => { AddFilenameRegionLabels(vegas); vegas.UpdateUI(); };
            filenameButton.Dock = DockStyle.Top;
            
            Button customButton = new Button { Text = "Custome Region Label" };
            customButton.Click += (sender, e) => { AddCustomRegionLabels(vegas); vegas.UpdateUI(); };
            customButton.Dock = DockStyle.Top;

            // Add buttons to the dialog
            dialog.Controls.Add(clearButton);
            // All four buttons dock to the top, and WinForms lays out the last-added control
            // first. On screen, Filename At Labels therefore sits at the top and Clear Region
            // Labels at the bottom.
            dialog.Controls.Add(customButton);
            dialog.Controls.Add(counterButton);
            dialog.Controls.Add(filenameButton);

            // Show the dialog
            dialog.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            dialog.Dispose();
        }
        internal static void AddRegionCounterLabels(Vegas vegas)
        {
            // Renumbers every region in collection order and overwrites existing labels: three
            // regions become Region-1, Region-2 and Region-3. An exception stops the loop and
            // leaves the regions before it renamed.
            int count = 1;
            try
            {
                foreach (Region region in vegas.Project.Regions)
                {
                    region.Label = $"Region-{count}";
                    count++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error adding counter labels: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        internal static void AddFilenameRegionLabels(Vegas RegionLabel_AddFilenameLabels_vegas)
        {
            // Counts every region, skipped ones included, so the messages and default labels name
            // a region by its place in the list.
            int RegionLabel_count = 1;
            try
            {
                foreach (Region RegionLabel_region in RegionLabel_AddFilenameLabels_vegas.Project.Regions)
                {
                    // The count and the filename are reset for each region. The scan then looks at
                    // every event on every track, audio and video alike.
                    int RegionLabel_eventCount = 0;
                    string RegionLabel_filename = string.Empty;
                    try
                    {
                        foreach (Track RegionLabel_track in RegionLabel_AddFilenameLabels_vegas.Project.Tracks)
                        {
                            foreach (TrackEvent RegionLabel_trackEvent in RegionLabel_track.Events)
                            {
                                try
                                {
                                    // An event counts only if it covers the whole region. For a
                                    // region from 10 s to 15 s, an event from 8 s to 20 s counts,
                                    // but one from 12 s to 20 s does not.
                                    if (RegionLabel_trackEvent.Start <= RegionLabel_region.Position && RegionLabel_trackEvent.End >= RegionLabel_region.Position + RegionLabel_region.Length)
                                    {
                                        RegionLabel_eventCount++;
                                        // The first covering event supplies the filename. A second
                                        // covering event breaks out at once, because the region is
                                        // skipped in that case anyway.
                                        if (RegionLabel_eventCount == 1) // Only take the first event
                                        {
                                            Take RegionLabel_take = RegionLabel_trackEvent.ActiveTake;
                                            if (RegionLabel_take != null)
                                            {
                                                string RegionLabel_rawFilename = RegionLabel_take.Media.FilePath;
                                                // If the take is null or the file is missing, the
                                                // filename stays empty. With a count of one, the
                                                // region's label is then set to that empty string
                                                // below.
                                                if (File.Exists(RegionLabel_rawFilename))
                                                {
                                                    RegionLabel_filename = Path.GetFileNameWithoutExtension(RegionLabel_rawFilename);
                                                }
                                                else
                                                {
                                                    MessageBox.Show("File not found: " + RegionLabel_rawFilename, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // This break leaves only the current track's event
                                            // loop. The count check after the loop then stops the
                                            // scan of the remaining tracks.
                                            break; // More than 1 event → stop scanning
                                        }
                                    }
                                }
                                catch (Exception RegionLabel_innerEx)
                                {
                                    // An error on one event is reported, and the scan moves on to
                                    // the next event.
                                    MessageBox.Show("Error processing track event: " + RegionLabel_innerEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            if (RegionLabel_eventCount > 1)
                            {
                                break; // Stop scanning tracks if multiple events are found
                            }
                        }
                    }
                    catch (Exception RegionLabel_trackEx)
                    {
                        MessageBox.Show("Error processing tracks: " + RegionLabel_trackEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    try
                    {
                        // There are three outcomes: exactly one covering event sets the filename
                        // as the label, several leave the label as it is, and none falls through
                        // to the default.
                        if (RegionLabel_eventCount == 1)
                        {
                            RegionLabel_region.Label = RegionLabel_filename;
                        }
                        else if (RegionLabel_eventCount > 1)
                        {
                            // Because every track is scanned, a video event and an audio event
                            // that both cover the region count as two, and the region is skipped.
                            MessageBox.Show($"Region-{RegionLabel_count} skipped: Multiple events found.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            // Set default label only if no label is set
                            if (string.IsNullOrEmpty(RegionLabel_region.Label))
                            {
                                // With no covering event, an existing label is kept. An empty
                                // third region in the list becomes Region-3, so running
                                // ClearRegionLabels first gives every uncovered region a numbered
                                // default.
                                RegionLabel_region.Label = $"Region-{RegionLabel_count}";
                            }
                        }
                    }
                    catch (Exception RegionLabel_labelEx)
                    {
                        MessageBox.Show("Error setting region label: " + RegionLabel_labelEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    RegionLabel_count++;
                }
            }
            catch (Exception RegionLabel_ex)
            {
                MessageBox.Show("Error processing regions: " + RegionLabel_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        internal static void ClearRegionLabels(Vegas RegionLabel_ClearRegionLabels_vegas)
        {
            try
            {
                foreach (Region region in RegionLabel_ClearRegionLabels_vegas.Project.Regions)
                {
                    // Every label becomes empty, including labels that AddRegionCounterLabels or
                    // the other label tools set.
                    region.Label = "";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error clearing region labels: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        internal static void AddCustomRegionLabels(Vegas vegas)
        {
            try
            {
                // ShowInputBox returns an empty string on Cancel, on close, or on error, so this
                // one check covers all three and leaves the labels untouched.
                string userInput = ShowInputBox("Enter the Custom Region Label:", "Custom Region Label");
                if (!string.IsNullOrEmpty(userInput))
                {
                    int count = 1;
                    foreach (Region region in vegas.Project.Regions)
                    {
                        // Every existing label is replaced: the input "Intro" gives Intro-1,
                        // Intro-2 and so on, in collection order.
                        region.Label = $"{userInput}-{count}";
                        count++;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error adding custom labels: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Builds a small modal prompt and returns the typed text only when OK closes it. Cancel,
        /// the window's close box, or any exception gives an empty string, so a caller cannot tell
        /// an empty entry from a cancel.
        /// </summary>
        internal static string ShowInputBox(string prompt, string title, string defaultResponse = "")
        {
            try
            {
                using Form form = new Form();
                // The form in the using declaration above is disposed when the try block exits,
                // which happens after the text has been read for the return value.
                Label label = new Label();
                TextBox textBox = new TextBox();
                Button buttonOk = new Button();
                Button buttonCancel = new Button();

                form.Text = title;
                label.Text = prompt;
                textBox.Text = defaultResponse;

                buttonOk.Text = "OK";
                buttonCancel.Text = "Cancel";
                buttonOk.DialogResult = DialogResult.OK;
                buttonCancel.DialogResult = DialogResult.Cancel;

                // Set positions using SetBounds
                label.SetBounds(9, 20, 372, 13);
                // The prompt sits above the text box at y 36. Both buttons sit at y 72, inside the
                // 107-pixel-high client area set below.
                textBox.SetBounds(12, 36, 250, 20);
                buttonOk.SetBounds(110, 72, 75, 23);
                buttonCancel.SetBounds(190, 72, 75, 23);

                // Dynamic resizing
                label.AutoSize = true;
                // The text box keeps its default Top and Left anchors and gains Right, so it
                // stretches with the form's width. The buttons, anchored bottom-right, keep their
                // distance from the right edge.
                textBox.Anchor |= AnchorStyles.Right;
                buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

                form.ClientSize = new System.Drawing.Size(300, 107);
                form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
                // The width is recomputed after the controls are added, from the auto-sized label,
                // with a minimum of 200. If label.Right is 150, the form becomes 200 wide: the
                // text box narrows to 150, OK moves to x 10 and Cancel to x 90. If label.Right is
                // 300, the form becomes 310 wide.
                form.ClientSize = new System.Drawing.Size(Math.Max(200, label.Right + 10), form.ClientSize.Height);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                // Enter presses OK and Esc presses Cancel, and both buttons close the form through
                // their DialogResult.
                form.AcceptButton = buttonOk;
                form.CancelButton = buttonCancel;

                DialogResult dialogResult = form.ShowDialog();
                return dialogResult == DialogResult.OK ? textBox.Text : "";
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error displaying input box: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
        }
        
        void AddMidPointMarkers(Vegas vegas)
        {
            List<Region> userRegions = new List<Region>(vegas.Project.Regions);
            AddRegionToSelection(vegas);
            // The order matters here. AddRegionToSelection has to fill Project.Regions before the
            // midpoint pass reads them, and that pass then empties the whole region list, so the
            // regions the project had before are put back after it.
            AddMidpointMarkersToRegions(vegas);
            // Saved regions go back in their original list order. Any region added by
            // AddRegionToSelection is not in the saved list, so the clear in the midpoint pass
            // removes it for good.
            foreach (Region region in userRegions) vegas.Project.Regions.Add(region);
        }
        
        internal static void AddMidpointMarkersToRegions(Vegas vegas)
        {
            // Adds one marker at the midpoint of each region with a positive length. Zero-length
            // regions get no marker.
            foreach (Region region in vegas.Project.Regions)
            {
                // Calculate midpoint position
                if (region.Length > Timecode.FromMilliseconds(0))
                {
                    // The midpoint is the start plus half the length in milliseconds: a region at
                    // 10 s that is 4 s long gives 4000 / 2 = 2000 ms, so the marker lands at 12 s.
                    Timecode midpointPosition = region.Position + Timecode.FromMilliseconds(region.Length.ToMilliseconds() / 2);

                    // Create and add marker at midpoint
                    Marker marker = new Marker(midpointPosition, "M I D P O I N T");
                    vegas.Project.Markers.Add(marker);
                }
            }
            // Clear regions list
            vegas.Project.Regions.Clear();
            // The clear above removes every region, including those the project had before, so any
            // caller that wants them kept has to add them back. UpdateUI then redraws the
            // timeline.
            vegas.UpdateUI();
        }

        internal static void DeleteSelectedRegions(Vegas vegas)
        {
            // The counter advances only when a region has no label, so numbers stay consecutive
            // among the unlabeled regions.
            int regionCounter = 1; // Initialize counter for unnamed regions
            RegionList regions = vegas.Project.Regions;

            using (Form dialog = new Form())
            {
                dialog.Text = "Select Regions to Delete";
                dialog.Size = new System.Drawing.Size(300, 200);
                dialog.StartPosition = FormStartPosition.CenterScreen;

                TreeView regionTreeView = new TreeView();
                regionTreeView.Dock = DockStyle.Fill;
                regionTreeView.CheckBoxes = true;

                foreach (Region region in regions)
                {
                    // Empty and whitespace-only labels count as unlabeled. Labels "", "Intro" and
                    // "" become Region-1, Intro and Region-2.
                    string regionName = string.IsNullOrWhiteSpace(region.Label) 
                        ? $"Region-{regionCounter++}" 
                        : region.Label;  // Ensure default namin if none exists

                    // Apply the assigned name to the region itself
                    region.Label = regionName;
                    // The generated name is written to the region before the user chooses
                    // anything, so closing the dialog without a choice still leaves the new names
                    // in the project.
                    TreeNode regionNode = new TreeNode(regionName);
                    // The tag holds the Region object itself, so the handlers remove exactly the
                    // region the node shows, even when two regions share a label.
                    regionNode.Tag = region;
                    regionTreeView.Nodes.Add(regionNode);
                }

                Button deleteButton    = new Button();
                deleteButton.Text      = "Delete Selected";
                deleteButton.Dock      = DockStyle.Bottom;

                Button notDeleteButton = new Button();
                notDeleteButton.Text   = "Keep Selected";
                notDeleteButton.Dock   = DockStyle.Bottom;

                // Removes the checked regions and closes the dialog. Closing with the window's
                // close box removes nothing.
                deleteButton.Click += (sender, e) =>
                {
                    // Create a list of checked regions instead of modifying the collection in the loop
                    List<Region> regionsToRemove = new List<Region>();

                    foreach (TreeNode node in regionTreeView.Nodes)
                    {
                        if (node.Checked)
                        {
                            regionsToRemove.Add((Region)node.Tag);
                        }
                    }

                    // Remove all marked regions after the loop
                    foreach (Region region in regionsToRemove)
                    {
                        vegas.Project.Regions.Remove(region);
                    }

                    dialog.Close();
                };

                // The opposite choice: the checked regions stay and every unchecked region is
                // removed. If nothing is checked, all listed regions are deleted.
                notDeleteButton.Click += (sender, e) =>
                {
                    // Create a list of unchecked regions instead of modifying the collection in the loop
                    List<Region> regionsToRemove = new List<Region>();

                    foreach (TreeNode node in regionTreeView.Nodes)
                    {
                        if (!node.Checked)
                        {
                            regionsToRemove.Add((Region)node.Tag);
                        }
                    }

                    // Remove all marked regions after the loop
                    foreach (Region region in regionsToRemove)
                    {
                        vegas.Project.Regions.Remove(region);
                    }

                    dialog.Close();
                };

                dialog.Controls.Add(regionTreeView);
                dialog.Controls.Add(deleteButton);
                dialog.Controls.Add(notDeleteButton);
                dialog.ShowDialog();
            }
        }

        void CopyEventsAtMarkers(Vegas vegas)
        {
           try {
                // Create two new tracks, one for video and one for audio
                VideoTrack videoTrack = new VideoTrack(0);
                // Each run adds one new video track and one new audio track. Copies go only onto
                // these tracks, and the originals stay where they are.
                vegas.Project.Tracks.Add(videoTrack);
                AudioTrack audioTrack = new AudioTrack(0);
                vegas.Project.Tracks.Add(audioTrack);

                // Iterate through the selected events
                List<TrackEvent> events = GetSelectedEvents(vegas);

                int totalCopies = vegas.Project.Markers.Count;
                int totalEvents = events.Count;
                int totalIterations = totalCopies * totalEvents;
                // Copy the events to each marker position on the appropriate track
                foreach (Marker m in vegas.Project.Markers)
                {
                    // Every marker is paired with every selected event. Three markers and two
                    // events give six copies, each starting at the marker's position regardless of
                    // where the original started.
                    foreach (TrackEvent evt in events)
                    {
                        Timecode newStart = m.Position;

                        // Events that are neither video nor audio are not copied.
                        if (evt.IsVideo())
                        {
                            // Copy the video event to the video track
                            TrackEvent videoEvt = evt.Copy(videoTrack, newStart);
                            // The source stays selected and the copy is deselected, so the
                            // selection remains on the originals, and a second run copies the same
                            // events again.
                            evt.Selected = true;
                            videoEvt.Selected = false;
                        }
                        else if (evt.IsAudio())
                        {
                            // Copy the audio event to the audio track
                            TrackEvent audioEvt = evt.Copy(audioTrack, newStart);
                            evt.Selected = true;
                            audioEvt.Selected = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            MessageBox.Show("Events copied to markers successfully", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        internal static void ExportMarkersToCsv(Vegas ExportMarkersToCSV_vegas)
        {
            // The method exits early only when both the marker list and the region list are empty.
            // Either one alone is enough to export.
            if (ExportMarkersToCSV_vegas.Project.Markers.Count == 0 && ExportMarkersToCSV_vegas.Project.Regions.Count == 0)
            {
                MessageBox.Show("No markers or regions found in the project.", "Export Markers", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt";
                dialog.Title = "Export Markers/Regions";
                dialog.FileName = "project_markers";

                // Cancelling the save dialog returns before anything is built or written.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                try
                {
                    StringBuilder ExportMarkersToCSV_sb = new StringBuilder();
                    // The header is followed by all markers first and then all regions, each in
                    // collection order.
                    ExportMarkersToCSV_sb.AppendLine("Type,Position,Length,Name");

                    // --- Standard Markers ---
                    foreach (Marker ExportMarkersToCSV_marker in ExportMarkersToCSV_vegas.Project.Markers)
                    {
                        // Markers have no length, so a fixed zero timecode fills that column.
                        // Labels are quoted, and inner quotes are doubled, so Say "Go" becomes
                        // "Say ""Go""", and commas or quotes inside a label keep the column count.
                        ExportMarkersToCSV_sb.AppendLine(
                            $"Marker,{ExportMarkersToCSV_marker.Position.ToString()},00:00:00:00,\"{ExportMarkersToCSV_marker.Label.Replace("\"", "\"\"")}\""
                        );
                    }

                    // --- Regions ---
                    foreach (Region ExportMarkersToCSV_region in ExportMarkersToCSV_vegas.Project.Regions)
                    {
                        // Position and Length are written with Timecode's own ToString, so the CSV
                        // text follows that format.
                        ExportMarkersToCSV_sb.AppendLine(
                            $"Region,{ExportMarkersToCSV_region.Position.ToString()},{ExportMarkersToCSV_region.Length.ToString()},\"{ExportMarkersToCSV_region.Label.Replace("\"", "\"\"")}\""
                        );
                    }

                    // Encoding.UTF8 makes WriteAllText begin the file with a byte order mark. An
                    // existing file at the chosen path is overwritten.
                    File.WriteAllText(dialog.FileName, ExportMarkersToCSV_sb.ToString(), Encoding.UTF8);

                    MessageBox.Show($"Exported {ExportMarkersToCSV_vegas.Project.Markers.Count} markers and {ExportMarkersToCSV_vegas.Project.Regions.Count} regions.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    // A failure while writing is reported here, and the exported counts message is
                    // not shown.
                    MessageBox.Show("Error exporting file: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        // >>>>>>>>>>>>>> The MAIN Program Function <<<<<<<<<<<<<<<
    }

}// <<< End NAME.space
