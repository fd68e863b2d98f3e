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
            // The list is used only as a null check. The loops below scan each track's own events
            // and check Selected.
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
                    // Every event on a video track is cast to VideoEvent.
                    foreach (VideoEvent ResetPanCrop_eve in ResetPanCrop_track.Events)
                    {
                        if (ResetPanCrop_eve.Selected)
                        {
                            // Width and height come from the active take's video stream, so the
                            // reset bounds match the source media frame, not the project frame.
                            VideoStream vStream = (VideoStream)ResetPanCrop_eve.ActiveTake.Media.Streams.GetItemByMediaType(MediaType.Video,ResetPanCrop_eve.ActiveTake.StreamIndex);
                            int width  = vStream.Width;
                            int height = vStream.Height;
                            
                            // Clear existing keyframes
                            ResetPanCrop_eve.VideoMotion.Keyframes.Clear();

                            // Create a new keyframe at time 0
                            VideoMotionKeyframe keyframe = new VideoMotionKeyframe(Timecode.FromFrames(0)); // time = 0
                            // The keyframe is added to the collection before its bounds are set.
                            // The bounds are then written back through the keyframe, which is
                            // already in the list.
                            ResetPanCrop_eve.VideoMotion.Keyframes.Add(keyframe);

                            // Set full-frame bounds
                            VideoMotionBounds bounds = keyframe.Bounds;
                            // The vertices run clockwise from top-left, covering the full source
                            // frame in pixels. This gives a pan/crop showing the whole picture.
                            bounds.TopLeft     = new VideoMotionVertex(0f, 0f);
                            bounds.TopRight    = new VideoMotionVertex(width, 0f);
                            bounds.BottomLeft  = new VideoMotionVertex(0f, height);
                            bounds.BottomRight = new VideoMotionVertex(width, height);
                            
                            keyframe.Bounds = bounds;
                            keyframe.Rotation = 0;
                        }
                    }
                }
            }
        }
        void SetLastKeyframeToEventEnd(Vegas SetLastKeyPAN_vegas)
        {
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
                            // The last keyframe is moved only when there are at least two. A
                            // single keyframe at time 0 is left where it is.
                            if (SetLastKeyPAN_vEvent.VideoMotion.Keyframes.Count > 1)
                            {
                                var lastKeyframe = SetLastKeyPAN_vEvent.VideoMotion.Keyframes[SetLastKeyPAN_vEvent.VideoMotion.Keyframes.Count - 1];
                                // Keyframe positions are relative to the event start, so setting
                                // it to Length places the last keyframe at the event's end.
                                lastKeyframe.Position = SetLastKeyPAN_vEvent.Length;
                            }
                        }
                    }
                }
            }
        }
        internal static void SwapPanCropKeyframes(Vegas PanKeysSwap_vegas)
        {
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
                    // The first selected video event without exactly two keyframes ends the whole
                    // pass. Events already swapped before it stay swapped.
                    if (keyframeCount != 2)
                    {
                        MessageBox.Show("Pan/Crop swap works ONLY when exactly 2 keyframes exist.","Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    else if (keyframeCount == 2)
                    {
                        // Swap the positions of the two keyframes
                        Timecode keyframe1Position = keyframes[0].Position;
                        Timecode keyframe2Position = keyframes[1].Position;
                        // Both positions are read before either is written, so the second write
                        // does not see the first keyframe's new position.
                        keyframes[0].Position = keyframe2Position;
                        keyframes[1].Position = keyframe1Position;
                    }
                }
            }
        }
        
        void SelectRegionsAndAddMarkers(Vegas AddMarkersToSelection_vegas)
        {
            try
            {
                // Check if Vegas object is null
                if (AddMarkersToSelection_vegas == null)
                {
                    // This throw is caught by the outer catch below and shown as an unexpected
                    // error.
                    throw new ArgumentNullException("AddMarkersToSelection_vegas", "Vegas object cannot be null.");
                }

                // The project's own regions are set aside while the selection region is the only
                // one, and put back once it is cleared.
                List<Region> userRegions = new List<Region>(AddMarkersToSelection_vegas.Project.Regions);

                // Attempt to add regions to selection
                try
                {
                    // Each step has its own try, so a failure in one is reported and the next step
                    // still runs.
                    AddRegionToSelection(AddMarkersToSelection_vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error while adding regions to selection: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Attempt to add markers within regions
                try
                {
                    AddMarkersWithinRegions(AddMarkersToSelection_vegas);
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
                    AddMarkersToSelection_vegas.Project.Regions.Clear();
                    foreach (Region userRegion in userRegions) AddMarkersToSelection_vegas.Project.Regions.Add(userRegion);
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
        internal static void ShowRegionLabelsDialog(Vegas RegionLabel_vegas)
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
            // UpdateUI runs after each label change so the timeline shows the new labels while the
            // dialog is still open.
            clearButton.Click += (RegionLabel_sender, RegionLabel_e) => { ClearRegionLabels(RegionLabel_vegas); RegionLabel_vegas.UpdateUI(); };
            clearButton.Dock = DockStyle.Top;

            Button counterButton = new Button { Text = "Region Counters" };
            counterButton.Click += (RegionLabel_sender, RegionLabel_e) => { AddRegionCounterLabels(RegionLabel_vegas); RegionLabel_vegas.UpdateUI(); };
            counterButton.Dock = DockStyle.Top;
            
            Button filenameButton = new Button { Text = "Filename At Labels" };
            filenameButton.Click += (RegionLabel_sender, RegionLabel_e) => { AddFilenameRegionLabels(RegionLabel_vegas); RegionLabel_vegas.UpdateUI(); };
            filenameButton.Dock = DockStyle.Top;
            
            Button customButton = new Button { Text = "Custome Region Label" };
            customButton.Click += (RegionLabel_sender, RegionLabel_e) => { AddCustomRegionLabels(RegionLabel_vegas); RegionLabel_vegas.UpdateUI(); };
            customButton.Dock = DockStyle.Top;

            // Add buttons to the dialog
            dialog.Controls.Add(clearButton);
            dialog.Controls.Add(customButton);
            dialog.Controls.Add(counterButton);
            dialog.Controls.Add(filenameButton);

            // Show the dialog
            dialog.ShowDialog();
            // ShowDialog does not dispose the form when it closes, so it is disposed here.
            dialog.Dispose();
        }
        internal static void AddRegionCounterLabels(Vegas RegionLabel_AddCounterLabels_vegas)
        {
            int RegionLabel_AddCounterLabels_count = 1;
            try
            {
                foreach (Region RegionLabel_AddCounterLabels_region in RegionLabel_AddCounterLabels_vegas.Project.Regions)
                {
                    RegionLabel_AddCounterLabels_region.Label = $"Region-{RegionLabel_AddCounterLabels_count}";
                    RegionLabel_AddCounterLabels_count++;
                }
            }
            catch (Exception RegionLabel_AddCounterLabels_ex)
            {
                MessageBox.Show("Error adding counter labels: " + RegionLabel_AddCounterLabels_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        internal static void AddFilenameRegionLabels(Vegas RegionLabel_AddFilenameLabels_vegas)
        {
            int RegionLabel_count = 1;
            try
            {
                foreach (Region RegionLabel_region in RegionLabel_AddFilenameLabels_vegas.Project.Regions)
                {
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
                                    // An event counts only if it covers the whole region, starting
                                    // at or before the region start and ending at or after the
                                    // region end. Events that only partly overlap are ignored.
                                    if (RegionLabel_trackEvent.Start <= RegionLabel_region.Position && RegionLabel_trackEvent.End >= RegionLabel_region.Position + RegionLabel_region.Length)
                                    {
                                        RegionLabel_eventCount++;
                                        if (RegionLabel_eventCount == 1) // Only take the first event
                                        {
                                            Take RegionLabel_take = RegionLabel_trackEvent.ActiveTake;
                                            if (RegionLabel_take != null)
                                            {
                                                string RegionLabel_rawFilename = RegionLabel_take.Media.FilePath;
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
                                            // This break only leaves the event loop of the current
                                            // track. The check after that loop stops the scan over
                                            // the remaining tracks.
                                            break; // More than 1 event → stop scanning
                                        }
                                    }
                                }
                                catch (Exception RegionLabel_innerEx)
                                {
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
                        // A region gets a filename label only when exactly one event covers it.
                        // With several covering events the label is left unchanged. With none, a
                        // counter label is used, but only if the region has no label yet.
                        if (RegionLabel_eventCount == 1)
                        {
                            // The filename stays empty if the media file is missing or the take is
                            // null, so a single covering event with no file on disk clears the
                            // label.
                            RegionLabel_region.Label = RegionLabel_filename;
                        }
                        else if (RegionLabel_eventCount > 1)
                        {
                            // N here is the 1-based position of the region in Project.Regions.
                            MessageBox.Show($"Region-{RegionLabel_count} skipped: Multiple events found.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            // Set default label only if no label is set
                            if (string.IsNullOrEmpty(RegionLabel_region.Label))
                            {
                                RegionLabel_region.Label = $"Region-{RegionLabel_count}";
                            }
                        }
                    }
                    catch (Exception RegionLabel_labelEx)
                    {
                        MessageBox.Show("Error setting region label: " + RegionLabel_labelEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // The counter goes up for every region, including skipped ones, so the
                    // "Region-N" numbers follow region order rather than the number of labels
                    // actually written.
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
                    region.Label = "";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error clearing region labels: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        internal static void AddCustomRegionLabels(Vegas RegionLabel_AddCustomLabels_vegas)
        {
            try
            {
                string RegionLabel_AddCustomLabels_userInput = ShowInputBox("Enter the Custom Region Label:", "Custom Region Label");
                // If the input box is cancelled or left empty, it returns "", so no region is
                // relabelled.
                if (!string.IsNullOrEmpty(RegionLabel_AddCustomLabels_userInput))
                {
                    int RegionLabel_AddCustomLabels_count = 1;
                    foreach (Region RegionLabel_AddCustomLabels_region in RegionLabel_AddCustomLabels_vegas.Project.Regions)
                    {
                        // For example, input "Scene" with three regions gives Scene-1, Scene-2 and
                        // Scene-3.
                        RegionLabel_AddCustomLabels_region.Label = $"{RegionLabel_AddCustomLabels_userInput}-{RegionLabel_AddCustomLabels_count}";
                        RegionLabel_AddCustomLabels_count++;
                    }
                }
            }
            catch (Exception RegionLabel_AddCustomLabels_ex)
            {
                MessageBox.Show("Error adding custom labels: " + RegionLabel_AddCustomLabels_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        internal static string ShowInputBox(string RegionLabel_AddCustomLabels_InputBox_prompt, string RegionLabel_AddCustomLabels_InputBox_title, string RegionLabel_AddCustomLabels_InputBox_defaultResponse = "")
        {
            try
            {
                using Form RegionLabel_AddCustomLabels_form = new Form();
                Label RegionLabel_AddCustomLabels_label = new Label();
                TextBox RegionLabel_AddCustomLabels_textBox = new TextBox();
                Button RegionLabel_AddCustomLabels_buttonOk = new Button();
                Button RegionLabel_AddCustomLabels_buttonCancel = new Button();

                RegionLabel_AddCustomLabels_form.Text = RegionLabel_AddCustomLabels_InputBox_title;
                RegionLabel_AddCustomLabels_label.Text = RegionLabel_AddCustomLabels_InputBox_prompt;
                RegionLabel_AddCustomLabels_textBox.Text = RegionLabel_AddCustomLabels_InputBox_defaultResponse;

                RegionLabel_AddCustomLabels_buttonOk.Text = "OK";
                RegionLabel_AddCustomLabels_buttonCancel.Text = "Cancel";
                RegionLabel_AddCustomLabels_buttonOk.DialogResult = DialogResult.OK;
                RegionLabel_AddCustomLabels_buttonCancel.DialogResult = DialogResult.Cancel;

                // Set positions using SetBounds
                RegionLabel_AddCustomLabels_label.SetBounds(9, 20, 372, 13);
                RegionLabel_AddCustomLabels_textBox.SetBounds(12, 36, 250, 20);
                RegionLabel_AddCustomLabels_buttonOk.SetBounds(110, 72, 75, 23);
                RegionLabel_AddCustomLabels_buttonCancel.SetBounds(190, 72, 75, 23);

                // Dynamic resizing
                RegionLabel_AddCustomLabels_label.AutoSize = true;
                RegionLabel_AddCustomLabels_textBox.Anchor |= AnchorStyles.Right;
                RegionLabel_AddCustomLabels_buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                RegionLabel_AddCustomLabels_buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

                RegionLabel_AddCustomLabels_form.ClientSize = new System.Drawing.Size(300, 107);
                RegionLabel_AddCustomLabels_form.Controls.AddRange(new Control[] { RegionLabel_AddCustomLabels_label, RegionLabel_AddCustomLabels_textBox, RegionLabel_AddCustomLabels_buttonOk, RegionLabel_AddCustomLabels_buttonCancel });
                // The form is widened to fit the auto-sized prompt label plus a 10 px margin, with
                // a minimum width of 200 px. This runs after AddRange so that label.Right reflects
                // the label's auto-sized width.
                RegionLabel_AddCustomLabels_form.ClientSize = new System.Drawing.Size(Math.Max(200, RegionLabel_AddCustomLabels_label.Right + 10), RegionLabel_AddCustomLabels_form.ClientSize.Height);
                RegionLabel_AddCustomLabels_form.FormBorderStyle = FormBorderStyle.FixedDialog;
                RegionLabel_AddCustomLabels_form.StartPosition = FormStartPosition.CenterScreen;
                RegionLabel_AddCustomLabels_form.MinimizeBox = false;
                RegionLabel_AddCustomLabels_form.MaximizeBox = false;
                // With Accept and Cancel set, Enter returns OK and Esc returns Cancel.
                RegionLabel_AddCustomLabels_form.AcceptButton = RegionLabel_AddCustomLabels_buttonOk;
                RegionLabel_AddCustomLabels_form.CancelButton = RegionLabel_AddCustomLabels_buttonCancel;

                DialogResult RegionLabel_AddCustomLabels_dialogResult = RegionLabel_AddCustomLabels_form.ShowDialog();
                // Cancel and an empty input both come back as "", and callers treat that as
                // nothing to do.
                return RegionLabel_AddCustomLabels_dialogResult == DialogResult.OK ? RegionLabel_AddCustomLabels_textBox.Text : "";
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error displaying input box: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
        }
        
        void AddMidPointMarkers(Vegas AddMidPointMarker_vegas)
        {
            List<Region> AddMidPointMarker_userRegions = new List<Region>(AddMidPointMarker_vegas.Project.Regions);
            AddRegionToSelection(AddMidPointMarker_vegas);
            // The order matters here. AddRegionToSelection has to fill Project.Regions before the
            // midpoint pass reads them, and that pass then empties the whole region list, so the
            // regions the project had before are put back after it.
            AddMidpointMarkersToRegions(AddMidPointMarker_vegas);
            foreach (Region AddMidPointMarker_region in AddMidPointMarker_userRegions) AddMidPointMarker_vegas.Project.Regions.Add(AddMidPointMarker_region);
        }
        
        internal static void AddMidpointMarkersToRegions(Vegas AddMidPointMarker_AddMidpointMarkersToRegions_vegas)
        {
            foreach (Region AddMidPointMarker_region in AddMidPointMarker_AddMidpointMarkersToRegions_vegas.Project.Regions)
            {
                // Calculate midpoint position
                if (AddMidPointMarker_region.Length > Timecode.FromMilliseconds(0))
                {
                    // Region.Length is halved in milliseconds, so the midpoint is rounded to the
                    // millisecond precision of ToMilliseconds/FromMilliseconds. For example, a
                    // region at 10000 ms with a length of 3000 ms gets its marker at 10000 + 1500
                    // = 11500 ms.
                    Timecode AddMidPointMarker_midpointPosition = AddMidPointMarker_region.Position + Timecode.FromMilliseconds(AddMidPointMarker_region.Length.ToMilliseconds() / 2);

                    // Create and add marker at midpoint
                    Marker AddMidPointMarker_marker = new Marker(AddMidPointMarker_midpointPosition, "M I D P O I N T");
                    AddMidPointMarker_AddMidpointMarkersToRegions_vegas.Project.Markers.Add(AddMidPointMarker_marker);
                }
            }
            // Clear regions list
            AddMidPointMarker_AddMidpointMarkersToRegions_vegas.Project.Regions.Clear();
            // The region list is cleared after the loop over it has finished. Clearing inside the
            // foreach would change the collection while it is being enumerated.
            AddMidPointMarker_AddMidpointMarkersToRegions_vegas.UpdateUI();
        }

        internal static void DeleteSelectedRegions(Vegas DeleteSelectedRegions_vegas)
        {
            int DeleteSelectedRegions_regionCounter = 1; // Initialize counter for unnamed regions
            RegionList DeleteSelectedRegions_regions = DeleteSelectedRegions_vegas.Project.Regions;

            using (Form DeleteSelectedRegions_dialog = new Form())
            {
                DeleteSelectedRegions_dialog.Text = "Select Regions to Delete";
                DeleteSelectedRegions_dialog.Size = new System.Drawing.Size(300, 200);
                DeleteSelectedRegions_dialog.StartPosition = FormStartPosition.CenterScreen;

                TreeView DeleteSelectedRegions_regionTreeView = new TreeView();
                DeleteSelectedRegions_regionTreeView.Dock = DockStyle.Fill;
                DeleteSelectedRegions_regionTreeView.CheckBoxes = true;

                foreach (Region DeleteSelectedRegions_region in DeleteSelectedRegions_regions)
                {
                    // Unlabelled or whitespace-only regions get "Region-N", numbered only among
                    // those unlabelled regions. For example, if the second and fifth regions are
                    // blank, they become Region-1 and Region-2.
                    string DeleteSelectedRegions_regionName = string.IsNullOrWhiteSpace(DeleteSelectedRegions_region.Label) 
                        ? $"Region-{DeleteSelectedRegions_regionCounter++}" 
                        : DeleteSelectedRegions_region.Label;  // Ensure default namin if none exists

                    // Apply the assigned name to the region itself
                    DeleteSelectedRegions_region.Label = DeleteSelectedRegions_regionName;
                    TreeNode DeleteSelectedRegions_regionNode = new TreeNode(DeleteSelectedRegions_regionName);
                    // The Tag holds the Region itself, so the click handlers remove the exact
                    // object instead of looking it up by label. Duplicate labels therefore stay
                    // distinct.
                    DeleteSelectedRegions_regionNode.Tag = DeleteSelectedRegions_region;
                    DeleteSelectedRegions_regionTreeView.Nodes.Add(DeleteSelectedRegions_regionNode);
                }

                Button DeleteSelectedRegions_deleteButton    = new Button();
                DeleteSelectedRegions_deleteButton.Text      = "Delete Selected";
                DeleteSelectedRegions_deleteButton.Dock      = DockStyle.Bottom;

                Button DeleteSelectedRegions_notDeleteButton = new Button();
                DeleteSelectedRegions_notDeleteButton.Text   = "Keep Selected";
                DeleteSelectedRegions_notDeleteButton.Dock   = DockStyle.Bottom;

                DeleteSelectedRegions_deleteButton.Click += (DeleteSelectedRegions_sender, DeleteSelectedRegions_e) =>
                {
                    // Create a list of checked regions instead of modifying the collection in the loop
                    List<Region> DeleteSelectedRegions_regionsToRemove = new List<Region>();

                    foreach (TreeNode DeleteSelectedRegions_node in DeleteSelectedRegions_regionTreeView.Nodes)
                    {
                        if (DeleteSelectedRegions_node.Checked)
                        {
                            DeleteSelectedRegions_regionsToRemove.Add((Region)DeleteSelectedRegions_node.Tag);
                        }
                    }

                    // Remove all marked regions after the loop
                    foreach (Region DeleteSelectedRegions_region in DeleteSelectedRegions_regionsToRemove)
                    {
                        DeleteSelectedRegions_vegas.Project.Regions.Remove(DeleteSelectedRegions_region);
                    }

                    DeleteSelectedRegions_dialog.Close();
                };

                // "Keep Selected" is the inverse of the delete button. Every region whose node is
                // unchecked is removed.
                DeleteSelectedRegions_notDeleteButton.Click += (DeleteSelectedRegions_sender, DeleteSelectedRegions_e) =>
                {
                    // Create a list of unchecked regions instead of modifying the collection in the loop
                    List<Region> DeleteSelectedRegions_regionsToRemove = new List<Region>();

                    foreach (TreeNode DeleteSelectedRegions_node in DeleteSelectedRegions_regionTreeView.Nodes)
                    {
                        // With nothing checked, this removes every region.
                        if (!DeleteSelectedRegions_node.Checked)
                        {
                            DeleteSelectedRegions_regionsToRemove.Add((Region)DeleteSelectedRegions_node.Tag);
                        }
                    }

                    // Remove all marked regions after the loop
                    foreach (Region DeleteSelectedRegions_region in DeleteSelectedRegions_regionsToRemove)
                    {
                        DeleteSelectedRegions_vegas.Project.Regions.Remove(DeleteSelectedRegions_region);
                    }

                    DeleteSelectedRegions_dialog.Close();
                };

                DeleteSelectedRegions_dialog.Controls.Add(DeleteSelectedRegions_regionTreeView);
                DeleteSelectedRegions_dialog.Controls.Add(DeleteSelectedRegions_deleteButton);
                DeleteSelectedRegions_dialog.Controls.Add(DeleteSelectedRegions_notDeleteButton);
                // Closing the window with its close box runs neither handler, so no region is
                // removed.
                DeleteSelectedRegions_dialog.ShowDialog();
            }
        }

        void CopyEventsAtMarkers(Vegas CopyEventAtMarkers_vegas)
        {
           try {
                // Create two new tracks, one for video and one for audio
                VideoTrack CopyEventAtMarkers_videoTrack = new VideoTrack(0);
                CopyEventAtMarkers_vegas.Project.Tracks.Add(CopyEventAtMarkers_videoTrack);
                AudioTrack CopyEventAtMarkers_audioTrack = new AudioTrack(0);
                CopyEventAtMarkers_vegas.Project.Tracks.Add(CopyEventAtMarkers_audioTrack);

                // Iterate through the selected events
                List<TrackEvent> CopyEventAtMarkers_events = GetSelectedEvents(CopyEventAtMarkers_vegas);

                int CopyEventAtMarkers_totalCopies = CopyEventAtMarkers_vegas.Project.Markers.Count;
                // GetSelectedEvents is not checked for null here, unlike in the other methods. A
                // null list throws inside the try and is reported by the catch.
                int CopyEventAtMarkers_totalEvents = CopyEventAtMarkers_events.Count;
                // This is the number of copy operations, markers × selected events. For example, 4
                // markers and 3 events make 12 copies.
                int CopyEventAtMarkers_totalIterations = CopyEventAtMarkers_totalCopies * CopyEventAtMarkers_totalEvents;
                // Copy the events to each marker position on the appropriate track
                foreach (Marker CopyEventAtMarkers_m in CopyEventAtMarkers_vegas.Project.Markers)
                {
                    // The same selected list is copied to every marker, so each marker gets one
                    // copy of every selected video and audio event. Events that are neither video
                    // nor audio are skipped.
                    foreach (TrackEvent CopyEventAtMarkers_evt in CopyEventAtMarkers_events)
                    {
                        Timecode CopyEventAtMarkers_newStart = CopyEventAtMarkers_m.Position;

                        if (CopyEventAtMarkers_evt.IsVideo())
                        {
                            // Copy the video event to the video track
                            TrackEvent CopyEventAtMarkers_videoEvt = CopyEventAtMarkers_evt.Copy(CopyEventAtMarkers_videoTrack, CopyEventAtMarkers_newStart);
                            // Copying the event leaves the source event selected and the new copy
                            // unselected. This keeps GetSelectedEvents-based selection from
                            // growing with every copy.
                            CopyEventAtMarkers_evt.Selected = true;
                            CopyEventAtMarkers_videoEvt.Selected = false;
                        }
                        else if (CopyEventAtMarkers_evt.IsAudio())
                        {
                            // Copy the audio event to the audio track
                            TrackEvent CopyEventAtMarkers_audioEvt = CopyEventAtMarkers_evt.Copy(CopyEventAtMarkers_audioTrack, CopyEventAtMarkers_newStart);
                            CopyEventAtMarkers_evt.Selected = true;
                            CopyEventAtMarkers_audioEvt.Selected = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // This success message also shows after the catch above has reported an error, because
            // it sits outside the try.
            MessageBox.Show("Events copied to markers successfully", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        internal static void ExportMarkersToCsv(Vegas ExportMarkersToCSV_vegas)
        {
            // Export goes ahead if there is at least one marker or at least one region.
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

                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                try
                {
                    StringBuilder ExportMarkersToCSV_sb = new StringBuilder();
                    ExportMarkersToCSV_sb.AppendLine("Type,Position,Length,Name");

                    // --- Standard Markers ---
                    foreach (Marker ExportMarkersToCSV_marker in ExportMarkersToCSV_vegas.Project.Markers)
                    {
                        ExportMarkersToCSV_sb.AppendLine(
                            $"Marker,{ExportMarkersToCSV_marker.Position.ToString()},00:00:00:00,\"{ExportMarkersToCSV_marker.Label.Replace("\"", "\"\"")}\""
                        );
                    }

                    // --- Regions ---
                    foreach (Region ExportMarkersToCSV_region in ExportMarkersToCSV_vegas.Project.Regions)
                    {
                        ExportMarkersToCSV_sb.AppendLine(
                            $"Region,{ExportMarkersToCSV_region.Position.ToString()},{ExportMarkersToCSV_region.Length.ToString()},\"{ExportMarkersToCSV_region.Label.Replace("\"", "\"\"")}\""
                        );
                    }

                    // The whole file is built in memory and written in one call, which overwrites
                    // any existing file at the chosen path. The text is written as UTF-8.
                    File.WriteAllText(dialog.FileName, ExportMarkersToCSV_sb.ToString(), Encoding.UTF8);

                    // The counts are read again from the project after writing, and they match the
                    // rows written.
                    MessageBox.Show($"Exported {ExportMarkersToCSV_vegas.Project.Markers.Count} markers and {ExportMarkersToCSV_vegas.Project.Regions.Count} regions.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error exporting file: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        // >>>>>>>>>>>>>> The MAIN Program Function <<<<<<<<<<<<<<<
    }

}// <<< End NAME.space
