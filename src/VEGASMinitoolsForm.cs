using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Diagnostics;

namespace VEGASMinitools 
{
		/// <summary>
		/// Main form that contains all the functionality of the VEGASMinitools addon.
		/// </summary>
		public partial class VEGASMinitoolsForm : UserControl
		{
			public Vegas vegas;
			private MediaBin snapshotsBin;
			private CheckBox setEventLengthCheckBox;
			private CheckBox resetOffsetCheckBox;
			private NumericUpDown customRateInput;
			private Button closeGap;
			private Button matchEventLength;
			private Button snapAtMark;
			private Button freezeFrame;
			private Button copyEvntRegions;
			private Button copyEvntMarkers;
			private Button setOFXkey;
			private Button setPANkey;
			private Button projInfo;
			private Button resetPAN;
			private Button matchOutput;
			private Button splitAtMark;
			private Button trimHeadTails;
			private Button resizeGenerator;
			private Button shuffleIMG;
			private Button splitAtRegions;
			private Button deleteEmptyTracks;
			private Button findOffline;
			private Button detectLoops;
			private Button detectBlank;
			private Button addGap;
			private Button mostlyUsed;
			private Button delMuteTracks;
			private Button repEvents;
			private Button addMSelection;
			private Button addMatEventStart;
			private Button addMatEventEnd;
			private Button addRegionEvents;
			private Button regionLabels;
			private Button midPointM;
			private Button deleteSRegions;
			private Button deleteMarkers;
			private Button deleteRegions;
			private Button trans2crossfade;
			private Button crossfade;
			private Button bypassVFX;
			private Button remVFX;
			private Button grpEvents;
			private Button freezeUnfreeze;
			private Button removeAudioStream;
			private Button paraEvents;
			private Button sortImages;
			private Button extendEventToE;
			private Button deleteMEvents;
			private Button deleteHEvents;
			private Button deleteEAudio;
			private Button deleteELength;
			private Button openNested;
			private Button collectMedia;
			private Label label1;
			private Label label2;
			private Label label4;
			private Label label6;
			private Label label7;
			private Label label8;
			private Label label9;
			private Button grpOvrEvents;
			private Button resizeImagesBtn;
            private TextBox txtSearch;
			private Label lblSearch;
			private Button btnSelectDuplicate;
			private ComboBox resCombo;
			private ComboBox fpsCombo;
			private Button applyBtn;
			private Label label10;
			private Button panKeysD;
			private Button smartTracks;
			private Button panKeysL;
			private Button ofxKeysD;
			private Button ofxKeysL;
			private Button swapOFX;
			private Button swapPAN;
			private Button speedLength;
			private Label labelExtra;
			private Button cleanUnusedMedia;
			private Button batchRename;
			private Button exportMarkers;
			private Button importMarkers;

		        #region Core
            // Search Filtering Fields
            private Dictionary<Control, int> originalTopMap = new Dictionary<Control, int>();
            private List<Button> allButtons = new List<Button>();
            private bool layoutCaptured = false;
            private bool _dummyFound = false;
            private bool processFullProject = true;
            private List<Track> selectedTracks = new List<Track>();
            private IContainer components = null;
            
