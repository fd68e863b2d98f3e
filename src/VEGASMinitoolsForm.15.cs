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
        internal static void CountEvents(Vegas MyProjectInfo_CountEvents_vegas, out int MyProjectInfo_CountEvents_totalVideoEvents, out int MyProjectInfo_CountEvents_totalAudioEvents, out int MyProjectInfo_CountEvents_selectedVideoEvents, out int MyProjectInfo_CountEvents_selectedAudioEvents)
        {
            MyProjectInfo_CountEvents_totalVideoEvents = 0;
            MyProjectInfo_CountEvents_totalAudioEvents = 0;
            MyProjectInfo_CountEvents_selectedVideoEvents = 0;
            MyProjectInfo_CountEvents_selectedAudioEvents = 0;

            foreach (Track MyProjectInfo_CountEvents_track in MyProjectInfo_CountEvents_vegas.Project.Tracks)
            {
                foreach (TrackEvent MyProjectInfo_CountEvents_ev in MyProjectInfo_CountEvents_track.Events)
                {
                    // Events of any other media type are not counted in either total.
                    if (MyProjectInfo_CountEvents_ev.MediaType == MediaType.Video)
                    {
                        MyProjectInfo_CountEvents_totalVideoEvents++;
                        if (MyProjectInfo_CountEvents_ev.Selected)
                        {
                            MyProjectInfo_CountEvents_selectedVideoEvents++;
                        }
                    }
                    else if (MyProjectInfo_CountEvents_ev.MediaType == MediaType.Audio)
                    {
                        MyProjectInfo_CountEvents_totalAudioEvents++;
                        if (MyProjectInfo_CountEvents_ev.Selected)
                        {
                            MyProjectInfo_CountEvents_selectedAudioEvents++;
                        }
                    }
                }
            }
        }

        // Helper method to count image events
        void CountImageEvents(Vegas MyProjectInfo_CountImageEvents_vegas, out int MyProjectInfo_CountImageEvents_totalImageEvents, out int MyProjectInfo_CountImageEvents_selectedImageEvents)
        {
            MyProjectInfo_CountImageEvents_totalImageEvents = 0;
            MyProjectInfo_CountImageEvents_selectedImageEvents = 0;

            // Loop through all tracks
            foreach (Track MyProjectInfo_CountImageEvents_track in MyProjectInfo_CountImageEvents_vegas.Project.Tracks)
            {
                foreach (TrackEvent MyProjectInfo_CountImageEvents_ev in MyProjectInfo_CountImageEvents_track.Events)
                {
                    // Check if the event has an active take and the file is an image
                    if (MyProjectInfo_CountImageEvents_ev.ActiveTake != null && !string.IsNullOrEmpty(MyProjectInfo_CountImageEvents_ev.ActiveTake.MediaPath))
                    {
                        string MyProjectInfo_CountImageEvents_extension = Path.GetExtension(MyProjectInfo_CountImageEvents_ev.ActiveTake.MediaPath);

                        // Check if it's an image extension
                        if (IsImageFile(MyProjectInfo_CountImageEvents_extension))
                        {
                            MyProjectInfo_CountImageEvents_totalImageEvents++;
                            if (MyProjectInfo_CountImageEvents_ev.Selected)
                            {
                                MyProjectInfo_CountImageEvents_selectedImageEvents++;
                            }
                        }
                    }
                }
            }
        }

        // Helper method to count different types of media in the project
        void CountMediaTypes(Vegas MyProjectInfo_CountMediaTypes_vegas, out int MyProjectInfo_CountMediaTypes_totalMedia, out int MyProjectInfo_CountMediaTypes_totalVideoMedia, out int MyProjectInfo_CountMediaTypes_totalAudioMedia, out int MyProjectInfo_CountMediaTypes_totalImageMedia, out int MyProjectInfo_CountMediaTypes_totalGeneratedMedia)
        {
            MyProjectInfo_CountMediaTypes_totalMedia = 0;
            MyProjectInfo_CountMediaTypes_totalVideoMedia = 0;
            MyProjectInfo_CountMediaTypes_totalAudioMedia = 0;
            MyProjectInfo_CountMediaTypes_totalImageMedia = 0;
            MyProjectInfo_CountMediaTypes_totalGeneratedMedia = 0;

            foreach (Media MyProjectInfo_CountMediaTypes_mediaItem in MyProjectInfo_CountMediaTypes_vegas.Project.MediaPool)
            {
                MyProjectInfo_CountMediaTypes_totalMedia++;

                // Count video, audio, and image media by checking stream types and file extensions
                if (MyProjectInfo_CountMediaTypes_mediaItem.Streams.Count > 0)
                {
                    foreach (MediaStream stream in MyProjectInfo_CountMediaTypes_mediaItem.Streams)
                    {
                        // Only the first stream decides how a media item is counted. A file whose
                        // first stream is video counts as video only, even if it also has audio.
                        if (stream is VideoStream)
                        {
                            MyProjectInfo_CountMediaTypes_totalVideoMedia++;
                            break; // Avoid double-counting if multiple video streams exist
                        }
                        else if (stream is AudioStream)
                        {
                            MyProjectInfo_CountMediaTypes_totalAudioMedia++;
                            break; // Avoid double-counting if multiple audio streams exist
                        }
                    }
                }

                // Count images based on file extensions
                if (IsImageFile(Path.GetExtension(MyProjectInfo_CountMediaTypes_mediaItem.FilePath)))
                {
                    MyProjectInfo_CountMediaTypes_totalImageMedia++;
                }

                // Count generated media using the IsGenerated() method
                else if (MyProjectInfo_CountMediaTypes_mediaItem.IsGenerated())
                {
                    MyProjectInfo_CountMediaTypes_totalGeneratedMedia++;
                }
            }
        }

        /// <summary>
        /// Works in two passes: it first writes resized copies into an "Optimized_Images" folder
        /// next to each source, then swaps the media in the project to point at those copies.
        /// Source files are not changed.
        /// </summary>
        void OptimizeImages(Vegas OptimizeImagesOnly_vegas)
        {
            int OptimizeImagesOnly_targetHeight = 1080;
            int OptimizeImagesOnly_resizeCount = 0;
            var OptimizeImagesOnly_replacedMediaList = new List<Tuple<Media, string>>();

            try
            {
                foreach (Media OptimizeImagesOnly_media in OptimizeImagesOnly_vegas.Project.MediaPool)
                {
                    if (string.IsNullOrEmpty(OptimizeImagesOnly_media.FilePath)) continue;

                    string OptimizeImagesOnly_ext = Path.GetExtension(OptimizeImagesOnly_media.FilePath).ToLower();
                    // This check compares against its own fixed list of extensions, lowercased,
                    // and is separate from IsImageFile.
                    if (OptimizeImagesOnly_ext != ".jpg" && OptimizeImagesOnly_ext != ".jpeg" && OptimizeImagesOnly_ext != ".png" && OptimizeImagesOnly_ext != ".bmp" && OptimizeImagesOnly_ext != ".tiff")
                        continue;

                    VideoStream OptimizeImagesOnly_vs = GetVideoStream(OptimizeImagesOnly_media);
                    // Only images taller than 1080 px are resized. Items whose video stream cannot
                    // be found are skipped.
                    if (OptimizeImagesOnly_vs == null || OptimizeImagesOnly_vs.Height <= OptimizeImagesOnly_targetHeight)
                        continue;

                    string OptimizeImagesOnly_originalDir = Path.GetDirectoryName(OptimizeImagesOnly_media.FilePath);
                    string OptimizeImagesOnly_newFolder = Path.Combine(OptimizeImagesOnly_originalDir, "Optimized_Images");

                    if (!Directory.Exists(OptimizeImagesOnly_newFolder))
                        Directory.CreateDirectory(OptimizeImagesOnly_newFolder);

                    // The output file name is derived from the source name, so an existing resized
                    // file from an earlier run at this path is overwritten by the save.
                    string OptimizeImagesOnly_newPath = Path.Combine(OptimizeImagesOnly_newFolder, Path.GetFileNameWithoutExtension(OptimizeImagesOnly_media.FilePath) + "_resized" + OptimizeImagesOnly_ext);

                    double OptimizeImagesOnly_ratio = (double)OptimizeImagesOnly_targetHeight / OptimizeImagesOnly_vs.Height;
                    // The width keeps the aspect ratio and is truncated toward zero. Example: a
                    // 4000x3000 image gives a ratio of 1080/3000 = 0.36 and a width of 1440.
                    int OptimizeImagesOnly_targetWidth = (int)(OptimizeImagesOnly_vs.Width * OptimizeImagesOnly_ratio);

                    if (ResizeAndSave(OptimizeImagesOnly_media.FilePath, OptimizeImagesOnly_newPath, OptimizeImagesOnly_targetWidth, OptimizeImagesOnly_targetHeight))
                    {
                        OptimizeImagesOnly_replacedMediaList.Add(Tuple.Create(OptimizeImagesOnly_media, OptimizeImagesOnly_newPath));
                        OptimizeImagesOnly_resizeCount++;
                    }
                }

                if (OptimizeImagesOnly_replacedMediaList.Count > 0)
                {
                    // All replacements happen inside one undo block, so a single undo restores
                    // every swapped image. The resizing and file writes above are done first and
                    // are outside the undo block.
                    using (new UndoBlock("Resize High-Res Images"))
                    {
                        foreach (var OptimizeImagesOnly_item in OptimizeImagesOnly_replacedMediaList)
                        {
                            // An already-imported media item with the resized path is reused
                            // before a new one is created, so running the tool twice does not add
                            // a duplicate pool entry for the same file.
                            Media OptimizeImagesOnly_newMedia = OptimizeImagesOnly_vegas.Project.MediaPool.Find(OptimizeImagesOnly_item.Item2) ?? Media.CreateInstance(OptimizeImagesOnly_vegas.Project, OptimizeImagesOnly_item.Item2);
                            OptimizeImagesOnly_item.Item1.ReplaceWith(OptimizeImagesOnly_newMedia);
                        }
                    }
                }
            }
            catch (Exception OptimizeImagesOnly_ex)
            {
                MessageBox.Show("Error: " + OptimizeImagesOnly_ex.Message);
            }
            finally
            {
                OptimizeImagesOnly_vegas.UpdateUI();
                // This sits in finally, so the count message appears even after an error. It
                // reports the files resized, which can be more than were swapped in if the
                // replacement step failed.
                MessageBox.Show(string.Format("{0} Images resized and moved to 'Optimized_Images' folder.", OptimizeImagesOnly_resizeCount));
            }
        }


        /// <summary>
        /// Returns false on any failure, such as an unreadable source or a failed save, without
        /// reporting the cause. The caller then leaves that media item unchanged.
        /// </summary>
        internal static bool ResizeAndSave(string OptimizeImagesOnly_ResizeAndSave_input, string OptimizeImagesOnly_ResizeAndSave_output, int OptimizeImagesOnly_ResizeAndSave_w, int OptimizeImagesOnly_ResizeAndSave_h)
        {
            try
            {
                using (System.Drawing.Image OptimizeImagesOnly_ResizeAndSave_image = System.Drawing.Image.FromFile(OptimizeImagesOnly_ResizeAndSave_input))
                using (Bitmap OptimizeImagesOnly_ResizeAndSave_bmp = new Bitmap(OptimizeImagesOnly_ResizeAndSave_w, OptimizeImagesOnly_ResizeAndSave_h))
                {
                    using (Graphics OptimizeImagesOnly_ResizeAndSave_g = Graphics.FromImage(OptimizeImagesOnly_ResizeAndSave_bmp))
                    {
                        OptimizeImagesOnly_ResizeAndSave_g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        OptimizeImagesOnly_ResizeAndSave_g.DrawImage(OptimizeImagesOnly_ResizeAndSave_image, 0, 0, OptimizeImagesOnly_ResizeAndSave_w, OptimizeImagesOnly_ResizeAndSave_h);
                    }
                    // The copy is saved in the source image's own format taken from RawFormat. The
                    // source image is still open here because the using block has not ended yet.
                    OptimizeImagesOnly_ResizeAndSave_bmp.Save(OptimizeImagesOnly_ResizeAndSave_output, OptimizeImagesOnly_ResizeAndSave_image.RawFormat);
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

        void ApplyCustomRate(TrackEvent SpeedLength_ApplyCustomRate_ev)
        {
            double SpeedLength_ApplyCustomRate_baseRate = SpeedLength_ApplyCustomRate_ev.PlaybackRate;
            // The control's 5–400 range maps to playback rates from 0.05 to 4.0, for example 150
            // becomes 1.5.
            double SpeedLength_ApplyCustomRate_targetRate = (double)customRateInput.Value / 100.0;


            HandleRateAndLength(SpeedLength_ApplyCustomRate_ev, SpeedLength_ApplyCustomRate_baseRate, SpeedLength_ApplyCustomRate_targetRate);
        }

        void ApplyResetRate(TrackEvent SpeedLength_ApplyReset_ev)
        {
            // The rate is reset to 1.0 first. With the length option on, the length is then set
            // from the media, which overrides the length the rate change produced.
            SpeedLength_ApplyReset_ev.AdjustPlaybackRate(1.0, true);

            if (setEventLengthCheckBox.Checked && SpeedLength_ApplyReset_ev.ActiveTake != null)
            {
                if (resetOffsetCheckBox.Checked)
                {
                    // This ensures the event starts at the beginning of the media (0 trim)
                    SpeedLength_ApplyReset_ev.ActiveTake.Offset = Timecode.FromMilliseconds(0);
                    SpeedLength_ApplyReset_ev.Length = SpeedLength_ApplyReset_ev.ActiveTake.Media.Length;
                }
                else
                {
                    // Recalculates length to fit the remaining available media from current offset
                    double SpeedLength_ApplyReset_remaining = SpeedLength_ApplyReset_ev.ActiveTake.Media.Length.ToMilliseconds() - SpeedLength_ApplyReset_ev.ActiveTake.Offset.ToMilliseconds();
                    SpeedLength_ApplyReset_ev.Length = Timecode.FromMilliseconds((long)SpeedLength_ApplyReset_remaining);
                }
            }
        }

        /// <summary>
        /// Replaces the project's regions with regions named "Empty Space" that cover the time not
        /// covered by any region: before the first, between neighbours and after the last. It then
        /// drops any of these that overlap an event. Any exception is shown in a message box, and
        /// whatever was already applied stays.
        /// </summary>
        internal static void InvertRegions(Vegas InvertRegions_vegas)
        {
            try
            {
                // Access the regions in the project
                RegionList InvertRegions_regions = InvertRegions_vegas.Project.Regions;

                // Get project length and store it
                Timecode InvertRegions_projectLength = InvertRegions_vegas.Project.Length;

                // Store the empty space regions that will be created
                List<Region> InvertRegions_updatedRegions = new List<Region>();

                // Check if the regions list is empty
                if (InvertRegions_regions.Count > 0)
                {
                    // Check if the first region starts at 00:00
                    Region InvertRegions_firstRegion = InvertRegions_regions[0];
                    // Regions[0] is taken as the earliest region; the gap checks below rely on the
                    // list already being ordered by position, because nothing here sorts it.
                    if (InvertRegions_firstRegion.Position > Timecode.FromNanos(0))
                    {
                        // Create an empty space region from 00:00 to the start of the first region
                        Region InvertRegions_emptySpaceRegion = new Region(Timecode.FromNanos(0), InvertRegions_firstRegion.Position - Timecode.FromNanos(0), "Empty Space");
                        InvertRegions_updatedRegions.Add(InvertRegions_emptySpaceRegion);
                    }
                }
                else
                {
                    // If there are no regions, the entire project is empty space
                    Region InvertRegions_newEmptySpaceRegion = new Region(Timecode.FromNanos(0), InvertRegions_projectLength - Timecode.FromNanos(0), "Empty Space");
                    InvertRegions_updatedRegions.Add(InvertRegions_newEmptySpaceRegion);
                }

                // Loop through the existing regions and invert (find gaps between them)
                Timecode InvertRegions_furthestEnd = Timecode.FromNanos(0);
                for (int InvertRegions_i = 0; InvertRegions_i < InvertRegions_regions.Count - 1; InvertRegions_i++)
                {
                    Region InvertRegions_currentRegion = InvertRegions_regions[InvertRegions_i];
                    Region InvertRegions_nextRegion = InvertRegions_regions[InvertRegions_i + 1];
                    if (InvertRegions_currentRegion.End > InvertRegions_furthestEnd) InvertRegions_furthestEnd = InvertRegions_currentRegion.End;

                    // Check if there's a gap between the furthest end so far and the next region
                    if (InvertRegions_nextRegion.Position - InvertRegions_furthestEnd > Timecode.FromNanos(0))
                    {
                        // Create an empty space region between the furthest end so far and the next region
                        Region InvertRegions_emptySpaceRegion = new Region(InvertRegions_furthestEnd, InvertRegions_nextRegion.Position - InvertRegions_furthestEnd, "Empty Space");
                        InvertRegions_updatedRegions.Add(InvertRegions_emptySpaceRegion);
                    }
                }

                // Check if the last region ends before the project length
                if (InvertRegions_regions.Count > 0)
                {
                    Region InvertRegions_lastRegion = InvertRegions_regions[InvertRegions_regions.Count - 1];
                    // Example: the last region covers 50s to 58s in a 60s project, so a trailing
                    // gap of 60 - 58 = 2s is added. If the last region reaches or passes the
                    // project end, nothing is added.
                    if (InvertRegions_projectLength - (InvertRegions_lastRegion.Position + InvertRegions_lastRegion.Length) > Timecode.FromNanos(0))
                    {
                        // Create an empty space region from the end of the last region to the end of the project
                        Region InvertRegions_emptySpaceRegion = new Region(InvertRegions_lastRegion.Position + InvertRegions_lastRegion.Length, InvertRegions_projectLength - (InvertRegions_lastRegion.Position + InvertRegions_lastRegion.Length), "Empty Space");
                        InvertRegions_updatedRegions.Add(InvertRegions_emptySpaceRegion);
                    }
                }

                // Clear the original regions and add the inverted empty space regions
                InvertRegions_regions.Clear();
                foreach (Region InvertRegions_region in InvertRegions_updatedRegions)
                {
                    InvertRegions_regions.Add(InvertRegions_region);
                }

                // Call RemoveRegionsWithEvents after inverting
                RemoveRegionsWithEvents(InvertRegions_vegas, InvertRegions_regions);
            }
            catch (Exception InvertRegions_ex)
            {
                MessageBox.Show("An error occurred: " + InvertRegions_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        // Function to remove any regions absorbed by events in the VIDEO and AUDIO track
        internal static void RemoveRegionsWithEvents(Vegas InvertRegions_RemoveRegionsWithEvents_vegas, IList<Region> InvertRegions_RemoveRegionsWithEvents_regions)
        {
            try
            {
                // Create a list to store all events in the video and audio tracks
                List<TrackEvent> InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_allEvents = new List<TrackEvent>();

                // Loop through each track (both video and audio track)
                foreach (Track InvertRegions_RemoveRegionsWithEvents_track in InvertRegions_RemoveRegionsWithEvents_vegas.Project.Tracks)
                {
                    foreach (TrackEvent InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_ev in InvertRegions_RemoveRegionsWithEvents_track.Events)
                    {
                        // Events from every track are gathered into one list up front, so each
                        // region is checked against the same flat list instead of walking the
                        // tracks again for every region.
                        InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_allEvents.Add(InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_ev);
                    }
                }

                // List to store regions that have overlapping events and need to be removed
                List<Region> InvertRegions_RemoveRegionsWithEvents_updatedRegions = new List<Region>();

                // Loop through each region and check if it overlaps with any track events
                foreach (Region InvertRegions_RemoveRegionsWithEvents_region in InvertRegions_RemoveRegionsWithEvents_regions)
                {
                    // Check for overlap with any event in the combined track event list
                    bool InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_regionOverlap = false;
                    foreach (TrackEvent InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_trackEvent in InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_allEvents)
                    {
                        Timecode InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_trackEventEnd = InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_trackEvent.Start + InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_trackEvent.Length;
                        // This is an open-interval test. An event that ends exactly where the
                        // region starts, or starts exactly where it ends, does not count as
                        // overlapping, so gaps that only touch an event are kept.
                        if (InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_trackEvent.Start < InvertRegions_RemoveRegionsWithEvents_region.Position + InvertRegions_RemoveRegionsWithEvents_region.Length && InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_trackEventEnd > InvertRegions_RemoveRegionsWithEvents_region.Position)
                        {
                            // Overlap found
                            InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_regionOverlap = true;
                            break; // No need to check other events, because we found an overlap
                        }
                    }

                    // If the region overlaps with any track event, mark it for removal
                    if (InvertRegions_RemoveRegionsWithEvents_MyProjectInfo_regionOverlap)
                    {
                        // Removals are collected first and applied after the loop. Removing them
                        // inside the foreach would change the list while it is being enumerated.
                        InvertRegions_RemoveRegionsWithEvents_updatedRegions.Add(InvertRegions_RemoveRegionsWithEvents_region);
                    }
                }

                // Remove the overlapping regions
                foreach (Region InvertRegions_RemoveRegionsWithEvents_regionToRemove in InvertRegions_RemoveRegionsWithEvents_updatedRegions)
                {
                    InvertRegions_RemoveRegionsWithEvents_regions.Remove(InvertRegions_RemoveRegionsWithEvents_regionToRemove);
                }
            }
            catch (Exception InvertRegions_RemoveRegionsWithEvents_ex)
            {
                MessageBox.Show("An error occurred while removing regions with events: " + InvertRegions_RemoveRegionsWithEvents_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
