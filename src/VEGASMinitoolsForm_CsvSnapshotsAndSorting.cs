/*
 * Implements project commands for VEGAS: importing markers and regions from a CSV or text file,
 * lining up the ends of selected events, moving selected portrait, square or still-image video
 * events onto new tracks, saving JPEG snapshots at markers and importing them into a media bin,
 * turning regions into marker pairs, adding title events between markers, and prompting for a
 * distance or a gap. Each command works on the Vegas object passed to it and reports outcomes
 * through message boxes. The snapshot commands share the snapshotsBin field: AddSnapshotsBin fills
 * it, and SnapshotsAtMarkers then passes it to ImportSnapshots. The sorting commands first copy
 * events to new tracks, then mark the originals selected and remove them with
 * DeleteSelectedEvents.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using ScriptPortal.Vegas;
using System.Windows.Forms;
using System.Collections.Generic;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        /// <summary>
        /// Lets the user pick a file and reads it line by line. Each usable row becomes a marker or
        /// a region in the project. The counts of markers and regions added are shown at the end.
        /// </summary>
        internal static void ImportMarkersFromCsv(Vegas ImportMarkersFromCSV_vegas)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "CSV and Text files (*.csv, *.txt)|*.csv;*.txt|All files (*.*)|*.*";
                openFileDialog.Title = "Import Markers/Regions";

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Every marker and region is added inside this UndoBlock, including any added
                    // before a later row throws.
                    using (new UndoBlock("Import Markers/Regions"))
                    {
                        try
                        {
                            // The whole file is read into memory at once. If reading fails, the
                            // catch below shows the error and nothing is added.
                            string[] lines = File.ReadAllLines(openFileDialog.FileName);
                            int markerCount = 0;
                            int regionCount = 0;

                            // Skip header if present
                            int startIndex = 0;
                            // Only the first line can be treated as a header. It is skipped if it
                            // contains "Type" or "Position" anywhere in it, and this check is
                            // case-sensitive.
                            if (lines.Length > 0 && (lines[0].Contains("Type") || lines[0].Contains("Position")))
                            {
                                startIndex = 1;
                            }

                            for (int i = startIndex; i < lines.Length; i++)
                            {
                                string line = lines[i].Trim();
                                if (string.IsNullOrEmpty(line)) continue;

                                string[] parts = ParseCsvLine(line);
                                // A row needs type, start and end fields. Rows with fewer than
                                // three fields are ignored, and so are blank rows.
                                if (parts.Length < 3) continue;

                                string type = parts[0].Trim();
                                string startStr = parts[1].Trim();
                                string endStr = parts[2].Trim();
                                // The label is optional. Surrounding spaces and leftover quote
                                // characters are trimmed from it.
                                string label = parts.Length > 3 ? parts[3].Trim(new char[] { ' ', '"' }) : "";

                                // Parse Timecode
                                Timecode start = Timecode.FromString(startStr);

                                // The type is matched case-insensitively, so "marker" and "REGION"
                                // both work. Rows of any other type are skipped, but their start
                                // field is still parsed first, so a bad start value there still
                                // throws. The end field is only parsed for regions.
                                if (type.Equals("Marker", StringComparison.OrdinalIgnoreCase))
                                {
                                    Marker marker = new Marker(start, label);
                                    ImportMarkersFromCSV_vegas.Project.Markers.Add(marker);
                                    markerCount++;
                                }
                                else if (type.Equals("Region", StringComparison.OrdinalIgnoreCase))
                                {
                                    Timecode end = Timecode.FromString(endStr);
                                    ScriptPortal.Vegas.Region region = new ScriptPortal.Vegas.Region(start, end, label);
                                    ImportMarkersFromCSV_vegas.Project.Regions.Add(region);
                                    regionCount++;
                                }
                            }

                            ImportMarkersFromCSV_vegas.UpdateUI();
                            MessageBox.Show(string.Format("Successfully imported {0} markers and {1} regions.", markerCount, regionCount),
                                            "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception ex)
                        {
                            // An exception on any row, such as an unparsable timecode, stops the
                            // loop at that row. Markers and regions added before it remain, and
                            // the success message is not shown.
                            MessageBox.Show("Error importing file: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits one line on commas that lie outside double quotes. Quote characters are dropped,
        /// and they only switch quoting on and off. For example, Region,1,5,"Intro, part" gives
        /// four fields, the last being Intro, part.
        /// </summary>
        internal static string[] ParseCsvLine(string line)
        {
            List<string> fields = new List<string>();
            bool inQuotes = false;
            StringBuilder current = new StringBuilder();

            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];

                // A doubled quote switches quoting twice and adds nothing, so "" inside a field
                // disappears instead of becoming one quote.
                if (ch == '\"')
                {
                    inQuotes = !inQuotes;
                }
                else if (ch == ',' && !inQuotes)
                {
                    fields.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(ch);
                }
            }
            // The text after the last comma is always added as a field. An empty line therefore
            // gives one empty field, and a trailing comma gives an empty last field.
            fields.Add(current.ToString());

            return fields.ToArray();
        }
        /// <summary>
        /// For each track, takes the last selected event in that track's event order. It then
        /// stretches all of these events so they end where the furthest of them ends. Tracks with
        /// no selected event are left alone.
        /// </summary>
        internal static void AlignSelectedEventEnds(Vegas ParallelEvents_vegas)
{
    Dictionary<Track, TrackEvent> selectedBottomEvents = new Dictionary<Track, TrackEvent>();

    foreach (Track track in ParallelEvents_vegas.Project.Tracks)
    {
        TrackEvent bottomMostSelectedEvent = null;

        foreach (TrackEvent mEvent in track.Events)
        {
            if (mEvent.Selected)
            {
                // Later selected events overwrite earlier ones, so only the last selected event in
                // enumeration order is kept per track.
                bottomMostSelectedEvent = mEvent;
            }
        }

        if (bottomMostSelectedEvent != null)
        {
            selectedBottomEvents[track] = bottomMostSelectedEvent;
        }
    }
    
    if (selectedBottomEvents.Count == 0)
    { 
    return;
    }

    // The target is the latest end among the chosen events. Because of that, no chosen event ends
    // after it.
    Timecode targetEnd = GetFurthestEndTime(selectedBottomEvents.Values);

    foreach (TrackEvent mEvent in selectedBottomEvents.Values)
    {
        // Since each event ends at or before the target, its length only grows or stays the same.
        // For example, an event starting at 2s when the target is 10s gets length 8s.
        mEvent.Length = targetEnd - mEvent.Start;
    }
    ParallelEvents_vegas.UpdateUI();

}
        
        /// <summary>
        /// Returns the largest Start + Length among the events. An empty sequence gives zero.
        /// </summary>
        internal static Timecode GetFurthestEndTime(IEnumerable<TrackEvent> events)
        {
            // Starting from zero means an end at or before zero is never picked, and the result is
            // never negative.
            Timecode furthestEnd = Timecode.FromSeconds(0);

            foreach (TrackEvent trackEvent in events)
            {
                Timecode eventEnd = trackEvent.Start + trackEvent.Length;

                if (eventEnd > furthestEnd)
                {
                    furthestEnd = eventEnd;
                }
            }
            return furthestEnd;

        }
        
/// <summary>
/// Moves selected video events whose first video stream is taller than wide, or exactly square,
/// onto two new tracks. Each original is copied and then deleted. Events that are neither portrait
/// nor square stay where they are.
/// </summary>
private void SortPortraitEvents(Vegas SortPortraitEvents_vegas)

{
  List<TrackEvent> portraitEvents = new List<TrackEvent>();
  List<TrackEvent> squareEvents = new List<TrackEvent>();

  // find portrait resolution and square resolution events
  foreach (Track track in SortPortraitEvents_vegas.Project.Tracks)
  {
    foreach (TrackEvent trackEvent in track.Events)
    {
      // Only selected video events are checked. Portrait is tested first, so an event lands in at
      // most one list.
      if (trackEvent.Selected && trackEvent.MediaType == MediaType.Video)
      {
        // check if the video has portrait resolution
        if (IsPortraitResolution(trackEvent))
        {
          // add the video event to the selected portrait events list
          portraitEvents.Add(trackEvent);
        }
        else if (IsSquareResolution(trackEvent))
        {
          squareEvents.Add(trackEvent);
        }
      }
    }
  }

  // make a new track if we have any
  VideoTrack portraitTrack = null;
  VideoTrack squareTrack = null;

  // A track is created only when its list has events. This means the copy loops below never run
  // against a null track.
  if (portraitEvents.Count > 0)
  {
    portraitTrack = SortPortraitEvents_vegas.Project.AddVideoTrack(); // Created at the top
    portraitTrack.Name = "Portrait Events";
  }
  if (squareEvents.Count > 0)
  {
    squareTrack = SortPortraitEvents_vegas.Project.AddVideoTrack(); // Created at the top
    squareTrack.Name = "Square Events";
  }

  // The call order matters. The originals are marked Selected only after DeselectEvents has run
  // and after each one has been copied. DeleteSelectedEvents runs last.
  DeselectEvents(SortPortraitEvents_vegas);

  // Copy events
  foreach (TrackEvent trackEvent in portraitEvents)
  {
    // Copies keep the original start time, so the timeline position does not change.
    trackEvent.Copy(portraitTrack, trackEvent.Start);
    trackEvent.Selected = true; // Select events that will be deleted
  }

  foreach (TrackEvent trackEvent in squareEvents)
  {
    trackEvent.Copy(squareTrack, trackEvent.Start);
    trackEvent.Selected = true; // Select events that will be deleted
  }

  // Delete selected events
  DeleteSelectedEvents(SortPortraitEvents_vegas);
}

        /// <summary>
        /// Decides by stream index 0 of the active take's media. For example, 1080x1920 is
        /// portrait, while 1920x1080 and 1080x1080 are not. Non-video events give false.
        /// </summary>
        internal static bool IsPortraitResolution(TrackEvent trackEvent)
        {
            if (trackEvent.MediaType == MediaType.Video)
            {
                VideoStream videoStream = trackEvent.ActiveTake.Media.GetVideoStreamByIndex(0); 
       
                return videoStream.Height > videoStream.Width;
            }
            return false;
        }
        
        /// <summary>
        /// Uses the same first video stream as the portrait check. A stream is square only when
        /// height and width are exactly equal, as in 1080x1080.
        /// </summary>
        internal static bool IsSquareResolution(TrackEvent trackEvent)
        {
            if (trackEvent.MediaType == MediaType.Video)
            {
                VideoStream videoStream = trackEvent.ActiveTake.Media.GetVideoStreamByIndex(0);

                return videoStream.Height == videoStream.Width;
            }
            return false;
        }

        /// <summary>
        /// Moves selected video events whose media path ends in an image extension onto a new
        /// "Pictures" track. It does this by copying them and then deleting the originals.
        /// </summary>
        private void SortImageEvents(Vegas SortImageEvents_vegas)
        {
            List<TrackEvent> imageEvents = new List<TrackEvent>();

            // find Image Events
            foreach (Track track in SortImageEvents_vegas.Project.Tracks)
            {
                foreach (TrackEvent trackEvent in track.Events)
                {
                    if (trackEvent.Selected && trackEvent.MediaType == MediaType.Video)
                    {
                        // check if the video is an Image
                        if (IsImageEvent(trackEvent))
                        {
                            // add the video event to the selected image events list
                            imageEvents.Add(trackEvent);
                        }
                    }
                }
            }

            // Make a new track if we have any
            VideoTrack picturesTrack = null;

            // The Pictures track is created only if there are images to copy, so the copy loop
            // never receives a null track.
            if (imageEvents.Count > 0)
            {
                picturesTrack = SortImageEvents_vegas.Project.AddVideoTrack(); // Created at the top
                picturesTrack.Name = "Pictures";
            }

            // Selection is reset before the originals are re-marked. This keeps the later deletion
            // limited to what is selected after this point.
            DeselectEvents(SortImageEvents_vegas);

            // Copying image events
            foreach (TrackEvent trackEvent in imageEvents)
            {
                trackEvent.Copy(picturesTrack, trackEvent.Start);
                trackEvent.Selected = true; // Select events that will be deleted
            }

            // Keep selected audio events
            foreach (Track track in SortImageEvents_vegas.Project.Tracks)
            {
                foreach (TrackEvent trackEvent in track.Events)
                {
                    // Selected audio events on any track are deselected here, so
                    // DeleteSelectedEvents leaves them in place.
                    if (trackEvent.Selected && trackEvent.MediaType == MediaType.Audio)
                    {
                        trackEvent.Selected = false;
                    }
                }
            }

            if (picturesTrack != null)
            {
                // Events on the new Pictures track are deselected so that the deletion step cannot
                // remove the copies.
                foreach (TrackEvent trackEvent in picturesTrack.Events)
                {
                    trackEvent.Selected = false;
                }
            }

            // Delete selected events
            DeleteSelectedEvents(SortImageEvents_vegas);
        }
        
        /// <summary>
        /// Classifies by file extension only, case-insensitively: .jpg, .jpeg and .png. For
        /// example, photo.JPG matches, but photo.bmp and a video file do not.
        /// </summary>
        internal static bool IsImageEvent(TrackEvent SortImageEvents_IsImageEvent_trackEvent)
        {
            return SortImageEvents_IsImageEvent_trackEvent.MediaType == MediaType.Video 
            && (SortImageEvents_IsImageEvent_trackEvent.ActiveTake.MediaPath.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) 
                || SortImageEvents_IsImageEvent_trackEvent.ActiveTake.MediaPath.EndsWith(".png", StringComparison.OrdinalIgnoreCase) 
                    || SortImageEvents_IsImageEvent_trackEvent.ActiveTake.MediaPath.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase));
                  
        }

        /// <summary>
        /// Runs the snapshot workflow. It first makes sure the project has a file path, then saves
        /// a JPEG at every marker, and then optionally imports those files into the "Snapshots"
        /// media bin.
        /// </summary>
        private void SnapshotsAtMarkers(Vegas SnapshotsAtMarkers_vegas)
        {
            try
            {
                // Check if the project is saved
                if (string.IsNullOrEmpty(SnapshotsAtMarkers_vegas.Project.FilePath))
                {
                    DialogResult saveProject = MessageBox.Show("The project is not saved. Do you want to save it now?", "Save Project", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (saveProject == DialogResult.Yes)
                    {
                        // If the user answers No, the command ends here. After saving, the
                        // project's file path decides where the Snapshots folder goes.
                        SnapshotsAtMarkers_vegas.SaveProject();
                    }
                    else
                    {
                        return;
                    }
                }
            
                // SaveSnapshots returns false when it has already shown the reason, for example
                // when there are no markers. The import prompt is then skipped.
                if (!SaveSnapshots(SnapshotsAtMarkers_vegas)) return;
                DialogResult snap = MessageBox.Show("Snapshots saved successfully. Do you want to import them into the project?", "Import Snapshots", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (snap == DialogResult.Yes)
                {
                    // AddSnapshotsBin must run first because it sets the snapshotsBin field that
                    // is passed on the next line.
                    AddSnapshotsBin(SnapshotsAtMarkers_vegas);
                    ImportSnapshots(SnapshotsAtMarkers_vegas, snapshotsBin);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Finds a bin named exactly "Snapshots" among the top-level nodes of the root media bin,
        /// or creates one. The result is stored in the snapshotsBin field.
        /// </summary>
        private void AddSnapshotsBin(Vegas vegas)
        {
            bool binFound = false;
            // Only direct children of the root bin are checked. A Snapshots bin nested deeper is
            // not found, and the first match wins.
            foreach (IMediaBinNode node in vegas.Project.MediaPool.RootMediaBin)
            {
                if (node.NodeType == MediaBinNodeType.Bin)
                {
                    MediaBin bin = (MediaBin)node;
                    string name = bin.Name;
                    if (name == "Snapshots")
                    {
                        snapshotsBin = bin;
                        binFound = true;
                        break;
                    }
                }
            }

            // If the bin doesn't exist, create it
            if (!binFound)
            {
                // When no bin matches, a new one is created and added under the root bin.
                snapshotsBin = new MediaBin(vegas.Project, "Snapshots");
                vegas.Project.MediaPool.RootMediaBin.Add(snapshotsBin);
            }
        }

        /// <summary>
        /// Adds every .jpg file in the Snapshots folder next to the project file to the media pool.
        /// Each file is then placed in the given bin.
        /// </summary>
        internal static void ImportSnapshots(Vegas vegas, MediaBin snapshotsBin)
        {
            try
            {
                // The folder path is derived the same way as in SaveSnapshots, so both methods use
                // the same directory.
                string snapshotsFolderPath = Path.Combine(Path.GetDirectoryName(vegas.Project.FilePath), "Snapshots");

                // Check if the Snapshots folder exists
                if (!Directory.Exists(snapshotsFolderPath))
                {
                    MessageBox.Show("Snapshots folder not found. Please save snapshots first.", "Folder Not Found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // A null bin is replaced by a newly created "Snapshots" bin under the root bin.
                if (snapshotsBin == null)
                {
                    snapshotsBin = new MediaBin(vegas.Project, "Snapshots");
                    vegas.Project.MediaPool.RootMediaBin.Add(snapshotsBin);
                }

                // Check for snapshot files before trying to import them
                string[] snapshotFiles = Directory.GetFiles(snapshotsFolderPath, "*.jpg");

                // An empty folder ends the import with an information message, and the bin is left
                // unchanged.
                if (snapshotFiles.Length == 0)
                {
                    MessageBox.Show("No snapshot files found in the Snapshots folder.", "Nothing to Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Import images into the media bin
                foreach (string snapshotFile in snapshotFiles)
                {
                    // A failure on one file is reported and the loop continues, so the rest of the
                    // files still get imported.
                    try
                    {
                        Media snapshotMedia = vegas.Project.MediaPool.AddMedia(snapshotFile);
                        snapshotsBin.Add(snapshotMedia);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error importing '" + Path.GetFileName(snapshotFile) + "': " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }

                // This message appears after the loop even if some individual files failed.
                MessageBox.Show("Snapshots imported successfully into the 'Snapshots' bin.", "Import Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred during import: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Temporarily sets the preview to Best quality at full size. It then moves the cursor to
        /// each marker and saves a JPEG snapshot there. Returns true after the loop, or false when
        /// it stopped early.
        /// </summary>
        internal static bool SaveSnapshots(Vegas vegas)
        {
            // Save initial preview settings and the starting cursor position
            VideoRenderQuality initialRenderQuality = vegas.Project.Preview.RenderQuality;
            bool initialFullSize = vegas.Project.Preview.FullSize;
            // The original cursor position is kept so it can be put back once all markers are
            // done.
            Timecode initialCursorPosition = vegas.Transport.CursorPosition;
            try
            {
                // Set high preview quality
                vegas.Project.Preview.RenderQuality = VideoRenderQuality.Best;
                vegas.Project.Preview.FullSize = true; 

                // Get the project path and create a 'Snapshots' folder
                string projectDirectory = System.IO.Path.GetDirectoryName(vegas.Project.FilePath);
                
                // Both early returns put back the preview settings changed above. The cursor has
                // not moved yet at those points.
                if (string.IsNullOrEmpty(projectDirectory))
                {
                    vegas.Project.Preview.RenderQuality = initialRenderQuality;
                    vegas.Project.Preview.FullSize = initialFullSize;
                    MessageBox.Show("Please save your project before taking snapshots.", "Project Not Saved", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false; 
                }
                
                string snapshotsFolder = System.IO.Path.Combine(projectDirectory, "Snapshots");
                // The folder is created if needed before it is scanned for existing numbers. A
                // file named Snapshot-old.jpg counts as 0, and an empty folder makes numbering
                // start at 1.
                if (!Directory.Exists(snapshotsFolder)) Directory.CreateDirectory(snapshotsFolder);

                // Numbering continues after the highest existing snapshot number instead of
                // overwriting them. For example, with Snapshot-1.jpg and Snapshot-3.jpg present,
                // the next one saved is Snapshot-4.jpg.
                int snapshotCounter = Directory.GetFiles(snapshotsFolder, "Snapshot-*.jpg").Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f).Substring("Snapshot-".Length), out int n) ? n : 0).DefaultIfEmpty().Max() + 1;

                MarkerList markers = vegas.Project.Markers;
                
                // Check if there are any markers
                if (markers.Count == 0)
                {
                    // No markers means there is nothing to save. The method returns false so the
                    // caller does not offer the import.
                    vegas.Project.Preview.RenderQuality = initialRenderQuality;
                    vegas.Project.Preview.FullSize = initialFullSize;
                    MessageBox.Show("No markers found in project.", "Nothing to Snapshot", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false; 
                }
                vegas.UpdateUI();
                
                // Iterate through all markers
                foreach (Marker marker in markers)
                {
                    try
                    {
                        // Set cursor at the snapshot marker
                        vegas.Transport.CursorPosition = marker.Position;

                        // Save snapshot
                        string fileName = string.Format("Snapshot-{0}.jpg", snapshotCounter);
                        string filePath = Path.Combine(snapshotsFolder, fileName);

                        // The frame is taken at the cursor position that was just set to the
                        // marker.
                        vegas.SaveSnapshot(
                            filePath,
                            ImageFileFormat.JPEG,
                            vegas.Transport.CursorPosition);

                        // The counter advances only after a successful save, so a failed marker
                        // leaves no gap in the numbering.
                        snapshotCounter++; 
                    }
                    catch (Exception ex)
                    {
                        // A failure at one marker is reported with its label, and the remaining
                        // markers are still processed.
                        MessageBox.Show("Error at marker '" + marker.Label + "': " + ex.Message, "Snapshot Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                
                // Restore initial preview settings and cursor position
                vegas.Project.Preview.RenderQuality = initialRenderQuality;
                vegas.Project.Preview.FullSize = initialFullSize; 
                // The cursor is restored only on this success path, after all markers are done.
                vegas.Transport.CursorPosition = initialCursorPosition;
                vegas.UpdateUI();
                
                MessageBox.Show("Snapshots saved successfully!", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception outside the per-marker handler restores the preview quality and
                // size, then reports failure.
                vegas.Project.Preview.RenderQuality = initialRenderQuality;
                vegas.Project.Preview.FullSize = initialFullSize;
                MessageBox.Show("Error saving snapshots: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        /// <summary>
        /// Replaces every region with two markers, one at its start and one at its end, labelled
        /// with the region's label plus " (Start)" or " (End)".
        /// </summary>
        internal static void RegionsToMarkers(Vegas RegionsToMarkers_vegas)
        {
            try
            {
                if (RegionsToMarkers_vegas == null)
                {
                    // This throw happens inside the outer try, so a null argument is shown as a
                    // message box and not passed on to the caller.
                    throw new ArgumentNullException("RegionsToMarkers_vegas", "Vegas object cannot be null.");
                }
            
                List<ScriptPortal.Vegas.Region> convertedRegions = new List<ScriptPortal.Vegas.Region>();
                foreach (ScriptPortal.Vegas.Region region in RegionsToMarkers_vegas.Project.Regions)
                {
                    try
                    {
                        Marker markerStart = new Marker(region.Position, region.Label + " (Start)");
                        RegionsToMarkers_vegas.Project.Markers.Add(markerStart);

                        // The end marker is at Position + Length. For example, a region "Intro" at
                        // 10s lasting 5s gives markers at 10s "Intro (Start)" and 15s "Intro
                        // (End)".
                        Marker markerEnd = new Marker(region.Position + region.Length, region.Label + " (End)");
                        RegionsToMarkers_vegas.Project.Markers.Add(markerEnd);
                        // A region is recorded for removal only after both markers were added. If
                        // the end marker fails, the start marker stays and the region is kept.
                        convertedRegions.Add(region);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error while adding markers for region '" + region.Label + "': " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                
                // Removal is kept out of the first loop so the Regions collection is not changed
                // while it is being enumerated.
                try
                {
                    // Only the regions whose markers were both added are removed after the loop; a
                    // region whose markers failed stays.
                    foreach (ScriptPortal.Vegas.Region region in convertedRegions) RegionsToMarkers_vegas.Project.Regions.Remove(region);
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
        
        /// <summary>
        /// Adds a new video track with one "Titles &amp; Text" event per marker, using the
        /// "centered" preset. Each event runs from its marker to the next marker, or to the project
        /// end for the last one.
        /// </summary>
        private void CreateTextAtMarkers(Vegas CreateTextAtMarkers_vegas)
        {
            // Checked before any tracks are added, so the new video track does not affect this
            // result.
            bool projectHasAudio = CreateTextAtMarkers_vegas.Project.Tracks.Any(CreateTextAtMarkers_track => CreateTextAtMarkers_track.IsAudio());
            // The generator is looked up by its display name. If it is not found, the command
            // stops before any track is created.
            PlugInNode textGenerator = CreateTextAtMarkers_vegas.Generators.GetChildByName("Titles & Text");
            if (textGenerator == null)
            {
                MessageBox.Show("Text generator plug-in not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            VideoTrack newTrack = CreateTextAtMarkers_vegas.Project.AddVideoTrack();
            int textEventCount = 0;

            // The markers are copied into a list so the next marker can be reached by index.
            List<Marker> markers = CreateTextAtMarkers_vegas.Project.Markers.ToList();

            Timecode projectLength = CreateTextAtMarkers_vegas.Project.Length;

            for (int i = 0; i < markers.Count; i++)
            {
                Marker marker = markers[i];
                Timecode start = marker.Position;
                Timecode length;

                // Calculate length
                if (i < markers.Count - 1)
                {
                    // Lengths follow the list order. For example, markers at 2s and 5s in a 12s
                    // project give events from 2s to 5s (length 3s) and from 5s to 12s (length
                    // 7s).
                    Marker nextMarker = markers[i + 1];
                    length = nextMarker.Position - start;
                }
                else
                {
                    length = projectLength - start;
                }

                // Create text media and add it to new video track
                Media textMedia = new Media(textGenerator);
                // Each marker gets its own generated media, and the preset is applied to that
                // media's generator.
                textMedia.Generator.Preset = "centered";
                // The event is created first with its start and length, and the text stream is
                // attached to it as a take.
                VideoEvent textEvent = newTrack.AddVideoEvent(start, length);
                textEvent.AddTake(textMedia.GetVideoStreamByIndex(0));
                textEventCount++;
            }

            CreateTextAtMarkers_vegas.UpdateUI();
            MessageBox.Show(string.Format("Added {0} text events successfully!", textEventCount), "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            
            // A second video track is added only when the project had audio and no markers
            // produced text events.
            if (projectHasAudio && textEventCount == 0)
            {
                CreateTextAtMarkers_vegas.Project.AddVideoTrack();
            }
            
            // MatchEventLength runs after the count message has been shown and before the final UI
            // refresh.
            MatchEventLength(CreateTextAtMarkers_vegas);
            CreateTextAtMarkers_vegas.UpdateUI();
        }

        /// <summary>
        /// Shows a small modal dialog asking for a whole number of seconds from 1 to 9999. Returns
        /// that number on OK, and -1 when the dialog is closed another way or an error occurs.
        /// </summary>
        internal static double AskDistanceSeconds()
        {
            try
            {
            using (Form inputBox = new Form()) 
                {
                    try
                    {
                    Label lblPrompt = new Label();
                    NumericUpDown numInput = new NumericUpDown();
                    Button btnOK = new Button();

                    inputBox.Text = "Markers Distance";
                    lblPrompt.Text = "Enter Distance (Seconds):";
                    // The minimum of 1 means an OK result is never zero or negative, so -1 is free
                    // to mean cancelled.
                    numInput.Minimum = 1;
                    numInput.Maximum = 9999;
                    numInput.Value = 1;
                    btnOK.Text = "OK";
                    btnOK.DialogResult = DialogResult.OK;

                    // Set control sizes and locations
                    lblPrompt.SetBounds(10, 10, 100, 20);
                    numInput.SetBounds(10, 40, 125, 20);
                    btnOK.SetBounds(10, 70, 125, 23);
       

                    // Auto-adjust specific components
                    lblPrompt.AutoSize = true; 
           

                    // Adjust the input box size to fit contents
                    inputBox.ClientSize = new Size(160, 100);

                    inputBox.Controls.AddRange(new Control[] { lblPrompt, numInput, btnOK });
                    // The width is widened to fit the auto-sized label plus a 10-pixel margin. For
                    // example, a label ending at x=150 keeps 160, and one ending at x=200 gives
                    // 210.
                    inputBox.ClientSize = new Size(Math.Max(160, lblPrompt.Right + 10), inputBox.ClientSize.Height);

                    inputBox.FormBorderStyle = FormBorderStyle.FixedDialog;
                    inputBox.StartPosition = FormStartPosition.CenterScreen;
                    inputBox.MinimizeBox = false;
                    inputBox.MaximizeBox = false;

                    // Closing the dialog with the title bar button gives a result other than OK,
                    // which returns -1.
                    DialogResult result = inputBox.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        return (double)numInput.Value;
                    }
                    else
                    {
                        return -1d;
                    }
                }
                catch (Exception ex)
                    {
                        MessageBox.Show("Error creating or displaying the form: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return -1d;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unexpected error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1d;
            }
        }

        /// <summary>
        /// Asks for a gap length and calls AddGapsInTrack for every track in the project. It only
        /// proceeds if at least one event is selected.
        /// </summary>
        private void AddGapsToTracks(Vegas AddGaps_vegas)
        {
            try
            {
                List<TrackEvent> events = GetSelectedEvents(AddGaps_vegas);
                // The selected events only gate the command. They are not passed on, and every
                // track is processed.
                if (events == null || events.Count == 0)
                {
                    MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // A NaN result from the prompt means no value was given, and nothing is changed.
                double gapSeconds = PromptGapDuration();
                if (double.IsNaN(gapSeconds))
                {
                    return;
                }

                Timecode spaceAmount = Timecode.FromSeconds(gapSeconds);

                // Each track has its own try, so an error on one track is reported and the
                // remaining tracks are still processed.
                foreach (Track track in AddGaps_vegas.Project.Tracks)
                {
                    try
                    {
                        AddGapsInTrack(track, spaceAmount);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error occurred while adding gaps in track: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