            /// <summary>
            /// Rebuilds the panel for a search string. Empty or whitespace-only text restores the
            /// layout recorded by CaptureOriginalLayout; any other text hides everything except the
            /// top bundle and stacks the matching buttons under the search box. Matching is a
            /// case-insensitive substring test on the button text.
            /// </summary>
            private void ApplySearchFilter(string text)
            {
                // The scroll offset is saved before any control is hidden or moved, because hiding
                // the focused control or changing heights can move focus and reset the scroll
                // offset.
                // AutoScrollPosition reads back as negative offsets but must be set with positive
                // ones, which is why it is passed through Math.Abs when restored.
                Point oldScroll = this.AutoScrollPosition;
                
                string filter = (text ?? "").Trim().ToLower();
                // These controls stay visible at their designed positions whatever the filter is,
                // so the resolution and fps controls remain usable while searching.
                Control[] topBundle = new Control[] { lblSearch, txtSearch, resCombo, fpsCombo, applyBtn };

                // Layout is suspended so that hiding and moving many controls triggers one layout
                // pass at ResumeLayout instead of one per change.
                this.SuspendLayout();
                if (string.IsNullOrEmpty(filter)) 
                {
                    // Restore all original layout positions
                    foreach (Control c in this.Controls)
                    {
                        c.Visible = true;
                        // Only controls recorded at capture time get their Top restored. A control
                        // added afterwards keeps whatever Top the last filter gave it.
                        if (originalTopMap.ContainsKey(c)) c.Top = originalTopMap[c];
                    }
                    this.ResumeLayout();
                    this.AutoScrollPosition = new Point(Math.Abs(oldScroll.X), Math.Abs(oldScroll.Y));
                    txtSearch.Focus();
                    return; 
                }

                // Everything is hidden first and the top bundle is shown again next; the order
                // matters because the top bundle is part of this.Controls.
                foreach (Control c in this.Controls) c.Visible = false;
                foreach (Control c in topBundle) c.Visible = true;
                    
                // Results start 10 pixels below the search box and are spaced 6 pixels apart. For
                // example, with the box bottom at 40 and buttons 23 high, the first match sits at
                // 50 and the second at 79.
                int currentY = txtSearch.Bottom + 10;
                // Stack the matching buttons below the search box
                foreach (Button btn in allButtons)
                {
                    // applyBtn is in allButtons but already shown in the top bundle, so it is
                    // skipped here to keep it from being moved into the result stack.
                    if (btn == applyBtn) continue;
                    if (btn.Text.ToLower().Contains(filter))
                    {
                        btn.Visible = true;
                        btn.Top = currentY;
                        currentY = btn.Bottom + 6;
                    }
                }

                this.ResumeLayout();
                
                // Restore scroll and focus AFTER layout to avoid jumping
                this.AutoScrollPosition = new Point(Math.Abs(oldScroll.X), Math.Abs(oldScroll.Y));
                // Focus returns to the search box so typing can continue, and the caret goes to
                // the end so the next keystroke appends instead of replacing selected text.
                txtSearch.Focus();
                txtSearch.SelectionStart = txtSearch.Text.Length; // Keep cursor at the end
            }

            /// <summary>
            /// Records each control's designed Top and collects the buttons that search can filter.
            /// It runs only once, so later calls keep the first snapshot. Only controls present at
            /// the moment of the call are included, which is why the constructor calls it after
            /// InitializeComponent and before AddMissingButtons.
            /// </summary>
            private void CaptureOriginalLayout()
            {
                if (layoutCaptured) return;
                foreach (Control c in this.Controls)
                {
                    originalTopMap[c] = c.Top;
                    if (c is Button b) allButtons.Add(b);
                }
                layoutCaptured = true;
            }

            private void TxtSearch_TextChanged(object sender, EventArgs e)
            {
                ApplySearchFilter(txtSearch.Text);
            }
			#endregion

