using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Region = ScriptPortal.Vegas.Region;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        /// <summary>
        /// Builds a single text summary of the project and shows it in a message box. A null host
        /// or project shows an error instead, and any exception is reported rather than thrown.
        /// </summary>
        void ShowProjectInfo(Vegas MyProjectInfo_vegas)
        {
            try
            {
                if (MyProjectInfo_vegas != null && MyProjectInfo_vegas.Project != null)
                {
                    int MyProjectInfo_totalVideoEvents, MyProjectInfo_totalAudioEvents,
                        MyProjectInfo_selectedVideoEvents, MyProjectInfo_selectedAudioEvents;
                    int MyProjectInfo_totalImageEvents, MyProjectInfo_selectedImageEvents;
                    int MyProjectInfo_totalNestedProjects = 0;
                    int MyProjectInfo_totalMedia, MyProjectInfo_totalVideoMedia, MyProjectInfo_totalAudioMedia,
                        MyProjectInfo_totalImageMedia, MyProjectInfo_totalGeneratedMedia;

                    // Count events
                    CountEvents(MyProjectInfo_vegas, out MyProjectInfo_totalVideoEvents, out MyProjectInfo_totalAudioEvents,
                        out MyProjectInfo_selectedVideoEvents, out MyProjectInfo_selectedAudioEvents);

                    // Count image events
                    CountImageEvents(MyProjectInfo_vegas, out MyProjectInfo_totalImageEvents, out MyProjectInfo_selectedImageEvents);

                    // Count total tracks by type
                    int MyProjectInfo_audioTrackCount = CountTracksByMediaType(MyProjectInfo_vegas, MediaType.Audio);
                    int MyProjectInfo_videoTrackCount = CountTracksByMediaType(MyProjectInfo_vegas, MediaType.Video);

                    // Get project resolution
                    string MyProjectInfo_projectResolution = MyProjectInfo_vegas.Project.Video.Width.ToString() + " x " +
                                              MyProjectInfo_vegas.Project.Video.Height.ToString();

                    // Get project frame rate and resolution
                    System.Text.StringBuilder MyProjectInfo_infoBuilder = new System.Text.StringBuilder();
                    MyProjectInfo_infoBuilder.AppendLine(Path.GetFileName(MyProjectInfo_vegas.Project.FilePath));
                    // This reads the creation time of the project file on disk, so it is left out
                    // while the project has not been saved yet and has no file path.
                    if (!string.IsNullOrEmpty(MyProjectInfo_vegas.Project.FilePath)) MyProjectInfo_infoBuilder.AppendLine(File.GetCreationTime(MyProjectInfo_vegas.Project.FilePath).ToString());
                    // The string already contains leading "\n" characters, and AppendLine adds
                    // another break after them, which leaves blank lines between the groups.
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\n{0}\n@ {1} fps", MyProjectInfo_projectResolution,
                        MyProjectInfo_vegas.Project.Video.FrameRate));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\n{0} @ {1} Pixel Ratio",
                        MyProjectInfo_vegas.Project.Video.FieldOrder, MyProjectInfo_vegas.Project.Video.PixelAspectRatio));

                    // Calculate total media duration
                    double MyProjectInfo_totalDurationMs = MyProjectInfo_vegas.Project.Length.ToMilliseconds();
                    TimeSpan MyProjectInfo_totalDuration = TimeSpan.FromMilliseconds(MyProjectInfo_totalDurationMs);
                    // The "h" format shows only the hours part, which wraps after 24. A project
                    // lasting 25 hours shows as 1:0:0.
                    string MyProjectInfo_durationFormatted = MyProjectInfo_totalDuration.ToString(@"h\:m\:s");

                    // Append media duration and frames to the info builder
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\nDuration: {0}\nFrames: {1}", MyProjectInfo_durationFormatted,
                        MyProjectInfo_vegas.Project.Length.FrameCount));

                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\nVideo Tracks: {0}", MyProjectInfo_videoTrackCount));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("Audio Tracks: {0}", MyProjectInfo_audioTrackCount));

                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\nVideo Events: {0}", MyProjectInfo_totalVideoEvents));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("Selected: {0}", MyProjectInfo_selectedVideoEvents));

                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\nAudio Events: {0}", MyProjectInfo_totalAudioEvents));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("Selected: {0}", MyProjectInfo_selectedAudioEvents));

                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\nImages Events: {0}", MyProjectInfo_totalImageEvents));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("Selected: {0}", MyProjectInfo_selectedImageEvents));

                    // Keep track of unique project names to avoid counting duplicates
                    List<string> MyProjectInfo_uniqueProjectNames = new List<string>();

                    // Loop through each track and event to count nested projects without duplicates
                    foreach (Track MyProjectInfo_track in MyProjectInfo_vegas.Project.Tracks)
                    {
                        foreach (TrackEvent MyProjectInfo_ev in MyProjectInfo_track.Events)
                        {
                            // Check if the event's ActiveTake corresponds to a nested .veg project
                            string MyProjectInfo_fileExtension = MyProjectInfo_ev.ActiveTake != null && MyProjectInfo_ev.ActiveTake.MediaPath != null
                                                                 ? Path.GetExtension(MyProjectInfo_ev.ActiveTake.MediaPath)
                                                                 : string.Empty;

                            // Only .veg media counts as a nested project, compared
                            // case-insensitively. A duplicate is one that has the same file name
                            // without extension, so same-named projects in different folders count
                            // once.
                            if (!string.IsNullOrEmpty(MyProjectInfo_fileExtension) && MyProjectInfo_fileExtension.ToLower() == ".veg")
                            {
                                string MyProjectInfo_projectName = Path.GetFileNameWithoutExtension(MyProjectInfo_ev.ActiveTake.MediaPath);

                                // Check if this is a new unique nested project
                                if (!MyProjectInfo_uniqueProjectNames.Contains(MyProjectInfo_projectName))
                                {
                                    MyProjectInfo_uniqueProjectNames.Add(MyProjectInfo_projectName);
                                    MyProjectInfo_totalNestedProjects++;
                                }
                            }
                        }
                    }

                    // Append the total number of nested projects to the infoBuilder
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\nNested Projects: {0}", MyProjectInfo_totalNestedProjects));

                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\nMarkers: {0}", MyProjectInfo_vegas.Project.Markers.Count));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("Regions: {0}", MyProjectInfo_vegas.Project.Regions.Count));

                    // Count media types
                    CountMediaTypes(MyProjectInfo_vegas, out MyProjectInfo_totalMedia, out MyProjectInfo_totalVideoMedia,
                        out MyProjectInfo_totalAudioMedia, out MyProjectInfo_totalImageMedia, out MyProjectInfo_totalGeneratedMedia);

                    MyProjectInfo_infoBuilder.AppendLine(string.Format("\nTotal Media: {0}", MyProjectInfo_totalMedia));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("Video Media: {0}", MyProjectInfo_totalVideoMedia));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("Audio Media: {0}", MyProjectInfo_totalAudioMedia));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("Image Media: {0}", MyProjectInfo_totalImageMedia));
                    MyProjectInfo_infoBuilder.AppendLine(string.Format("Generated Media: {0}", MyProjectInfo_totalGeneratedMedia));

                    string MyProjectInfo_message = MyProjectInfo_infoBuilder.ToString();

                    // Display the information
                    MessageBox.Show(MyProjectInfo_message, "Project Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Vegas or Vegas Project is null.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception MyProjectInfo_ex)
            {
                MessageBox.Show("An error occurred: " + MyProjectInfo_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Helper function to count events
        internal static void CountEvents(Vegas vegas, out int totalVideoEvents, out int totalAudioEvents, out int selectedVideoEvents, out int selectedAudioEvents)
        {
            totalVideoEvents = 0;
            totalAudioEvents = 0;
            selectedVideoEvents = 0;
            selectedAudioEvents = 0;

            foreach (Track track in vegas.Project.Tracks)
            {
                foreach (TrackEvent ev in track.Events)
                {
                    // Events of any other media type are not counted in either total.
                    if (ev.MediaType == MediaType.Video)
                    {
                        totalVideoEvents++;
                        if (ev.Selected)
                        {
                            selectedVideoEvents++;
                        }
                    }
                    else if (ev.MediaType == MediaType.Audio)
                    {
                        totalAudioEvents++;
                        if (ev.Selected)
                        {
                            selectedAudioEvents++;
                        }
                    }
                }
            }
        }

        // Helper method to count image events
        void CountImageEvents(Vegas vegas, out int totalImageEvents, out int selectedImageEvents)
        {
            totalImageEvents = 0;
            selectedImageEvents = 0;

            // Loop through all tracks
            foreach (Track track in vegas.Project.Tracks)
            {
                foreach (TrackEvent ev in track.Events)
                {
                    // Check if the event has an active take and the file is an image
                    if (ev.ActiveTake != null && !string.IsNullOrEmpty(ev.ActiveTake.MediaPath))
                    {
                        string extension = Path.GetExtension(ev.ActiveTake.MediaPath);

                        // Check if it's an image extension
                        if (IsImageFile(extension))
                        {
                            totalImageEvents++;
                            if (ev.Selected)
                            {
                                selectedImageEvents++;
                            }
                        }
                    }
                }
            }
        }

        // Helper method to count different types of media in the project
        void CountMediaTypes(Vegas vegas, out int totalMedia, out int totalVideoMedia, out int totalAudioMedia, out int totalImageMedia, out int totalGeneratedMedia)
        {
            totalMedia = 0;
            totalVideoMedia = 0;
            totalAudioMedia = 0;
            totalImageMedia = 0;
            totalGeneratedMedia = 0;

            foreach (Media mediaItem in vegas.Project.MediaPool)
            {
                totalMedia++;

                // Count video, audio, and image media by checking stream types and file extensions
                if (mediaItem.Streams.Count > 0)
                {
                    foreach (MediaStream stream in mediaItem.Streams)
                    {
                        // Only the first stream decides how a media item is counted. A file whose
                        // first stream is video counts as video only, even if it also has audio.
                        if (stream is VideoStream)
                        {
                            totalVideoMedia++;
                            break; // Avoid double-counting if multiple video streams exist
                        }
                        else if (stream is AudioStream)
                        {
                            totalAudioMedia++;
                            break; // Avoid double-counting if multiple audio streams exist
                        }
                    }
                }

                // Count images based on file extensions
                if (IsImageFile(Path.GetExtension(mediaItem.FilePath)))
                {
                    totalImageMedia++;
                }

                // Count generated media using the IsGenerated() method
                else if (mediaItem.IsGenerated())
                {
                    totalGeneratedMedia++;
                }
            }
        }

        /// <summary>
        /// Works in two passes: it first writes resized copies into an "Optimized_Images" folder
        /// next to each source, then swaps the media in the project to point at those copies.
        /// Source files are not changed.
        /// </summary>
        void OptimizeImages(Vegas vegas)
        {
            int targetHeight = 1080;
            int resizeCount = 0;
            var replacedMediaList = new List<Tuple<Media, string>>();

            try
            {
                foreach (Media media in vegas.Project.MediaPool)
                {
                    if (string.IsNullOrEmpty(media.FilePath)) continue;

                    string ext = Path.GetExtension(media.FilePath).ToLower();
                    // This check compares against its own fixed list of extensions, lowercased,
                    // and is separate from IsImageFile.
                    if (ext != ".jpg" && ext != ".jpeg" && ext != ".png" && ext != ".bmp" && ext != ".tiff")
                        continue;

                    VideoStream vs = GetVideoStream(media);
                    // Only images taller than 1080 px are resized. Items whose video stream cannot
                    // be found are skipped.
                    if (vs == null || vs.Height <= targetHeight)
                        continue;

                    string originalDir = Path.GetDirectoryName(media.FilePath);
                    string newFolder = Path.Combine(originalDir, "Optimized_Images");

                    if (!Directory.Exists(newFolder))
                        Directory.CreateDirectory(newFolder);

                    // The output file name is derived from the source name, so an existing resized
                    // file from an earlier run at this path is overwritten by the save.
                    string newPath = Path.Combine(newFolder, Path.GetFileNameWithoutExtension(media.FilePath) + "_resized" + ext);

                    double ratio = (double)targetHeight / vs.Height;
                    // The width keeps the aspect ratio and is truncated toward zero. Example: a
                    // 4000x3000 image gives a ratio of 1080/3000 = 0.36 and a width of 1440.
                    int targetWidth = (int)(vs.Width * ratio);

                    if (ResizeAndSave(media.FilePath, newPath, targetWidth, targetHeight))
                    {
                        replacedMediaList.Add(Tuple.Create(media, newPath));
                        resizeCount++;
                    }
                }

                if (replacedMediaList.Count > 0)
                {
                    // All replacements happen inside one undo block, so a single undo restores
                    // every swapped image. The resizing and file writes above are done first and
                    // are outside the undo block.
                    using (new UndoBlock("Resize High-Res Images"))
                    {
                        foreach (var item in replacedMediaList)
                        {
                            // An already-imported media item with the resized path is reused
                            // before a new one is created, so running the tool twice does not add
                            // a duplicate pool entry for the same file.
                            Media newMedia = vegas.Project.MediaPool.Find(item.Item2) ?? Media.CreateInstance(vegas.Project, item.Item2);
                            item.Item1.ReplaceWith(newMedia);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
            finally
            {
                vegas.UpdateUI();
                // This sits in finally, so the count message appears even after an error. It
                // reports the files resized, which can be more than were swapped in if the
                // replacement step failed.
                MessageBox.Show(string.Format("{0} Images resized and moved to 'Optimized_Images' folder.", resizeCount));
            }
        }


        /// <summary>
        /// Returns false on any failure, such as an unreadable source or a failed save, without
        /// reporting the cause. The caller then leaves that media item unchanged.
        /// </summary>
        internal static bool ResizeAndSave(string input, string output, int w, int h)
        {
            try
            {
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(input))
                using (Bitmap bmp = new Bitmap(w, h))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(image, 0, 0, w, h);
                    }
                    // The copy is saved in the source image's own format taken from RawFormat. The
                    // source image is still open here because the using block has not ended yet.
                    bmp.Save(output, image.RawFormat);
                }
                return true;
            }
            catch { return false; }
        }

        void ShowSpeedLengthDialog(Vegas SpeedLength_vegas)
        {
            using (Form form = new Form())
            {
                form.Text = "Set Playback Rate & Length";
                form.Width = 300; form.Height = 480;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;

                FlowLayoutPanel SpeedLength_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };

                // The check boxes and the rate input are stored in fields because ApplyResetRate
                // and ApplyCustomRate read them when a button is clicked.
                setEventLengthCheckBox = new CheckBox { Text = "Set Event Length", Checked = true, AutoSize = true };
                SpeedLength_panel.Controls.Add(setEventLengthCheckBox);

                resetOffsetCheckBox = new CheckBox { Text = "Reset All Trims (Full Media)", Checked = false, AutoSize = true };
                SpeedLength_panel.Controls.Add(resetOffsetCheckBox);

                SpeedLength_panel.Controls.Add(CreateButton("Double Playback Rate", (s, e) => RunUnifiedProcess(SpeedLength_ev => ApplyRate(SpeedLength_ev, 2.0, true))));
                SpeedLength_panel.Controls.Add(CreateButton("Half Playback Rate", (s, e) => RunUnifiedProcess(SpeedLength_ev => ApplyRate(SpeedLength_ev, 0.5, true))));
                SpeedLength_panel.Controls.Add(CreateButton("Fast Rate (+0.1)", (s, e) => RunUnifiedProcess(SpeedLength_ev => ApplyRate(SpeedLength_ev, 0.1, false))));
                SpeedLength_panel.Controls.Add(CreateButton("Slow Rate (-0.1)", (s, e) => RunUnifiedProcess(SpeedLength_ev => ApplyRate(SpeedLength_ev, -0.1, false))));
                // The length steps of ±100 ms change only the event length, not the playback rate.
                SpeedLength_panel.Controls.Add(CreateButton("Stretch Length (+0.1s)", (s, e) => RunUnifiedProcess(SpeedLength_ev => { SpeedLength_ev.Length += Timecode.FromMilliseconds(100); })));
                SpeedLength_panel.Controls.Add(CreateButton("Shrink Length (-0.1s)", (s, e) => RunUnifiedProcess(SpeedLength_ev => { SpeedLength_ev.Length -= Timecode.FromMilliseconds(100); })));

                Label SpeedLength_lbl = new Label { Text = "Custom Rate (%):", Margin = new Padding(0, 10, 0, 0) };
                SpeedLength_panel.Controls.Add(SpeedLength_lbl);

                customRateInput = new NumericUpDown { Minimum = 5, Maximum = 400, Value = 100, Width = 250 };
                SpeedLength_panel.Controls.Add(customRateInput);

                SpeedLength_panel.Controls.Add(CreateButton("Apply Custom % Rate", (s, e) => RunUnifiedProcess(SpeedLength_ev => ApplyCustomRate(SpeedLength_ev))));

                Button SpeedLength_resetBtn = CreateButton("Reset Playback Rate", (s, e) => RunUnifiedProcess(SpeedLength_ev => ApplyResetRate(SpeedLength_ev)));
                SpeedLength_resetBtn.Width = 250; SpeedLength_resetBtn.Height = 40; SpeedLength_resetBtn.Margin = new Padding(0, 10, 0, 0);
                SpeedLength_panel.Controls.Add(SpeedLength_resetBtn);

                form.Controls.Add(SpeedLength_panel);
                form.ShowDialog();
            }
        }

        void ApplyCustomRate(TrackEvent ev)
        {
            double baseRate = ev.PlaybackRate;
            // The control's 5–400 range maps to playback rates from 0.05 to 4.0, for example 150
            // becomes 1.5.
            double targetRate = (double)customRateInput.Value / 100.0;


            HandleRateAndLength(ev, baseRate, targetRate);
        }

        void ApplyResetRate(TrackEvent ev)
        {
            // The rate is reset to 1.0 first. With the length option on, the length is then set
            // from the media, which overrides the length the rate change produced.
            ev.AdjustPlaybackRate(1.0, true);

            if (setEventLengthCheckBox.Checked && ev.ActiveTake != null)
            {
                if (resetOffsetCheckBox.Checked)
                {
                    // This ensures the event starts at the beginning of the media (0 trim)
                    ev.ActiveTake.Offset = Timecode.FromMilliseconds(0);
                    ev.Length = ev.ActiveTake.Media.Length;
                }
                else
                {
                    // Recalculates length to fit the remaining available media from current offset
                    double remaining = ev.ActiveTake.Media.Length.ToMilliseconds() - ev.ActiveTake.Offset.ToMilliseconds();
                    ev.Length = Timecode.FromMilliseconds((long)remaining);
                }
            }
        }

        /// <summary>
        /// Replaces the project's regions with regions named "Empty Space" that cover the time not
        /// covered by any region: before the first, between neighbours and after the last. It then
        /// drops any of these that overlap an event. Any exception is shown in a message box, and
        /// whatever was already applied stays.
        /// </summary>
        internal static void InvertRegions(Vegas vegas)
        {
            try
            {
                // Access the regions in the project
                RegionList regions = vegas.Project.Regions;

                // Get project length and store it
                Timecode projectLength = vegas.Project.Length;

                // Store the empty space regions that will be created
                List<Region> updatedRegions = new List<Region>();

                // Check if the regions list is empty
                if (regions.Count > 0)
                {
                    // Check if the first region starts at 00:00
                    Region firstRegion = regions[0];
                    // Regions[0] is taken as the earliest region; the gap checks below rely on the
                    // list already being ordered by position, because nothing here sorts it.
                    if (firstRegion.Position > Timecode.FromNanos(0))
                    {
                        // Create an empty space region from 00:00 to the start of the first region
                        Region emptySpaceRegion = new Region(Timecode.FromNanos(0), firstRegion.Position - Timecode.FromNanos(0), "Empty Space");
                        updatedRegions.Add(emptySpaceRegion);
                    }
                }
                else
                {
                    // If there are no regions, the entire project is empty space
                    Region newEmptySpaceRegion = new Region(Timecode.FromNanos(0), projectLength - Timecode.FromNanos(0), "Empty Space");
                    updatedRegions.Add(newEmptySpaceRegion);
                }

                // Loop through the existing regions and invert (find gaps between them)
                Timecode furthestEnd = Timecode.FromNanos(0);
                for (int i = 0; i < regions.Count - 1; i++)
                {
                    Region currentRegion = regions[i];
                    Region nextRegion = regions[i + 1];
                    if (currentRegion.End > furthestEnd) furthestEnd = currentRegion.End;

                    // Check if there's a gap between the furthest end so far and the next region
                    if (nextRegion.Position - furthestEnd > Timecode.FromNanos(0))
                    {
                        // Create an empty space region between the furthest end so far and the next region
                        Region emptySpaceRegion = new Region(furthestEnd, nextRegion.Position - furthestEnd, "Empty Space");
                        updatedRegions.Add(emptySpaceRegion);
                    }
                }

                // Check if the last region ends before the project length
                if (regions.Count > 0)
                {
                    Region lastRegion = regions[regions.Count - 1];
                    // Example: the last region covers 50s to 58s in a 60s project, so a trailing
                    // gap of 60 - 58 = 2s is added. If the last region reaches or passes the
                    // project end, nothing is added.
                    if (projectLength - (lastRegion.Position + lastRegion.Length) > Timecode.FromNanos(0))
                    {
                        // Create an empty space region from the end of the last region to the end of the project
                        Region emptySpaceRegion = new Region(lastRegion.Position + lastRegion.Length, projectLength - (lastRegion.Position + lastRegion.Length), "Empty Space");
                        updatedRegions.Add(emptySpaceRegion);
                    }
                }

                // Clear the original regions and add the inverted empty space regions
                regions.Clear();
                foreach (Region region in updatedRegions)
                {
                    regions.Add(region);
                }

                // Call RemoveRegionsWithEvents after inverting
                RemoveRegionsWithEvents(vegas, regions);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        // Function to remove any regions absorbed by events in the VIDEO and AUDIO track
        internal static void RemoveRegionsWithEvents(Vegas vegas, IList<Region> regions)
        {
            try
            {
                // Create a list to store all events in the video and audio tracks
                List<TrackEvent> allEvents = new List<TrackEvent>();

                // Loop through each track (both video and audio track)
                foreach (Track track in vegas.Project.Tracks)
                {
                    foreach (TrackEvent ev in track.Events)
                    {
                        // Events from every track are gathered into one list up front, so each
                        // region is checked against the same flat list instead of walking the
                        // tracks again for every region.
                        allEvents.Add(ev);
                    }
                }

                // List to store regions that have overlapping events and need to be removed
                List<Region> updatedRegions = new List<Region>();

                // Loop through each region and check if it overlaps with any track events
                foreach (Region region in regions)
                {
                    // Check for overlap with any event in the combined track event list
                    bool regionOverlap = false;
                    foreach (TrackEvent trackEvent in allEvents)
                    {
                        Timecode trackEventEnd = trackEvent.Start + trackEvent.Length;
                        // This is an open-interval test. An event that ends exactly where the
                        // region starts, or starts exactly where it ends, does not count as
                        // overlapping, so gaps that only touch an event are kept.
                        if (trackEvent.Start < region.Position + region.Length && trackEventEnd > region.Position)
                        {
                            // Overlap found
                            regionOverlap = true;
                            break; // No need to check other events, because we found an overlap
                        }
                    }

                    // If the region overlaps with any track event, mark it for removal
                    if (regionOverlap)
                    {
                        // Removals are collected first and applied after the loop. Removing them
                        // inside the foreach would change the list while it is being enumerated.
                        updatedRegions.Add(region);
                    }
                }

                // Remove the overlapping regions
                foreach (Region regionToRemove in updatedRegions)
                {
                    regions.Remove(regionToRemove);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while removing regions with events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
