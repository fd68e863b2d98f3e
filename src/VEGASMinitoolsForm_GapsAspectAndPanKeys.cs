/*
 * Adds commands to the form that change a VEGAS project: closing gaps, matching Pan/Crop keyframes
 * to the output aspect, resizing generated media, changing event length through playback rate,
 * adding regions from typed time ranges, and spacing or looping Pan/Crop keyframes. Most commands
 * find their events through GetSelectedEvents or through each event's Selected flag. The video
 * commands fill a caller-owned list with the selected video events and fall back to every video
 * event in the project when that list stays empty. The static helpers either append to a list they
 * are given or change keyframes in place. Most failures are reported to the user in a MessageBox
 * instead of being thrown on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ScriptPortal.Vegas;
using Region = ScriptPortal.Vegas.Region;
using System.Text.RegularExpressions;
using System.Globalization;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
{
        /// <summary>
        /// Uses the selection only as a gate: once at least one event is selected, CloseGapsInTrack
        /// runs on every track in the project, including tracks that hold no selected event. Any
        /// exception, including one from inside CloseGapsInTrack, ends the whole run with a single
        /// error box.
        /// </summary>
        private void CloseGaps(Vegas CloseGaps_vegas)
        {
            try
            {
                List<TrackEvent> CloseGaps_selectedEvents = GetSelectedEvents(CloseGaps_vegas);
                // A null list and an empty list both count as no selection.
                if (CloseGaps_selectedEvents == null || CloseGaps_selectedEvents.Count == 0)
                {
                    MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                foreach (Track CloseGaps_track in CloseGaps_vegas.Project.Tracks)
                {
                    CloseGapsInTrack(CloseGaps_track);
                }
            }
            catch (Exception CloseGaps_ex)
            {
                MessageBox.Show("An error occurred: " + CloseGaps_ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Tests whether two events overlap in time, using strict comparisons so that events which
        /// only touch do not count. Example: A spans 0–5 and B spans 5–8; 0 &lt; 8 holds but 5 &gt;
        /// 5 fails, so the result is false.
        /// </summary>
        internal static bool AreOverlapping(TrackEvent event1, TrackEvent event2)
        {
            return event1.Start < event2.End && event1.End > event2.Start;
        }
        /// <summary>
        /// Builds a modal dialog with one button per filter name and returns the name that was
        /// clicked. It returns an empty string when the user cancels or closes the window, so
        /// callers can treat an empty result as "no choice".
        /// </summary>
        internal static string ShowFilterDialog()
        {
            Form form = new Form()
            {
                Text = "Filter Events",
                Width = 270,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                MaximizeBox = false,
                MinimizeBox = false
            };

            // Each entry becomes both the button caption and the exact string returned, so callers
            // must match these spellings.
            string[] options = { "Res", "FPS", "Odd", "Even", "Invert", "Image", "Video", "Audio", "Random", "Length", "Duplicates", "Offline" };

            string selectedOption = string.Empty;

            // Buttons fill two columns by index parity and move down one 40-pixel row for every
            // pair. Example: index 5 ("Image") goes to column x=130 at top 20 + 2*40 = 100.
            int[] buttonPositionsX = { 20, 130 };
            int buttonPositionY = 20;

            for (int i = 0; i < options.Length; i++)
            {
                Button button = new Button()
                {
                    Text = options[i],
                    Left = buttonPositionsX[i % 2],
                    Top = buttonPositionY + (i / 2) * 40,
                    Width = 100,
                    Height = 30
                };

                // The loop variable i is one variable shared by every pass, so a handler that read
                // options[i] at click time would see i == options.Length. Copying the value here
                // gives each handler its own option.
                string currentOpt = options[i];
                button.Click += (sender, e) =>
                {
                    selectedOption = currentOpt;
                    // Setting DialogResult on a modal form closes it, so ShowDialog returns OK
                    // right after the click.
                    form.DialogResult = DialogResult.OK;
                };

                form.Controls.Add(button);
            }

            // Moves below the last button row, rounding the row count up for an odd number of
            // options. With 12 options that is 6 rows: 20 + 240 + 10 = 270 for the Cancel button,
            // and the form height becomes 350.
            buttonPositionY += ((options.Length + 1) / 2) * 40 + 10;

            Button cancelButton = new Button()
            {
                Text = "Cancel",
                Left = 75,
                Top = buttonPositionY,
                Width = 100,
                Height = 30,
                DialogResult = DialogResult.Cancel
            };

            form.Controls.Add(cancelButton);
            form.Height = buttonPositionY + 80;

            DialogResult result = form.ShowDialog();

            // Closing with the title-bar button also gives Cancel, which returns the empty string
            // as well.
            if (result == DialogResult.OK) return selectedOption; else return string.Empty;
        }
        /// <summary>
        /// Works as a toggle. If any event is selected, those events are deselected; if none is
        /// selected, every event on every track is selected.
        /// </summary>
        private void SelectDeselectEvents(Vegas vegas)
{
            List<TrackEvent> events = GetSelectedEvents(vegas);

            if (events != null && events.Count > 0)
            {
                foreach (TrackEvent ev in events)
                {
                    ev.Selected = false;
                }
            }
            else
            {
                foreach (Track track in vegas.Project.Tracks)
                {
                    foreach (TrackEvent ev in track.Events)
                    {
                        ev.Selected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Applies the values chosen in resCombo and fpsCombo to the project. The resolution and
        /// the frame rate are parsed and applied independently, so an unreadable resolution still
        /// lets a valid frame rate through.
        /// </summary>
        private void SetResolutionAndFps(Vegas vegas)
        {
            if (vegas == null || vegas.Project == null)
                return;

            string selectedRes = resCombo.SelectedItem?.ToString();
            if (!string.IsNullOrEmpty(selectedRes) && selectedRes.Contains("x"))
            {
                // Example: "1920 x 1080" is split into "1920 " and " 1080", trimmed, and parsed.
                // Width and height are written only when both numbers parse, so the project never
                // gets just one of them changed.
                string[] parts = selectedRes.ToLower().Split('x');
                if (parts.Length == 2 && int.TryParse(parts[0].Trim(), out int width) && int.TryParse(parts[1].Trim(), out int height))
                {
                    vegas.Project.Video.Width = width;
                    vegas.Project.Video.Height = height;
                }
            }

            string selectedFps = fpsCombo.SelectedItem?.ToString();
            // Uses the invariant culture, so "29.97" is read with a dot as the decimal separator
            // whatever the system locale is.
            if (!string.IsNullOrEmpty(selectedFps) && double.TryParse(selectedFps, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double fpsValue))
            {
                vegas.Project.Video.FrameRate = fpsValue;
            }
        }
        /// <summary>
        /// Reshapes the Pan/Crop rectangle of every keyframe so that the media fills the project's
        /// output aspect. The output aspect is the project pixel aspect times width over height;
        /// for example, 1920x1080 with square pixels gives 1.777.
        /// </summary>
        private void MatchOutputAspect(Vegas MatchOutputAspect_vegas)
        {
            // Use the shared helper for selected events
            List<TrackEvent> MatchOutputAspect_selectedEvents = GetSelectedEvents(MatchOutputAspect_vegas);
            // Only a null list stops here. An empty selection continues, and the fallback below
            // then processes every video event in the project.
            if (MatchOutputAspect_selectedEvents == null)
            {
                MessageBox.Show("No Event Selected.", "Upps!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Project dimensions and pixel aspect
            int projW = MatchOutputAspect_vegas.Project.Video.Width;
            int projH = MatchOutputAspect_vegas.Project.Video.Height;
            double projPixelAspect = MatchOutputAspect_vegas.Project.Video.PixelAspectRatio;
            double dAspectOut = (projPixelAspect * projW) / projH;

            List<VideoEvent> videoEvents = new List<VideoEvent>();
            // AddSelectedVideoEvents fills the list first. Its count decides whether the
            // project-wide fallback runs.
            AddSelectedVideoEvents(MatchOutputAspect_vegas, videoEvents);

            // If no selected video events, fallback to all video events in the project
            if (videoEvents.Count == 0)
            {
                AddAllVideoEvents(MatchOutputAspect_vegas, videoEvents);
            }

            foreach (VideoEvent event1 in videoEvents)
            {
                Take take1 = event1.ActiveTake;
                // Events without an active take, or whose take has no video stream, have no media
                // pixel aspect to correct against and are skipped.
                if (null == take1)
                {
                    continue;
                }
                VideoStream stream1 = take1.MediaStream as VideoStream;
                if (null == stream1)
                {
                    continue;
                }
                double mediaPixelAspect = stream1.PixelAspectRatio;
                foreach (VideoMotionKeyframe keyframe1 in event1.VideoMotion.Keyframes)
                {
                    // Every keyframe is corrected against the same media pixel aspect and output
                    // aspect, so animated Pan/Crop paths keep their shape over time.
                    CorrectKeyframeAspect(keyframe1, mediaPixelAspect, dAspectOut);
                }
            }
        }
        /// <summary>
        /// Appends every event found on video tracks to the caller's list without clearing it
        /// first; the foreach casts each event to VideoEvent.
        /// </summary>
        internal static void AddAllVideoEvents(Vegas vegas, List<VideoEvent> events)
        {
            foreach (Track track in vegas.Project.Tracks)
            {
                if (track.IsVideo())
                {
                    foreach (VideoEvent ev in track.Events)
                    {
                        events.Add(ev);
                    }
                }
            }
        }
        /// <summary>
        /// Works on the keyframe's rectangle with its rotation removed, so that corner differences
        /// give the true width and height. It then shrinks one side about the center until the
        /// display aspect equals dAspectOut, and puts the rotation back. Any exception is written
        /// to the console and not rethrown.
        /// </summary>
        internal static void CorrectKeyframeAspect(VideoMotionKeyframe keyframe, double dMediaPixelAspect, double dAspectOut)
        {
            VideoMotionKeyframe kf = keyframe;

            try
            {
                // take out the rotation happens first
                double dAngle = keyframe.Rotation;
                // Rotation comes out first because the width and height below are measured along
                // the X and Y axes, which only match the rectangle's sides when it is not rotated.
                keyframe.RotateBy(-dAngle);
                // then adjust the rectangle's height or weight
                double dW = Math.Abs(keyframe.TopRight.X - keyframe.TopLeft.X);
                double dH = Math.Abs(keyframe.BottomLeft.Y - keyframe.TopLeft.Y);
                // This is the rectangle's display aspect, with the media's pixel aspect applied to
                // its width.
                double dAspect = dMediaPixelAspect * dW / dH;
                double dCy = keyframe.Center.Y;
                double dCx = keyframe.Center.X;
                double dScale;
                // The corners are edited on this bounds object, and the keyframe only takes the
                // new shape when Bounds is assigned back afterwards.
                VideoMotionBounds bounds = new VideoMotionBounds(keyframe.TopLeft,
                                                    keyframe.TopRight,
                                                    keyframe.BottomRight,
                                                    keyframe.BottomLeft);
                // When the rectangle is narrower than the output, its height shrinks by
                // dAspect/dAspectOut, which raises its aspect to exactly dAspectOut; otherwise its
                // width shrinks by the inverse. Example: square pixels, a 1920x1080 rectangle
                // (1.778) and a 4:3 output (1.333) give scale 0.75, so the width becomes 1440 and
                // 1440/1080 = 1.333.
                if (dAspect < dAspectOut)
                {
                    // input taller
                    dScale = dAspect / dAspectOut;
                    bounds.TopLeft.Y = (float)((bounds.TopLeft.Y - dCy) * dScale + dCy);
                    bounds.TopRight.Y = (float)((bounds.TopRight.Y - dCy) * dScale + dCy);
                    bounds.BottomLeft.Y = (float)((bounds.BottomLeft.Y - dCy) * dScale + dCy);
                    bounds.BottomRight.Y = (float)((bounds.BottomRight.Y - dCy) * dScale + dCy);
                }
                else
                {
                    // input wider
                    dScale = dAspectOut / dAspect;
                    bounds.TopLeft.X = (float)((bounds.TopLeft.X - dCx) * dScale + dCx);
                    bounds.TopRight.X = (float)((bounds.TopRight.X - dCx) * dScale + dCx);
                    bounds.BottomLeft.X = (float)((bounds.BottomLeft.X - dCx) * dScale + dCx);
                    bounds.BottomRight.X = (float)((bounds.BottomRight.X - dCx) * dScale + dCx);
                }

                keyframe.Bounds = bounds;
                // Puts back the original angle about the new rectangle, so only the size changes
                // and the orientation stays the same.
                keyframe.RotateBy(dAngle);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Oops! Something went wrong: " + ex.Message);
            }
            keyframe = kf;
        }
        /// <summary>
        /// Changes the timeline length of every selected event to a number of seconds the user
        /// enters, by changing its playback rate so that the same media content fills the new
        /// length. The project UI is refreshed on every exit path, including cancel, bad input and
        /// errors.
        /// </summary>
        internal static void ChangeEventDuration(Vegas ChangeEventDuration_vegas)
        {
            List<TrackEvent> ChangeEventDuration_selectedEvents = new List<TrackEvent>();


            try // Outer try to ensure UpdateUI is called
            {
                // Errors on a single event or track are reported and skipped, so one bad item does
                // not abort collecting the selection.
                try // Inner try for the main script logic
                {
                    // --- Step 1: Find Selected Events ---
                    foreach (Track ChangeEventDuration_track in ChangeEventDuration_vegas.Project.Tracks)
                    {
                        try // Inner try for track events
                        {
                            foreach (TrackEvent ChangeEventDuration_ev in ChangeEventDuration_track.Events)
                            {
                                try // Inner try for individual event check
                                {
                                    if (ChangeEventDuration_ev.Selected)
                                    {
                                        ChangeEventDuration_selectedEvents.Add(ChangeEventDuration_ev);
                                    }
                                }
                                catch (Exception ChangeEventDuration_evEx)
                                {
                                    MessageBox.Show("Error checking event: " + ChangeEventDuration_evEx.Message, "Script Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    // Continue to next event even if one fails
                                }
                            }
                        }
                        catch (Exception ChangeEventDuration_trackEx)
                        {
                            MessageBox.Show("Error checking track: " + ChangeEventDuration_trackEx.Message, "Script Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Continue to next track even if one fails
                        }
                    }

                    if (ChangeEventDuration_selectedEvents.Count == 0)
                    {
                        MessageBox.Show("Please select at least one event.", "No Event Selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Explicitly return here to exit, the finally block will still execute.
                        return;
                    }

                    // --- Step 2: Ask User for Target Duration ---
                    string ChangeEventDuration_userInput = "";
                    using (Form ChangeEventDuration_prompt = new Form())
                    {
                        ChangeEventDuration_prompt.Width = 300;
                        ChangeEventDuration_prompt.Height = 150;
                        ChangeEventDuration_prompt.Text = "Set Event Length (Seconds)";
                        ChangeEventDuration_prompt.StartPosition = FormStartPosition.CenterScreen;

                        Label ChangeEventDuration_textLabel = new Label() { Left = 50, Top = 20, Width = 200, Text = "Enter desired event length in seconds:" };
                        // Starts the prompt at 10 seconds. The OK button's DialogResult and
                        // AcceptButton make both Enter and a click return OK, while closing the
                        // window returns Cancel.
                        TextBox ChangeEventDuration_inputBox = new TextBox() { Left = 50, Top = 50, Width = 200, Text = "10" };
                        Button ChangeEventDuration_confirmation = new Button() { Text = "Ok", Left = 100, Width = 100, Top = 80, DialogResult = DialogResult.OK };

                        ChangeEventDuration_confirmation.Click += (ChangeEventDuration_s, ChangeEventDuration_ev) => { ChangeEventDuration_prompt.Close(); };
                        ChangeEventDuration_prompt.Controls.Add(ChangeEventDuration_confirmation);
                        ChangeEventDuration_prompt.Controls.Add(ChangeEventDuration_textLabel);
                        ChangeEventDuration_prompt.Controls.Add(ChangeEventDuration_inputBox);
                        ChangeEventDuration_prompt.AcceptButton = ChangeEventDuration_confirmation;

                        if (ChangeEventDuration_prompt.ShowDialog() != DialogResult.OK)
                        {
                            MessageBox.Show("Operation cancelled by user.", "Script Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            // Explicitly return here to exit, the finally block will still execute.
                            return;
                        }
                        ChangeEventDuration_userInput = ChangeEventDuration_inputBox.Text;
                    }

                    double ChangeEventDuration_targetSeconds;
                    // No culture is given, so the decimal separator follows the system locale,
                    // unlike the frame-rate parsing above. Zero and negative values are rejected,
                    // which keeps the target duration from being zero in the division below.
                    if (!double.TryParse(ChangeEventDuration_userInput, out ChangeEventDuration_targetSeconds) || ChangeEventDuration_targetSeconds <= 0)
                    {
                        MessageBox.Show("Invalid input. Please enter a positive number for seconds.", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // Explicitly return here to exit, the finally block will still execute.
                        return;
                    }

                    // --- Step 3: Apply Duration Change via Speed ---
                    using (new UndoBlock("Adjust Event Length via Speed Change"))
                    {
                        int ChangeEventDuration_processedCount = 0;

                        Timecode ChangeEventDuration_targetDuration = Timecode.FromSeconds(ChangeEventDuration_targetSeconds);

                        foreach (TrackEvent ChangeEventDuration_ev in ChangeEventDuration_selectedEvents)
                        {
                            try // Inner try for each event's processing
                            {
                                Timecode ChangeEventDuration_originalDuration = ChangeEventDuration_ev.Length;

                                // Stays at zero when there is no take or media, and a zero value
                                // turns the stretch warning off for that event.
                                Timecode ChangeEventDuration_mediaNativeDuration = Timecode.FromNanos(0);
                                if (ChangeEventDuration_ev.ActiveTake != null && ChangeEventDuration_ev.ActiveTake.Media != null)
                                {
                                    ChangeEventDuration_mediaNativeDuration = ChangeEventDuration_ev.ActiveTake.Media.Length;
                                }

                                // Calculate the required PlaybackRate to achieve the target duration.
                                double ChangeEventDuration_requiredPlaybackRate = ChangeEventDuration_ev.PlaybackRate * ChangeEventDuration_originalDuration.Nanos / ChangeEventDuration_targetDuration.Nanos;

                                // --- Apply Elastique mode to audio events before setting PlaybackRate ---
                                if (ChangeEventDuration_ev.IsAudio())
                                {
                                    AudioEvent ChangeEventDuration_audioEvent = (AudioEvent)ChangeEventDuration_ev;
                                    // Every audio event gets élastique Pro; events being slowed
                                    // down also get the Classic A01 attribute.
                                    if (ChangeEventDuration_requiredPlaybackRate < 1.0f) // If slowing down
                                    {
                                        ChangeEventDuration_audioEvent.ElastiqueAttribute = ElastiqueStretchAttributes.Pro;
                                        ChangeEventDuration_audioEvent.ClassicAttribute = ClassicStretchAttributes.A01;
                                    }
                                    else // If speeding up
                                    {
                                        ChangeEventDuration_audioEvent.ElastiqueAttribute = ElastiqueStretchAttributes.Pro;
                                    }
                                }

                                // Set the playback rate for time-stretching (this will show 'SR').
                                // This modifies the playback speed without altering the original media's length.
                                ChangeEventDuration_ev.PlaybackRate = ChangeEventDuration_requiredPlaybackRate;

                                // Set the event's length to the target duration.
                                ChangeEventDuration_ev.Length = ChangeEventDuration_targetDuration;

                                // Warn the user if the event is extended beyond its media length
                                if (ChangeEventDuration_targetDuration.Nanos > ChangeEventDuration_mediaNativeDuration.Nanos && ChangeEventDuration_mediaNativeDuration.Nanos > 0)
                                {
                                    string ChangeEventDuration_message = "Event '" + ChangeEventDuration_ev.Name + "' (Index: " + ChangeEventDuration_ev.Index + ") is being extended beyond its original media length (" + ChangeEventDuration_mediaNativeDuration.ToString() + "). This may affect quality (stretching or repeating frames/audio).";
                                    MessageBox.Show(ChangeEventDuration_message, "Warning: Media Stretched", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }

                                // Counts only the events that finished without throwing; this is
                                // the number given in the final summary.
                                ChangeEventDuration_processedCount++;
                            }
                            catch (Exception ChangeEventDuration_ex)
                            {
                                MessageBox.Show("Error adjusting event length for '" + ChangeEventDuration_ev.Name + "': " + ChangeEventDuration_ex.Message, "Adjustment Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                // Continue to next event even if one fails
                            }
                        }
                        MessageBox.Show(ChangeEventDuration_processedCount + " events' length successfully adjusted via speed change.", "Script Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ChangeEventDuration_ex)
                {
                    MessageBox.Show("An unexpected error occurred during script execution: " + ChangeEventDuration_ex.Message, "Script Execution Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // This block is guaranteed to execute before the method returns,
                // whether due to a return statement, an exception, or normal completion.
                ChangeEventDuration_vegas.UpdateUI();
            }
        }
        /// <summary>
        /// Makes generated media (from media generators) match the project frame by setting each
        /// stream's size and pixel aspect to the project's values. It uses the selected video
        /// events, or every video event when none is selected, and leaves media that is not
        /// generated unchanged.
        /// </summary>
        private void ResizeMediaGenerators(Vegas ResizeMediaGenerator_vegas)
        {
            try
            {
                List<TrackEvent> selectedEvents = GetSelectedEvents(ResizeMediaGenerator_vegas);
                // Only a null list stops here. An empty selection falls through to the
                // project-wide fallback.
                if (selectedEvents == null)
                {
                    MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                Size projResize = new Size(ResizeMediaGenerator_vegas.Project.Video.Width, ResizeMediaGenerator_vegas.Project.Video.Height);
                double projPixelAspect = ResizeMediaGenerator_vegas.Project.Video.PixelAspectRatio;
                List<VideoEvent> videoEvents = new List<VideoEvent>();

                // 1. Add explicitly selected video events
                AddSelectedVideoEvents(ResizeMediaGenerator_vegas, videoEvents);

                // 2. If no selected video events, find all video and add
                if (videoEvents.Count == 0)
                {
                    AddVideoEventsSafely(ResizeMediaGenerator_vegas, videoEvents);
                }

                foreach (VideoEvent event1 in videoEvents)
                {
                    try // Add try-catch for each individual video event resizing
                    {
                        Take take1 = event1.ActiveTake;
                        if (take1 == null)
                        {
                            continue;
                        }

                        VideoStream stream1 = take1.MediaStream as VideoStream;
                        if (stream1 == null)
                        {
                            continue;
                        }

                        // Only media that reports IsGenerated is resized; file-based media is left
                        // alone.
                        if (!stream1.Parent.IsGenerated())
                        {
                            continue;
                        }

                        stream1.Size = projResize;
                        stream1.PixelAspectRatio = projPixelAspect;
                    }
                    catch (Exception event1Ex)
                    {
                        MessageBox.Show("Error resizing media generator: " + event1Ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Continue with next event even if one fails
                    }
                }
            }
            catch (Exception ex) // Outer catch for overall function errors
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Appends every event on video tracks to the caller's list, like AddAllVideoEvents, but
        /// catches any exception and reports it. Events added before the failure stay in the list.
        /// </summary>
        internal static void AddVideoEventsSafely(Vegas vegas, List<VideoEvent> events)
        {
            try
            {
                foreach (Track track in vegas.Project.Tracks)
                {
                    if (track.IsVideo())
                    {
                        foreach (VideoEvent ev in track.Events)
                        {
                            events.Add(ev);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error adding video events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Turns one line of text of the form "start - end" into a project region that starts at
        /// the start time and lasts until the end time. Each side is passed through
        /// EnsureFourPairs, and a null result marks it as invalid.
        /// </summary>
        private void ProcessLine(Vegas ProcessLine_vegas, string ProcessLine_line)
        {
            try
            {
                ProcessLine_line = NormalizeSpaces(ProcessLine_line);
                // Splitting on '-' must give exactly two parts, so "00:10 - 00:20" is accepted and
                // "00:10-00:20-00:30" is rejected.
                string[] ProcessLine_parts = ProcessLine_line.Split('-');
                if (ProcessLine_parts.Length != 2)
                {
                    MessageBox.Show("Line format is incorrect: " + ProcessLine_line + "\nExpected format: MM:SS or MM:SS:XX");
                    return;
                }

                string ProcessLine_startStr = EnsureFourPairs(ProcessLine_parts[0].Trim());
                string ProcessLine_endStr = EnsureFourPairs(ProcessLine_parts[1].Trim());

                if (ProcessLine_startStr == null || ProcessLine_endStr == null)
                {
                    MessageBox.Show("Invalid timecode format: " + ProcessLine_line);
                    return;
                }

                Timecode ProcessLine_startTime = Timecode.FromString(ProcessLine_startStr);
                Timecode ProcessLine_endTime = Timecode.FromString(ProcessLine_endStr);

                // Only an end before the start is rejected; equal times produce a region of zero
                // length.
                if (ProcessLine_endTime < ProcessLine_startTime)
                {
                    MessageBox.Show("End time must be greater than start time: " + ProcessLine_line);
                    return;
                }

                Region ProcessLine_newRegion = new Region(ProcessLine_startTime, ProcessLine_endTime - ProcessLine_startTime);
                ProcessLine_vegas.Project.Regions.Add(ProcessLine_newRegion);
            }
            catch (FormatException ProcessLine_ex)
            {
                MessageBox.Show("Error processing line: " + ProcessLine_line + " - " + ProcessLine_ex.Message);
            }
        }
        /// <summary>
        /// Trims the ends and collapses every run of whitespace, including tabs and line breaks,
        /// into one space. Example: "  00:10 \t-  00:20 " becomes "00:10 - 00:20".
        /// </summary>
        internal static string NormalizeSpaces(string ProcessLine_NormalizeSpaces_input)
        {
            return Regex.Replace(ProcessLine_NormalizeSpaces_input.Trim(), @"\s+", " ");
        }
        /// <summary>
        /// Shows a multiline box for entering timecodes and returns its raw text on OK, or null on
        /// Cancel, Escape or closing the window. The text is returned exactly as typed; nothing is
        /// parsed here.
        /// </summary>
        internal static string PromptForTimecodes()
        {
            using (Form PromptForTimecodes_form = new Form())
            {
                PromptForTimecodes_form.Text = "Enter Timecodes in MM:SS or MM:SS:XX format";
                PromptForTimecodes_form.StartPosition = FormStartPosition.CenterScreen;
                PromptForTimecodes_form.Size = new Size(400, 300);

                TextBox PromptForTimecodes_textBox = new TextBox()
                {
                    Multiline = true,
                    Width = 360,
                    Height = 200,
                    ScrollBars = ScrollBars.Vertical,
                    Location = new Point(10, 10)
                };

                Button PromptForTimecodes_okButton = new Button()
                {
                    Text = "OK",
                    Location = new Point(100, 220)
                };
                // The OK button has no DialogResult of its own, so its handler sets one before
                // closing; without that, ShowDialog would report Cancel.
                PromptForTimecodes_okButton.Click += (PromptForTimecodes_sender, PromptForTimecodes_e) =>
                {
                    PromptForTimecodes_form.DialogResult = DialogResult.OK;
                    PromptForTimecodes_form.Close();
                };

                Button PromptForTimecodes_cancelButton = new Button()
                {
                    Text = "Cancel",
                    DialogResult = DialogResult.Cancel,
                    Location = new Point(200, 220)
                };

                PromptForTimecodes_form.Controls.Add(PromptForTimecodes_textBox);
                PromptForTimecodes_form.Controls.Add(PromptForTimecodes_okButton);
                PromptForTimecodes_form.Controls.Add(PromptForTimecodes_cancelButton);
                PromptForTimecodes_form.CancelButton = PromptForTimecodes_cancelButton;

                DialogResult PromptForTimecodes_dialogResult = PromptForTimecodes_form.ShowDialog();

                return PromptForTimecodes_dialogResult == DialogResult.OK ? PromptForTimecodes_textBox.Text : null;
            }
        }
        /// <summary>
        /// Spaces the Pan/Crop keyframes of each selected video event evenly over the event's
        /// length, with the first at 0 and the last at the full length. Events with fewer than two
        /// keyframes are skipped. A notice appears only when no event was processed.
        /// </summary>
        internal static void DistributePanKeys(Vegas vegas)
        {
            bool found = false;
            foreach (Track track in vegas.Project.Tracks)
            {
                if (!track.IsVideo()) continue;

                foreach (TrackEvent ev in track.Events)
                {
                    if (!ev.Selected) continue;

                    VideoEvent videoEvent = ev as VideoEvent;
                    if (videoEvent == null) continue;

                    VideoMotionKeyframes keyframes = videoEvent.VideoMotion.Keyframes;
                    int count = keyframes.Count;
                    if (count < 2) continue;

                    double duration = videoEvent.Length.ToMilliseconds();
                    // Example: 4 keyframes on a 3000 ms event give a step of 1000, so the
                    // keyframes go to 0, 1000, 2000 and 3000 ms.
                    double step = duration / (count - 1);

                    for (int i = 0; i < count; i++)
                    {
                        // The last keyframe is placed at exactly the duration instead of step * i,
                        // so floating-point rounding cannot leave it just short of the end.
                        double timeMs = (i == count - 1) ? duration : (step * i);
                        keyframes[i].Position = Timecode.FromMilliseconds(timeMs);
                    }
                    found = true;
                }
            }
            if (!found) MessageBox.Show("No valid Pan/Crop keyframes found.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Replaces each selected video event's Pan/Crop keyframes with a ping-pong animation
        /// between its first two keyframes, repeated as many times as the user asks. Any keyframes
        /// after the second are dropped. A null from PromptLoopCount counts as a cancel.
        /// </summary>
        private void LoopPanKeys(Vegas PanKeysLoop_vegas)
        {
            int? PanKeysLoop_loopCount = PromptLoopCount("Pan/Crop Loop Count");
            if (!PanKeysLoop_loopCount.HasValue) return;
            int PanKeysLoop_loopValue = PanKeysLoop_loopCount.Value;

            foreach (Track PanKeysLoop_track in PanKeysLoop_vegas.Project.Tracks)
            {
                if (!PanKeysLoop_track.IsVideo()) continue;

                foreach (TrackEvent PanKeysLoop_ev in PanKeysLoop_track.Events)
                {
                    if (!PanKeysLoop_ev.Selected) continue;

                    VideoEvent PanKeysLoop_videoEvent = (VideoEvent)PanKeysLoop_ev;
                    VideoMotionKeyframes PanKeysLoop_keyframes = PanKeysLoop_videoEvent.VideoMotion.Keyframes;

                    if (PanKeysLoop_keyframes.Count < 2) continue;

                    // A temporary copy of the event at the same start keeps the first two
                    // keyframes available as templates, because Clear() below removes the original
                    // event's keyframes.
                    VideoEvent PanKeysLoop_eventCopy = (VideoEvent)PanKeysLoop_videoEvent.Copy(PanKeysLoop_track, PanKeysLoop_videoEvent.Start);
                    VideoMotionKeyframes PanKeysLoop_copyKeyframes = PanKeysLoop_eventCopy.VideoMotion.Keyframes;

                    VideoMotionKeyframe PanKeysLoop_originalKf1 = PanKeysLoop_copyKeyframes[0];
                    VideoMotionKeyframe PanKeysLoop_originalKf2 = PanKeysLoop_copyKeyframes[1];
                    PanKeysLoop_keyframes.Clear();

                    // One loop is an out-and-back pair, and the extra keyframe closes the sequence
                    // on the first template. Example: 2 loops on a 10000 ms event give 5 keyframes
                    // at 0, 2500, 5000, 7500 and 10000 ms, alternating first, second, first,
                    // second, first.
                    int PanKeysLoop_totalFrames = PanKeysLoop_loopValue * 2 + 1;
                    double PanKeysLoop_durationMillis = PanKeysLoop_videoEvent.Length.ToMilliseconds() / (PanKeysLoop_totalFrames - 1);

                    for (int PanKeysLoop_i = 0; PanKeysLoop_i < PanKeysLoop_totalFrames; PanKeysLoop_i++)
                    {
                        // Even indices copy the first keyframe and odd indices copy the second, so
                        // the sequence always starts and ends on the first one.
                        VideoMotionKeyframe PanKeysLoop_currentTemplate = (PanKeysLoop_i % 2 == 0) ? PanKeysLoop_originalKf1 : PanKeysLoop_originalKf2;
                        Timecode PanKeysLoop_keyframeTime = Timecode.FromMilliseconds(PanKeysLoop_durationMillis * PanKeysLoop_i);
                        VideoMotionKeyframe PanKeysLoop_newKf = new VideoMotionKeyframe(PanKeysLoop_vegas.Project, PanKeysLoop_keyframeTime);

                        PanKeysLoop_keyframes.Add(PanKeysLoop_newKf);

                        PanKeysLoop_newKf.Bounds = PanKeysLoop_currentTemplate.Bounds;
                        PanKeysLoop_newKf.Center = PanKeysLoop_currentTemplate.Center;
                        PanKeysLoop_newKf.Rotation = PanKeysLoop_currentTemplate.Rotation;
                        PanKeysLoop_newKf.Type = PanKeysLoop_currentTemplate.Type;
                        PanKeysLoop_newKf.Smoothness = PanKeysLoop_currentTemplate.Smoothness;
                    }

                    // The temporary copy is removed only after every new keyframe has read its
                    // values from the templates.
                    PanKeysLoop_track.Events.Remove(PanKeysLoop_eventCopy);
                }
            }
        }
    }
}