			public VEGASMinitoolsForm(Vegas vegas)
			{
				try
				{
					InitializeComponent();
					
					// Performance optimization: double-buffered painting
					this.SetStyle(
						ControlStyles.UserPaint | 
						ControlStyles.ResizeRedraw | 
						ControlStyles.AllPaintingInWmPaint | 
						ControlStyles.OptimizedDoubleBuffer, 
						true);
					// UpdateStyles applies the new style bits right away, so the double buffering
					// is in effect before the first paint.
					this.UpdateStyles();

					CaptureOriginalLayout();
					this.vegas = vegas;
                    txtSearch.TextChanged += new EventHandler(TxtSearch_TextChanged);
					this.Load += (s, e) => txtSearch.Focus();
                    // Starting both combo boxes at index 0 keeps SetResolutionAndFps from ever
                    // seeing an empty selection. This requires each box to have at least one item.
                    resCombo.SelectedIndex = 0;
                    fpsCombo.SelectedIndex = 0;
					// The "Snapshots" bin is created against the project that is current when the
					// panel is built.
					snapshotsBin = new MediaBin(vegas.Project, "Snapshots");
					
					AddMissingButtons();
				}
				catch (Exception ex)
				{
					// Failures during setup are reported instead of thrown, so the host still
					// receives a panel even if it is only partly initialized.
					MessageBox.Show("Error initializing Form: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
                // The theme is applied outside the try, so it runs even when initialization failed
                // part way.
                ApplyVegasDarkTheme();
			}
			#region =============================== Core Functions ===============================

			/// <summary>
			/// Closes gaps between selected events on all tracks.
			/// </summary>
			private void closeGap_Click(object sender, EventArgs e)
			{
				// The undo block wraps both the edit and the UI refresh, so the whole gap close
				// reverts as one undo step.
				using (new UndoBlock("Close Gaps"))
				{
					try
					{
						CloseGaps(vegas);
					}
					catch (Exception ex)
					{
						MessageBox.Show("Error closing gaps: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					// The refresh has its own try so it still runs after a failed gap close and
					// shows any partial changes.
					try
					{
						// Update the UI to reflect changes
						vegas.UpdateUI();
					}
					catch (Exception ex)
					{
						MessageBox.Show("Error updating UI: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}

			/// <summary>
			/// Closes gaps between selected event groups on all tracks.
			/// </summary>
			private void closeGroupGaps_Click(object sender, EventArgs e)
			{
				// Unlike closeGap_Click there is no try here, so an exception from
				// CloseGapsFriendly or UpdateUI propagates out of the click handler.
				using (new UndoBlock("Close Gaps In Event Groups"))
				{
					CloseGapsFriendly(vegas);
					// Update the UI to reflect changes
					vegas.UpdateUI();
				}
			}

			/// <summary>
			/// Places the selected events and their event groups back to back in order of their start time.
			/// </summary>
			public void CloseGapsFriendly(Vegas vegas)
			{
				// Default gap (0 time)
				Timecode gap = new Timecode("00:00:00:00");

				// List to store groups of selected events
				List<List<TrackEvent>> groups = new List<List<TrackEvent>>();

				// Iterate through all tracks
				foreach (Track track in vegas.Project.Tracks)
				{
					// A group is expanded into all of its members, including unselected ones and
					// ones on other tracks. One selected member is enough to move the whole group.
					foreach (TrackEvent trackEvent in track.Events)
					{
						// Skip null or non-selected events
						if (trackEvent == null || !trackEvent.Selected) continue;

						// Check if the event belongs to an event group
						if (trackEvent.Group != null)
						{
							// Check if the group is already added to the groups list
							bool groupExists = false;
							// Dedupes groups by membership. A second selected member of an
							// already-collected group is found in that list and adds nothing.
							foreach (List<TrackEvent> group in groups)
							{
								if (group.Contains(trackEvent))
								{
									groupExists = true;
									break;
								}
							}

							if (!groupExists)
							{
								// If the group doesn't exist, add it
								List<TrackEvent> groupList = new List<TrackEvent>();
								foreach (TrackEvent eventInGroup in trackEvent.Group)
								{
									groupList.Add(eventInGroup);
								}
								groups.Add(groupList);
							}
						}
						else
						{
							// If the event is standalone, treat it as a separate group
							groups.Add(new List<TrackEvent> { trackEvent });
						}
					}
				}

				// Sort the groups by start time (using the earliest start in each group)
				groups.Sort(delegate (List<TrackEvent> a, List<TrackEvent> b)
				{
					// Ordering uses the earliest event in each list, not the first one, which for a
					// group is the group's own enumeration order. The earliest start is computed
					// again below for the move itself.
					return a.Min(e => e.Start).CompareTo(b.Min(e => e.Start));
				});

				// With no selected events nothing is sorted or moved.
				if (groups.Count > 0)
				{
					// Start placing groups based on their sorted order
					Timecode start = groups[0].Min(e => e.Start); // Track the start of the first group

					foreach (List<TrackEvent> group in groups)
					{
						// Find the earliest start in the group
						Timecode minStart = group[0].Start;
						foreach (TrackEvent trackEvent in group)
						{
							if (trackEvent.Start < minStart)
							{
								minStart = trackEvent.Start;
							}
						}

						// One offset is applied to every member, so the spacing inside a group is
						// kept. For example, with start at 10s and a group whose events begin at
						// 14s and 16s, the offset is -4s and the events move to 10s and 12s.
						Timecode moveToStart = start - minStart; // Align the first event to the current start point

						// Move the group by the calculated offset
						foreach (TrackEvent trackEvent in group)
						{
							// Groups are packed starting from the first group's original position,
							// so the first group never moves. Each later group begins where the
							// previous group's latest end falls, plus the zero gap.
							trackEvent.Start += moveToStart; // Move the event by the calculated offset
						}

						// Calculate the end time of the group (last event's end)
						Timecode groupEnd = Timecode.FromFrames(0);
						foreach (TrackEvent trackEvent in group)
						{
							// Start already includes the shift applied just above, so this end is
							// the group's new end.
							Timecode eventEnd = trackEvent.Start + trackEvent.Length;
							if (eventEnd > groupEnd)
							{
								groupEnd = eventEnd;
							}
						}

						// Set the start for the next group
						start = groupEnd + gap;
					}
				}
			}
			/// <summary>
			/// Puts events from all tracks that overlap each other, directly or through other overlapping events, into one event group.
			/// </summary>
            public void GroupOverlappingEvents(Vegas vegas)
            {
                // Every event in the project is considered, selected or not. Each event ends up in
                // a new group, including events that overlap nothing, which get a group of their
                // own.
                try
                {
                    // List to store all events across all tracks
                    List<TrackEvent> allEvents = new List<TrackEvent>();

                    // Add all events from all tracks to the list
                    foreach (Track track in vegas.Project.Tracks)
                    {
                        allEvents.AddRange(track.Events);
                    }

                    // List to store events that have been processed
                    List<TrackEvent> processedEvents = new List<TrackEvent>();

                    // List to store all groups
                    List<TrackEventGroup> groups = new List<TrackEventGroup>();

                    // Loop through all events
                    foreach (TrackEvent trackEvent in allEvents)
                    {
                        // If the event has already been processed, skip it
                        if (processedEvents.Contains(trackEvent))
                            continue;

                        // Create a new group for this event and its overlapping events
                        TrackEventGroup group = new TrackEventGroup();
                        // The group is registered with the project before events are added to it.
                        vegas.Project.TrackEventGroups.Add(group);
                        groups.Add(group);

                        // A breadth-first walk collects everything connected through chains of
                        // overlap. A and C end up in the same group if both overlap B, even when A
                        // and C do not overlap each other.
                        Queue<TrackEvent> queue = new Queue<TrackEvent>();
                        queue.Enqueue(trackEvent);

                        // Process each event and its overlaps
                        while (queue.Count > 0)
                        {
                            // An event can be queued more than once before it is processed, which
                            // is why it is checked again after dequeuing.
                            TrackEvent currentEvent = queue.Dequeue();

                            // If the current event is already processed, skip it
                            if (processedEvents.Contains(currentEvent))
                                continue;

                            // Add current event to the group
                            group.Add(currentEvent);
                            // processedEvents is a list, so every Contains scans it. The cost of
                            // this loop grows quickly with the number of events in the project.
                            processedEvents.Add(currentEvent);

                            // Find overlapping events
                            foreach (TrackEvent subEvent in allEvents)
                            {
                                // If this event is already processed, skip it
                                if (processedEvents.Contains(subEvent))
                                    continue;

                                // If the event overlaps with the current event, add it to the queue
                                if (AreOverlapping(currentEvent, subEvent))
                                {
                                    queue.Enqueue(subEvent);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error grouping events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

			/// <summary>
			/// Closes the gaps between the selected events on a track.
			/// </summary>
			private void CloseGapsInTrack(Track track)
            {
                // Works only among selected events on this one track. Unselected events between
                // them are ignored and are not moved.
                try
                {
                    Timecode currentEndTime = Timecode.FromMilliseconds(0);
                    bool firstEventProcessed = false;

                    // Loop through each event in the track sorted by start time
                    foreach (TrackEvent trackEvent in track.Events.OrderBy(e => e.Start).ToList())
                    {
                        // Check if the event is selected
                        if (trackEvent.Selected)
                        {
                            // The first selected event is the anchor and never moves.
                            if (!firstEventProcessed)
                            {
                                // Set the current end time as the end of the first selected event
                                currentEndTime = trackEvent.Start + trackEvent.Length;
                                firstEventProcessed = true;
                            }
                            else
                            {
                                // Calculate the gap between the current event's start time and the current end time
                                Timecode gap = trackEvent.Start - currentEndTime;

                                // If there is a gap, close it by shifting the event
                                if (gap > Timecode.FromMilliseconds(0))
                                {
                                    trackEvent.Start = currentEndTime; // Move the event to close the gap
                                }

                                // Update the end time for the next event
                                currentEndTime = trackEvent.Start + trackEvent.Length;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while closing gaps in track: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            #endregion
			#region =============================== Selectevents Functions ===============================

			/// <summary>
			/// Filters apply only among the events selected when the button is pressed. The result
			/// replaces the selection project-wide.
			/// </summary>
			private void btnSelectEvents_Click(object sender, EventArgs e)
            {
                try
                {
                    // Check if at least one event is selected
                    List<TrackEvent> selectedEvents = new List<TrackEvent>();
                    foreach (Track track in vegas.Project.Tracks)
                    {
                        foreach (TrackEvent trackEvent in track.Events)
                        {
                            if (trackEvent.Selected)
                            {
                                selectedEvents.Add(trackEvent);
                            }
                        }
                    }

                    // Every filter, including invert, needs at least one selected event before the
                    // filter dialog appears.
                    if (selectedEvents.Count == 0)
                    {
                        MessageBox.Show("Please select at least one event to filter.");
                        return;
                    }

                    // Let user choose filter type
                    string filterType = ShowFilterDialog();
                    // An empty or null choice from the dialog means cancel, and the selection is
                    // left unchanged.
                    if (string.IsNullOrEmpty(filterType)) return;

                    List<TrackEvent> eventsToSelect = new List<TrackEvent>();

                    switch (filterType.ToLower())
                    {
                        case "res":
                            string resValue = ShowValueSelectionDialog("Resolution Settings", new[] { "1920x1080", "1280x720", "3840x2160", "1080x1920", "2560x1440", "720x480" }, "1920x1080");
                            if (string.IsNullOrEmpty(resValue)) return;
                            // Both "x" and "X" are accepted as the separator. A value that does
                            // not split into exactly two integers selects nothing instead of
                            // aborting.
                            var resParts = resValue.Split('x', 'X');
                            if (resParts.Length == 2 && int.TryParse(resParts[0], out int rw) && int.TryParse(resParts[1], out int rh))
                            {
                                foreach (var evt in selectedEvents)
                                {
                                    VideoStream vs = GetVideoStream(evt);
                                    if (vs != null && vs.Width == rw && vs.Height == rh) eventsToSelect.Add(evt);
                                }
                            }
                            break;

                        case "fps":
                            string fpsValue = ShowValueSelectionDialog("FPS Settings", new[] { "23.976", "24", "25", "29.97", "30", "60" }, "60");
                            if (string.IsNullOrEmpty(fpsValue)) return;
                            // Quick values are invariant text; typed text may also use the
                            // system's decimal separator.
                            if (double.TryParse(fpsValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double fr) || double.TryParse(fpsValue, out fr))
                            {
                                foreach (var evt in selectedEvents)
                                {
                                    VideoStream vs = GetVideoStream(evt);
                                    // The tolerance absorbs rounding in stored rates. For example,
                                    // 29.97 matches a stream at 29.97003, a difference of 0.00003,
                                    // which is under 0.001.
                                    if (vs != null && Math.Abs(vs.FrameRate - fr) < 0.001) eventsToSelect.Add(evt);
                                }
                            }
                            break;

                        case "length":
                            string lenValue = ShowValueSelectionDialog("Length Settings", new[] { "00:00:01", "00:00:02", "00:00:05", "00:00:10", "00:00:30", "00:01:00" }, "00:00:05");
                            if (string.IsNullOrEmpty(lenValue)) return;
                            Timecode targetLen = Timecode.FromString(lenValue);
                            foreach (var evt in selectedEvents)
                            {
                                if (evt.Length == targetLen) eventsToSelect.Add(evt);
                            }
                            break;

                        case "image":
                            string imgFmt = ShowMediaFormatDialog("Image Formats", new[] { ".png", ".jpg", ".jpeg", ".gif", ".bmp" });
                            // For the format filters, null means the dialog was cancelled, while
                            // an empty string means any format of that kind.
                            if (imgFmt == null) return;
                            foreach (var evt in selectedEvents)
                            {
                                // A video event whose media has no audio is treated as an image. A
                                // video event whose media has audio is treated as a video below.
                                if (evt is VideoEvent && evt.ActiveTake != null && !evt.ActiveTake.Media.HasAudio())
                                {
                                    if (string.IsNullOrEmpty(imgFmt) || evt.ActiveTake.MediaPath.EndsWith(imgFmt, StringComparison.OrdinalIgnoreCase)) eventsToSelect.Add(evt);
                                }
                            }
                            break;

                        case "video":
                            string vidFmt = ShowMediaFormatDialog("Video Formats", new[] { ".mp4", ".mov", ".avi", ".wmv", ".mxf" });
                            if (vidFmt == null) return;
                            foreach (var evt in selectedEvents)
                            {
                                if (evt is VideoEvent && evt.ActiveTake != null && evt.ActiveTake.Media.HasAudio())
                                {
                                    if (string.IsNullOrEmpty(vidFmt) || evt.ActiveTake.MediaPath.EndsWith(vidFmt, StringComparison.OrdinalIgnoreCase)) eventsToSelect.Add(evt);
                                }
                            }
                            break;

                        case "audio":
                            string audFmt = ShowMediaFormatDialog("Audio Formats", new[] { ".wav", ".mp3", ".flac", ".ogg", ".m4a" });
                            if (audFmt == null) return;
                            foreach (var evt in selectedEvents)
                            {
                                if (evt is AudioEvent && evt.ActiveTake != null)
                                {
                                    if (string.IsNullOrEmpty(audFmt) || evt.ActiveTake.MediaPath.EndsWith(audFmt, StringComparison.OrdinalIgnoreCase)) eventsToSelect.Add(evt);
                                }
                            }
                            break;

                        case "duplicates":
                            DialogResult dRes = MessageBox.Show("Keep both original and duplicate? (Yes = Both, No = Only the redundant ones)", "Duplicate Logic", MessageBoxButtons.YesNoCancel);
                            if (dRes == DialogResult.Cancel) return;
                            
                            Dictionary<string, int> pathCounts = new Dictionary<string, int>();
                            foreach (var evt in selectedEvents)
                            {
                                if (evt.ActiveTake == null) continue;
                                string p = evt.ActiveTake.MediaPath;
                                // The key includes the event kind, so the video and audio events
                                // cut from the same file are not counted as duplicates of each
                                // other.
                                string type = (evt is VideoEvent) ? "V" : "A";
                                string key = p + "|" + type;
                                if (pathCounts.ContainsKey(key)) pathCounts[key]++;
                                else pathCounts[key] = 1;
                            }

                            HashSet<string> seenPaths = new HashSet<string>();
                            foreach (var evt in selectedEvents)
                            {
                                if (evt.ActiveTake == null) continue;
                                string p = evt.ActiveTake.MediaPath;
                                string type = (evt is VideoEvent) ? "V" : "A";
                                string key = p + "|" + type;

                                // Yes selects every copy. No skips the first copy met in
                                // track-and-event order and selects the rest; for example, three
                                // events on one path and kind select the second and third.
                                if (pathCounts.ContainsKey(key) && pathCounts[key] > 1)
                                {
                                    if (dRes == DialogResult.Yes) eventsToSelect.Add(evt);
                                    else
                                    {
                                        if (seenPaths.Contains(key)) eventsToSelect.Add(evt);
                                        else seenPaths.Add(key);
                                    }
                                }
                            }
                            break;

                        case "offline":
                            foreach (var evt in selectedEvents)
                            {
                                if (IsEventOffline(evt)) eventsToSelect.Add(evt);
                            }
                            break;

                        case "odd":
                        case "even":
                            // Sort by start time
                            List<Timecode> starts = GetChronologicalStarts(selectedEvents);
                            bool wantOdd = (filterType.ToLower() == "odd");
                            for (int i = 0; i < starts.Count; i++)
                            {
                                bool isOdd = ((i + 1) % 2 != 0);
                                if (wantOdd == isOdd)
                                {
                                    foreach (var evt in selectedEvents) if (evt.Start == starts[i]) eventsToSelect.Add(evt);
                                }
                            }
                            break;

                        // Invert toggles every event in the project, not just the selected ones.
                        // It returns before the clear-and-apply step below, which would otherwise
                        // undo the toggle.
                        case "invert":
                            foreach (Track track in vegas.Project.Tracks)
                            {
                                foreach (var evt in track.Events) evt.Selected = !evt.Selected;
                            }
                            return;

                        case "random":
                            // Each selected event is kept with a chance of one in two, and a new
                            // generator is made on every click.
                            Random random = new Random();
                            foreach (var evt in selectedEvents) if (random.Next(0, 2) == 1) eventsToSelect.Add(evt);
                            break;
                    }
                    
                    // Apply selection to ALL events in the project
                    foreach (Track track in vegas.Project.Tracks)
                    {
                        // The whole project is deselected first, so events that were selected but
                        // did not match end up unselected.
                        foreach (TrackEvent evt in track.Events) evt.Selected = false;
                    }

                    foreach (var evt in eventsToSelect)
                    {
                        evt.Selected = true;
                        
                        // Event group consistency: If an event in a group is matched, select ALL events in that group
                        if (evt.Group != null)
                        {
                            foreach (var groupMember in evt.Group)
                            {
                                groupMember.Selected = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }

			/// <summary>
			/// Selects or deselects events.
			/// </summary>
			private void selectDeselect_Click(object sender, EventArgs e)
            {
                // The undo block wraps both the change and the refresh, so the whole change
                // reverts as one undo step.
                using (new UndoBlock("Select/Deselect Events"))
                {
                    try
                    {
                        // Apply selection or deselection to all events
                        SelectDeselectEvents(vegas);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error selecting/deselecting events: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    // The refresh has its own try so it runs even when the selection change threw.
                    try
                    {
                        // Update the UI to reflect changes
                        vegas.UpdateUI();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error updating UI: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

			/// <summary>
			/// Selects events on tracks below the events on the currently selected track.
			/// </summary>
			private void selectBelowTrackEvents_Click(object sender, EventArgs e)
			{
				using (new UndoBlock("Select Below Track Events"))
				{
					SelectBelowTrackEvents(vegas);
					// Update the UI to reflect changes
					vegas.UpdateUI();
				}
			}

			/// <summary>
			/// Selects events on tracks above the events on the currently selected track.
			/// </summary>
			private void selectAboveTrackEvents_Click(object sender, EventArgs e)
			{
				using (new UndoBlock("Select Above Tracks Events"))
				{
					SelectAboveTrackEvents(vegas);
					// Update the UI to reflect changes
					vegas.UpdateUI();
				}
			}

			/// <summary>
			/// Deselects all events regardless of their selection status.
			/// </summary>
			private void DeselectEvents(Vegas vegas)
            {
                // Loop through each track in the project
                foreach (Track track in vegas.Project.Tracks)
                {
                    // Loop through each event in the track
                    foreach (TrackEvent trackEvent in track.Events)
                    {
                        // Deselect the event
                        trackEvent.Selected = false;
                    }
                }
            }

            /// <summary>
            /// Selects all events regardless of their selection status.
            /// </summary>
            private void SelectAllEvents(Vegas vegas)
            {
                // Loop through each track in the project
                foreach (Track track in vegas.Project.Tracks)
                {
                    // Loop through each event in the track
                    foreach (TrackEvent trackEvent in track.Events)
                    {
                        // Select the event
                        trackEvent.Selected = true;
                    }
                }
            }

			/// <summary>
			/// Determines whether an event is of the image media type and has one of the listed file extensions.
			/// </summary>
			private bool IsImageOrAudioEvent(TrackEvent trackEvent)
            {
                string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".mp3", ".wav" };
                // The result is true only when the media type is Image, whatever the extension
                // list contains. The active take must be non-null, otherwise the path lookup
                // throws.
                return trackEvent.MediaType == MediaType.Image && imageExtensions.Any(ext => trackEvent.ActiveTake.MediaPath.EndsWith(ext, StringComparison.OrdinalIgnoreCase));
            }
			#endregion

			#region =============================== Toolbox Functions ===============================

			/// <summary>
			/// Applies the resolution and frame rate chosen in the combo boxes.
			/// </summary>
			private void applyBtn_Click(object sender, EventArgs e)
            {
                // There is no try here, so an exception from SetResolutionAndFps or UpdateUI
                // propagates out of the click handler.
                using (new UndoBlock("Set Resolution & Fps"))
                {
                    SetResolutionAndFps(vegas);
                    vegas.UpdateUI();
                }
            }

			/// <summary>
			/// Matches the project's output aspect.
			/// </summary>
			private void matchOutput_Click(object sender, EventArgs e)
            {
                using (new UndoBlock("Match Output Aspect"))
                {
                    // Errors are reported instead of thrown, so the UI refresh below still runs
                    // after a failed match.
                    try
                    {
                        MatchOutputAspect(vegas);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error matching output aspect: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    try
                    {
                        // Update the UI to reflect changes
                        vegas.UpdateUI();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error updating UI: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            /// <summary>
            /// Adds selected video events to the provided list.
            /// </summary>
			private void AddSelectedVideoEvents(Vegas vegas, List<VideoEvent> events)
			{
				foreach (Track track in vegas.Project.Tracks)
				{
					if (track.IsVideo())
					{
						// The loop variable is typed VideoEvent, so every event on a video track
						// is cast, and a non-video event there would throw InvalidCastException.
						foreach (VideoEvent trackEvent in track.Events)
						{
							if (trackEvent.Selected)
							{
								events.Add(trackEvent);
							}
						}
					}
				}
			}

			/// <summary>
			/// Changes the duration of the selected events.
			/// </summary>
			private void changeEventLength_Click(object sender, EventArgs e)
            {
                // The duration change and the refresh share one undo step.
                using (new UndoBlock("Change Event Duration"))
                {
                    ChangeEventDuration(vegas);
                    vegas.UpdateUI();
                }
            }
			#endregion
		}
}
