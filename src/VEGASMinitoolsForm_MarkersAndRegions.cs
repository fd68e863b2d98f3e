/*
 * Click handlers for a VEGAS tool panel run editing commands against the shared `vegas` host
 * object. Most wrap the command in an UndoBlock so the edits it makes are grouped under one named
 * undo step, then call UpdateUI to refresh the timeline. Many handlers first check that markers,
 * regions or selected events exist, and report each stage's failure in its own message box instead
 * of letting the exception escape. The worker methods build markers and regions from selected
 * events, regions, the loop region or a fixed spacing. They also split selected non-audio events
 * at markers and stretch generated media to its event's length.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        /// <summary>
        /// The command and the UI refresh sit in separate try blocks, so a failure inside
        /// MatchEventLength is reported and UpdateUI still runs; both stay inside the UndoBlock, so
        /// any changes made before an exception keep the same undo name.
        /// </summary>
        private void matchEventLength_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Match Event Length"))
            {
                try
                {
                    MatchEventLength(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        $"Error matching event length: {ex.Message}",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                try
                {
                    vegas.UpdateUI();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        $"Error updating UI: {ex.Message}",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as matchEventLength_Click: the resize errors and the refresh
        /// errors are reported separately, and the refresh runs even after a resize failure.
        /// </summary>
        private void resizeGenerator_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Resize Media Generator"))
            {
                try
                {
                    ResizeMediaGenerators(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        $"Error resizing media generator: {ex.Message}",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                try
                {
                    vegas.UpdateUI();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        $"Error updating UI: {ex.Message}",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Sets each qualifying event's media Length to the event's own Length. For example, a
        /// generated-media event that is 5 seconds long gets media 5 seconds long. Events that fail
        /// any filter below are skipped without a message.
        /// </summary>
        private void MatchEventLength(Vegas vegas)
            {
                List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);

                // Null and empty selections are handled the same way; nothing is changed, and the
                // calling handler still refreshes the UI afterwards.
                if (selectedEvents == null || selectedEvents.Count == 0)
                {
                    MessageBox.Show("No Event Selected.", "Upps!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                foreach (TrackEvent trackEvent in selectedEvents)
                {
                    // Only video events go on; audio events are left alone.
                    if (!trackEvent.IsVideo())
                    {
                        continue;
                    }

                    // An event with no active take has no media to resize.
                    Take take = trackEvent.ActiveTake;
                    if (take == null)
                    {
                        continue;
                    }

                    Media media = take.Media;
                    if (media == null)
                    {
                        continue;
                    }

                    // Only media the host marks as generated is resized; file-based media is
                    // skipped.
                    if (!media.IsGenerated())
                    {
                        continue;
                    }

                    // A failure on one event is shown with that event's name, and the loop goes on
                    // to the remaining selected events.
                    try
                    {
                        media.Length = trackEvent.Length;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(
                            $"Could not set length for event '{trackEvent.Name}'.\n{ex.Message}",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
        /// <summary>
        /// Unlike the click handlers, this runs without its own UndoBlock or UpdateUI call. Each
        /// non-empty line of the prompt text is handed to ProcessLine in order. For example,
        /// "A\r\n\r\nB" on Windows gives the two lines "A" and "B".
        /// </summary>
        public void RegionsOnTimecodes(Vegas vegas)
        {
            string input = PromptForTimecodes();

            // Only null counts as cancellation. An empty string gets past this check, splits into
            // zero lines and does nothing.
            if (input == null)
            {
                MessageBox.Show("Operation cancelled or no input provided.");
                return;
            }

            // The split uses the whole Environment.NewLine string, so on Windows only "\r\n"
            // separates lines, and text joined with bare "\n" stays as one line.
            string[] values = input.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string value in values)
            {
                ProcessLine(vegas, value);
            }
        }

        /// <summary>
        /// There is no try/catch here, so an exception from DistributePanKeys or UpdateUI leaves
        /// the handler. The using block still disposes the UndoBlock on the way out.
        /// </summary>
        private void panKeysD_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("PAN Keys Distribute"))
            {
                DistributePanKeys(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Same unguarded pattern as panKeysD_Click, running LoopPanKeys.
        /// </summary>
        private void panKeysL_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("PAN Keys Loop"))
            {
                LoopPanKeys(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// The reset and the refresh are guarded separately, so the UI still refreshes after a
        /// failed reset.
        /// </summary>
        private void resetPAN_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Reset Pan/Crop"))
            {
                try
                {
                    ResetPanCrop(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        $"Error resetting Pan/Crop: {ex.Message}",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                try
                {
                    vegas.UpdateUI();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        $"Error updating UI: {ex.Message}",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Unguarded: an exception from SetLastKeyframeToEventEnd skips UpdateUI but still disposes
        /// the UndoBlock.
        /// </summary>
        private void setPANkey_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Set PAN Key"))
            {
                SetLastKeyframeToEventEnd(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Unguarded wrapper around SwapPanCropKeyframes.
        /// </summary>
        private void swapPAN_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Swap PAN Keys"))
            {
                SwapPanCropKeyframes(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Unguarded wrapper around SelectRegionsAndAddMarkers.
        /// </summary>
        private void addMSelection_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Add Markers To Selection"))
            {
                SelectRegionsAndAddMarkers(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Removes every marker in the project at once, with no confirmation; the UndoBlock lets it
        /// be undone as one step.
        /// </summary>
        private void deleteMarkers_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Delete All Markers"))
            {
                vegas.Project.Markers.Clear();
               
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Removes every region in the project; markers are left untouched.
        /// </summary>
        private void deleteRegions_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Delete All Regions"))
            {
                vegas.Project.Regions.Clear();
                
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Unguarded wrapper around AddMarkersToEventStart.
        /// </summary>
        private void addMatEventStart_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Add Markers To Event Start"))
            {
                AddMarkersToEventStart(vegas);
               
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Unguarded wrapper around AddMarkersToEventEnd, which catches and reports its own errors.
        /// </summary>
        private void addMatEventEnd_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Add Markers To Event End"))
            {
                AddMarkersToEventEnd(vegas);
               
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// AddMarkersWithinRegions asks for a spacing and reports its own errors, so this wrapper
        /// only groups and refreshes.
        /// </summary>
        private void addMarkersWithinRegions_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Add Markers Within Regions"))
            {
                AddMarkersWithinRegions(vegas);
               
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// AddRegionsOnSelectedEvents reports its own errors, so this wrapper only groups the new
        /// regions and refreshes.
        /// </summary>
        private void addRegionEvents_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Add Regions On Events"))
            {
                AddRegionsOnSelectedEvents(vegas);
               
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Any region edits made through the dialog fall under the "RegionLabel" undo step, because
        /// the dialog runs inside the using block.
        /// </summary>
        private void regionLabels_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("RegionLabel"))
            {
                ShowRegionLabelsDialog(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Unguarded wrapper around AddMidPointMarkers.
        /// </summary>
        private void midPointM_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Add MidPoint Marker"))
            {
                AddMidPointMarkers(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Unguarded wrapper around DeleteSelectedRegions.
        /// </summary>
        private void deleteSRegions_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("DeleteSelectedRegions"))
            {
                DeleteSelectedRegions(vegas);

              
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Requires at least one marker and at least one selected event before copying. Each early
        /// return still disposes the UndoBlock. A failed copy returns before UpdateUI runs, and the
        /// outer catch covers failures in the checks themselves.
        /// </summary>
        private void copyEvntMarkers_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Copy Events at Markers"))
            {
                try
                {
                    // The marker check comes first, so with no markers the selection is never
                    // read.
                    if (vegas.Project.Markers.Count == 0)
                    {
                        MessageBox.Show("There should be at least 1 marker.", "Oops!",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // This list only serves the emptiness check; CopyEventsAtMarkers receives just
                    // `vegas`.
                    List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
                    if (selectedEvents == null || selectedEvents.Count == 0)
                    {
                        MessageBox.Show("There should be at least 1 selected event.", "Oops!",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    try
                    {
                        CopyEventsAtMarkers(vegas);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error copying events at markers: {ex.Message}",
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    try
                    {
                        vegas.UpdateUI();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error updating UI: {ex.Message}", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Unexpected error: {ex.Message}", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Requires at least one region and exactly one selected event. For example, two selected
        /// events show "Select exactly one event" and nothing is copied. Each stage reports its own
        /// error and stops before the later stages run.
        /// </summary>
        private void copyEvntRegions_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Copy Event in Regions"))
            {
                try
                {
                    // Ensure regions exist
                    if (vegas.Project.Regions.Count == 0)
                    {
                        MessageBox.Show("No regions found in the project.", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    try
                    {
                        // The list lives only inside this try block; CopyEventInRegions is given
                        // `vegas` and gets no reference to it.
                        List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
                        if (selectedEvents == null || selectedEvents.Count != 1)
                        {
                            MessageBox.Show("Select exactly one event to proceed.", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error retrieving selected events: {ex.Message}", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    try
                    {
                        CopyEventInRegions(vegas);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error copying event in regions: {ex.Message}", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    try
                    {
                        vegas.UpdateUI();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error updating UI: {ex.Message}", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Unexpected error: {ex.Message}", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// No UndoBlock and no UpdateUI: the export runs directly.
        /// </summary>
        private void exportMarkers_Click(object sender, EventArgs e)
        {
            ExportMarkersToCsv(vegas);
        }
        /// <summary>
        /// Runs without an UndoBlock, so any markers the import adds are not grouped under a named
        /// undo step here.
        /// </summary>
        private void importMarkers_Click(object sender, EventArgs e)
        {
            ImportMarkersFromCsv(vegas);
        }

        /// <summary>
        /// Unguarded wrapper around AlignSelectedEventEnds.
        /// </summary>
        private void paraEvents_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Parallel Events"))
            {
                AlignSelectedEventEnds(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Unguarded wrapper around SortPortraitEvents.
        /// </summary>
        private void sortPortraitEvents_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Sort Portrait Events"))
            {
                SortPortraitEvents(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Unguarded wrapper around SortImageEvents.
        /// </summary>
        private void sortImages_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Sort Image Events"))
            {
                SortImageEvents(vegas);
                vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Checks markers first, then the selection, with the selection read in its own try so a
        /// read failure gets its own message. Only then does it call SnapshotsAtMarkers and
        /// refresh, and a snapshot failure returns before the refresh.
        /// </summary>
        private void snapAtMark_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Snap Events at Markers"))
            {
                try
                {
                    if (vegas.Project.Markers.Count == 0)
                    {
                        MessageBox.Show("There should be at least 1 marker.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    try
                    {
                        List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
                        if (selectedEvents == null || selectedEvents.Count == 0)
                        {
                            MessageBox.Show("There should be at least 1 selected event.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error retrieving selected events: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    try
                    {
                        SnapshotsAtMarkers(vegas);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error snapping events at markers: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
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
                catch (Exception ex)
                {
                    MessageBox.Show($"Unexpected error: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Checks markers and selection here before calling SplitAtMarkers, which repeats the same
        /// checks. Because SplitAtMarkers shows its own errors and returns normally, UpdateUI still
        /// runs after a split that failed partway.
        /// </summary>
        private void splitAtMark_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Split at Markers"))
            {
                try
                {
                    if (vegas.Project.Markers.Count == 0)
                    {
                        MessageBox.Show("There should be at least 1 marker.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    List<TrackEvent> selectedEvents = GetSelectedEvents(vegas);
                    if (selectedEvents == null || selectedEvents.Count == 0)
                    {
                        MessageBox.Show("There should be at least 1 selected event.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    try
                    {
                        SplitAtMarkers(vegas);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error splitting at markers: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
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
                catch (Exception ex)
                {
                    MessageBox.Show($"Unexpected error: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// The order matters. Check the selection, record the current markers, turn regions into
        /// markers, split at all markers, refresh, then ask whether to remove regions. The marker
        /// list has to be recorded before RegionsToMarkers runs, or the markers made from regions
        /// could not be told apart later.
        /// </summary>
        private void splitAtRegions_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Split Events at Regions"))
            {
                List<TrackEvent> trackEvents;

                try
                {
                    // Retrieve selected events
                    trackEvents = GetSelectedEvents(vegas);
                    if (trackEvents == null || trackEvents.Count == 0)
                    {
                        MessageBox.Show("No selected events found.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error retrieving selected events: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The markers the project had before are kept apart from the ones made from regions.
                List<Marker> userMarkers = vegas.Project.Markers.ToList();

                try
                {
                    // After this call the project's markers include those made from regions, so
                    // the split below also cuts at markers the user placed earlier.
                    RegionsToMarkers(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error converting regions to markers: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try
                {
                    SplitAtMarkers(vegas);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error splitting at markers: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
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

                DialogResult dialogResult;

                try
                {
                    // The question comes after the split and refresh. Answering No keeps the
                    // regions and the markers made from them, and the split stays either way.
                    dialogResult = MessageBox.Show("Do You Want To Remove Regions Now?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error displaying confirmation dialog: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Answering Yes clears all regions and the markers made from regions; markers that
                // were already in the project stay.
                if (dialogResult == DialogResult.Yes)
                {
                    try
                    {
                        vegas.Project.Regions.Clear();
                        // The loop walks a ToList snapshot, so removing markers does not change
                        // the sequence being enumerated. Any marker not found in userMarkers is
                        // removed.
                        foreach (Marker marker in vegas.Project.Markers.ToList()) if (!userMarkers.Contains(marker)) vegas.Project.Markers.Remove(marker);
                        vegas.UpdateUI();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error removing regions or updating UI: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Needs only at least one marker; unlike the other marker commands, it does not check for
        /// a selected event.
        /// </summary>
        private void textAtMark_Click(object sender, EventArgs e)
        {
            using (UndoBlock undo = new UndoBlock("Create Text at Markers"))
            {
                try
                {
                    if (vegas.Project.Markers.Count == 0)
                    {
                        MessageBox.Show("No marker exists.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    try
                    {
                        CreateTextAtMarkers(vegas);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error creating text at markers: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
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
                catch (Exception ex)
                {
                    MessageBox.Show($"Unexpected error: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Asks for a spacing in seconds. For each region it adds a marker at the region start,
        /// then one every spacing step while the position stays strictly before the region end. For
        /// example, start 10 s, length 5 s, spacing 2 s gives markers at 10, 12 and 14 s; with
        /// length 4 s the candidate at 14 s equals the end and is left out. Existing markers are
        /// not checked, so running it twice adds the markers again.
        /// </summary>
        private void AddMarkersWithinRegions(Vegas vegas)
        {
            try
            {
                double markerDistance = AskDistanceSeconds();

                // A result of exactly -1 ends the method before any marker is added.
                if (markerDistance == -1)
                {
                    return;
                }

                // A null `vegas` raises an exception here, which the outer catch turns into the
                // "unexpected error" message.
                if (vegas == null)
                {
                    throw new ArgumentNullException(
                        "vegas",
                        "Vegas object cannot be null.");
                }

                // Markers are added while the Regions collection is enumerated; the loop adds to
                // Markers only, never to the collection it is walking.
                foreach (ScriptPortal.Vegas.Region region in vegas.Project.Regions)
                {
                    // A failure inside one region is shown with that region's label, and the loop
                    // continues with the next region.
                    try
                    {
                        Timecode regionStart = region.Position;
                        Timecode regionEnd = regionStart + region.Length;

                        Marker regionStartMarker = new Marker(regionStart);
                        vegas.Project.Markers.Add(regionStartMarker);

                        // The spacing is converted once per region, and each step adds this
                        // Timecode to the previous position.
                        Timecode marker_Spacing = Timecode.FromSeconds(markerDistance);
                        
                        for (Timecode position = regionStart + marker_Spacing; position < regionEnd; position = position + marker_Spacing)
                        {
                            Marker marker = new Marker(position);
                            vegas.Project.Markers.Add(marker);
                        }
                    }
                    catch (Exception exInner)
                    {
                        MessageBox.Show(
                            $"Error while adding markers within region '{region.Label}': {exInner.Message}",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"An unexpected error occurred: {ex.Message}",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Adds one region per selected event that has an active take with media, spanning exactly
        /// the event's start and length. Events on different tracks that overlap in time give
        /// overlapping regions, and identical spans are not merged. Errors are caught at the event,
        /// track and method levels, so one bad event or track is reported while the others are
        /// still processed.
        /// </summary>
        private void AddRegionsOnSelectedEvents(Vegas vegas)
        {
            try
            {
                int selectedCount = 0;

                foreach (Track track in vegas.Project.Tracks)
                {
                    try
                    {
                        foreach (TrackEvent trackEvent in track.Events)
                        {
                            try
                            {
                                if (trackEvent.Selected && trackEvent.ActiveTake != null && trackEvent.ActiveTake.Media != null)
                                {
                                    selectedCount++;
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"Error processing TrackEvent: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error processing Track: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                
                foreach (Track track in vegas.Project.Tracks)
                {
                    try
                    {
                        foreach (TrackEvent trackEvent in track.Events)
                        {
                            try
                            {
                                // The same selection-and-media test as the first pass decides
                                // which events receive a region.
                                if (trackEvent.Selected && trackEvent.ActiveTake != null && trackEvent.ActiveTake.Media != null)
                                {
                                    Timecode eventStart = trackEvent.Start;
                                    Timecode eventLength = trackEvent.Length;

                                    // Создать регион
                                    ScriptPortal.Vegas.Region region = new ScriptPortal.Vegas.Region(eventStart, eventLength);
                                    vegas.Project.Regions.Add(region);
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"Error processing TrackEvent: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error processing Track: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Unexpected error: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Replaces every region in the project with a single one matching the transport loop
        /// region. For example, a loop from 2 s to 6 s (start 2 s, length 4 s) leaves one region at
        /// 2 s lasting 4 s, and all earlier regions are gone.
        /// </summary>
        private void AddRegionToSelection(Vegas vegas)
        {
            vegas.Project.Regions.Clear();
            Timecode loop_Region_Start = vegas.Transport.LoopRegionStart;
            Timecode loop_Region_Length = vegas.Transport.LoopRegionLength;
            ScriptPortal.Vegas.Region region = new ScriptPortal.Vegas.Region(loop_Region_Start, loop_Region_Length);
            vegas.Project.Regions.Add(region);
        }
        
        /// <summary>
        /// Checks for markers and a selection, each with an informational message, and then hands
        /// off to SplitAtMarkersHelper. Any exception is shown here and not rethrown, so callers
        /// carry on as if it succeeded.
        /// </summary>
        private void SplitAtMarkers(Vegas vegas)
        {
            try
            {
                // The selected-event list is used only for the emptiness check; the helper reads
                // the Selected flag from each track's events again.
                List<TrackEvent> selected_Tracks_Events = GetSelectedEvents(vegas);
                int markerCount = vegas.Project.Markers.Count;

                if (markerCount == 0)
                {
                    MessageBox.Show("No markers found in the project.", "No Markers", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (selected_Tracks_Events == null || selected_Tracks_Events.Count == 0)
                {
                    MessageBox.Show("No events selected.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                
                SplitAtMarkersHelper(vegas);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// For every selected non-audio event on every track, walks the markers in the order the
        /// collection gives them. Each marker inside the event, with both ends inclusive, triggers
        /// a Split. For example, an event starting at 10 s and a marker at 13 s give a split length
        /// of 13 − 10 = 3 s.
        /// </summary>
        private void SplitAtMarkersHelper(Vegas vegas)
        {
            try
            {
                int markerCount = vegas.Project.Markers.Count;

                // This repeats the check in SplitAtMarkers, so the helper also stops quietly when
                // called directly with no markers.
                if (markerCount == 0)
                {
                    return;
                }

                foreach (Track track in vegas.Project.Tracks)
                {
                    // Split adds events to the track, so a copy of its event list is enumerated;
                    // the new pieces are not visited.
                    foreach (TrackEvent e in new List<TrackEvent>(track.Events))
                    {
                        if (e.Selected)
                        {
                            // Only audio is skipped, so every other media type, such as video, is
                            // split.
                            if (e.MediaType == ScriptPortal.Vegas.MediaType.Audio)
                            {
                                continue;
                            }

                            // segmentStart begins at the event start and moves to each split
                            // point, so each split length is measured from the previous cut and
                            // not from the event start.
                            Timecode segmentStart = e.Start;

                            foreach (Marker marker in vegas.Project.Markers)
                            {
                                // The comparison is inclusive, so a marker exactly at the event's
                                // start or end also passes and leads to a Split call.
                                if (marker.Position >= e.Start && marker.Position <= e.End)
                                {
                                    Timecode splitPoint = marker.Position;
                                    Timecode segmentLength = splitPoint - segmentStart;
                                    e.Split(segmentLength);
                                    segmentStart = splitPoint;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while splitting: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Adds a marker at the end time of each selected event unless a marker already sits at
        /// exactly that Timecode. Audio and video events are both included. Any exception is shown
        /// and ends the method, keeping the markers added before it.
        /// </summary>
        private void AddMarkersToEventEnd(Vegas vegas)
        {
            try
            {
                // Get selected events
                List<TrackEvent> trackEvents = GetSelectedEvents(vegas);

                // This list only gates the work; the loop below reads the Selected flag from each
                // track's events itself.
                if (trackEvents == null || trackEvents.Count == 0)
                {
                    MessageBox.Show("No selected events found.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                
                // Matching relies on Timecode equality and hashing, so only a marker at the
                // identical position counts as present; one slightly earlier or later does not
                // stop a new marker.
                HashSet<Timecode> existingMarkers = new HashSet<Timecode>();

                foreach (Marker marker in vegas.Project.Markers)
                {
                    existingMarkers.Add(marker.Position);
                }

                foreach (Track track in vegas.Project.Tracks)
                {
                    foreach (TrackEvent evnt in track.Events)
                    {
                        if (evnt.Selected)
                        {
                            Timecode markerPosition = evnt.End;

                            // Check for marker overlap
                            if (!existingMarkers.Contains(markerPosition))
                            {
                                Marker marker = new Marker(markerPosition);
                                vegas.Project.Markers.Add(marker);
                                // Recording each new position makes two selected events ending at
                                // the same time produce a single marker, not two.
                                existingMarkers.Add(markerPosition);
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
    }
}
