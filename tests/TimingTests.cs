/*
 * Checks the timing tools of the MiniTools panel, which move, space, repeat, lengthen, trim and
 * retime events. Each test builds tracks in a fresh Panel with events that start selected unless
 * set otherwise. It clicks a tool, feeds the tool's dialogs through the answers passed to Click,
 * and compares each track's spans as "start-end" lists. Unselected events are placed on purpose to
 * show what a tool leaves alone or carries along. The last test runs every tool with no selection
 * or with bad answers and compares the messages shown, in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;
using static MiniTools.Tests.Panel;

namespace MiniTools.Tests
{
    public class TimingTests
    {
        /// <summary>
        /// An answer that closes the dialog without pressing anything, for the tools that read a
        /// closed dialog as no input.
        /// </summary>
        static Action<Form> Close => f => f.Close();

        [Fact]
        public void CloseGapsPullsSelectedEventsBackPerTrack()
        {
            // On t the selected 0-2, 5-7 and 10-12 are packed to 0-2, 2-4, 4-6, and the unselected
            // 20-21 stays put. On u the 3-5 event already overlaps 0-4, so it is not moved, and
            // 8-9 is pulled to 5-6 at 3-5's end.
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var u = p.Project.AddVideoTrack();
                foreach (var s in new[] { 0, 5, 10 }) Add<VideoEvent>(t, s, 2);
                Add<VideoEvent>(t, 20, 1).Selected = false;
                Add<VideoEvent>(u, 0, 4); Add<VideoEvent>(u, 3, 2); Add<VideoEvent>(u, 8, 1);
                p.Click("Close Gaps");
                Assert.Equal("0-2 2-4 4-6 20-21", Spans(t));
                Assert.Equal("0-4 3-5 5-6", Spans(u));
            }
        }

        [Fact]
        public void CloseGapsGroupedPacksUnitsAcrossTracksKeepingGroupSpacing()
        {
            // t2's 5-6 and the unselected t3 5.5-7 form one group whose unit spans 5 to 7. It
            // moves back 3 s to the end of 0-2, so t2 becomes 2-3 and t3 becomes 2.5-4, keeping
            // the 0.5 s offset. Then t1's 9-12 follows to 4-7.
            using (var p = new Panel())
            {
                var t1 = p.Project.AddVideoTrack();
                var t2 = p.Project.AddVideoTrack();
                var t3 = p.Project.AddAudioTrack();
                Add<VideoEvent>(t1, 0, 2); Add<VideoEvent>(t1, 9, 3);
                var g = new TrackEventGroup();
                p.Project.TrackEventGroups.Add(g);
                g.Add(Add<VideoEvent>(t2, 5, 1));
                var d = Add<AudioEvent>(t3, 5.5, 1.5);
                d.Selected = false;
                g.Add(d);
                p.Click("Close Gaps (Grouped)");
                Assert.Equal("0-2 4-7", Spans(t1));
                Assert.Equal("2-3", Spans(t2));
                Assert.Equal("2.5-4", Spans(t3));
            }
        }

        [Fact]
        public void CloseGapsGroupedKeepsTheFirstGroupInPlaceWhateverItsMemberOrder()
        {
            // The group spans 3 to 6 because its t2 member starts first, even though the t1 member
            // was added first. That unit stays at 3-6, and the lone 10-12 is pulled to 6-8.
            using (var p = new Panel())
            {
                var t1 = p.Project.AddVideoTrack();
                var t2 = p.Project.AddVideoTrack();
                var g = new TrackEventGroup();
                p.Project.TrackEventGroups.Add(g);
                g.Add(Add<VideoEvent>(t1, 5, 1));
                g.Add(Add<VideoEvent>(t2, 3, 1));
                Add<VideoEvent>(t1, 10, 2);
                p.Click("Close Gaps (Grouped)");
                Assert.Equal("5-6 6-8", Spans(t1));
                Assert.Equal("3-4", Spans(t2));
            }
        }

        [Fact]
        public void AddGapsSpacesSelectedEventsByTheChosenGap()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                Add<VideoEvent>(t, 0, 5); Add<VideoEvent>(t, 20, 5); Add<VideoEvent>(t, 30, 1);
                // The gap is 2 s, so after 0-5 comes 7-12 and then 14-15. The first event keeps
                // its place.
                p.Click("Add Gaps", Enter(2));
                Assert.True(p.Said("Add Gap Between Events: Enter Gap Duration (Seconds):"));
                Assert.Equal("0-5 7-12 14-15", Spans(t));
            }
        }

        [Fact]
        public void RepeatEventsCopiesEndToEndAndMovesTheSelection()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                Add<VideoEvent>(t, 5, 2); Add<VideoEvent>(t, 7, 3);
                // The selected block covers 5 to 10, so two repeats append copies at 10 and 15
                // with the same inner layout. The selection moves to the four copies.
                p.Click("Repeat Events", Enter(2, "Repeat"));
                Assert.Equal("5-7 7-10 10-12 12-15 15-17 17-20", Spans(t));
                Assert.Equal("False False True True True True", string.Join(" ", t.Events.Select(e => e.Selected)));
            }
        }

        [Fact]
        public void ShuffleLaysUnitsEndToEndAndMovesGroupsWhole()
        {
            // b is grouped with the unselected audio event c, which starts one second later. After
            // the shuffle the three video units lie end to end from 0, and c ends up with b's
            // start.
            using (var p = new Panel())
            {
                var v = p.Project.AddVideoTrack();
                var a = p.Project.AddAudioTrack();
                Add<VideoEvent>(v, 0, 2);
                var b = Add<VideoEvent>(v, 5, 2);
                Add<VideoEvent>(v, 10, 2);
                var c = Add<AudioEvent>(a, 6, 2);
                c.Selected = false;
                var g = new TrackEventGroup();
                p.Project.TrackEventGroups.Add(g);
                g.Add(b); g.Add(c);
                p.Click("Shuffle Events");
                Assert.Equal("0-2 2-4 4-6", Spans(v));
                Assert.Equal(b.Start, c.Start);
            }
        }

        [Fact]
        public void AlignEventEndsLengthensTheLastSelectedEventOfEachTrack()
        {
            // The latest selected end is 10 on t2. t1's last selected event grows from 1-5 to
            // 1-10. t2's 2-10 already ends there, and its unselected 12-20 is untouched.
            using (var p = new Panel())
            {
                var t1 = p.Project.AddVideoTrack();
                var t2 = p.Project.AddVideoTrack();
                Add<VideoEvent>(t1, 0, 1); Add<VideoEvent>(t1, 1, 4);
                Add<VideoEvent>(t2, 2, 8);
                Add<VideoEvent>(t2, 12, 8).Selected = false;
                p.Click("Align Event Ends");
                Assert.Equal("0-1 1-10", Spans(t1));
                Assert.Equal("2-10 12-20", Spans(t2));
            }
        }

        /// <summary>
        /// Builds a single-track project, checks the target radio button by exact text, and fills
        /// the NumericUpDown boxes in form order with hmsf. Returns the spans plus the marker
        /// positions, for example "0-5 4-8 / ".
        /// </summary>
        static string Extend(Action<Panel, Track> setUp, string target, params decimal[] hmsf)
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                setUp(p, t);
                p.Click("Extend Selected Events", f =>
                {
                    Find<RadioButton>(f, r => r.Text == target).Checked = true;
                    var boxes = Descendants(f).OfType<NumericUpDown>().ToList();
                    for (int i = 0; i < hmsf.Length; i++) boxes[i].Value = hmsf[i];
                    Press("OK")(f);
                });
                return Spans(t) + " / " + string.Join(" ", p.Project.Markers.Select(m => Sec(m.Position)));
            }
        }

        [Fact]
        public void ExtendSelectedEventsReachesEachTargetButNeverShortens()
        {
            // With the cursor at 5, 0-3 grows to 0-5. 4-8 already ends past 5 and is not
            // shortened.
            Assert.Equal("0-5 4-8 / ", Extend((p, t) =>
            {
                Add<VideoEvent>(t, 0, 3); Add<VideoEvent>(t, 4, 4);
                p.Vegas.Transport.CursorPosition = S(5);
            }, "Cursor Position"));
            // At 25 fps the timecode 0:0:6:5 is 6 s plus 5 frames of 0.04 s, so the event ends at
            // 6.2.
            Assert.Equal("0-6.2 / ", Extend((p, t) =>
            {
                p.Project.Video.FrameRate = 25;
                Add<VideoEvent>(t, 0, 3);
            }, "Custom Timecode", 0, 0, 6, 5));
            // Markers are added out of order. Each event grows to the first marker after its end:
            // 0-3 and 4-5 both reach the marker at 7, since the one at 2 lies before both ends.
            Assert.Equal("0-7 4-7 / 2 7", Extend((p, t) =>
            {
                Add<VideoEvent>(t, 0, 3); Add<VideoEvent>(t, 4, 1);
                p.Project.Markers.Add(new Marker(S(7)));
                p.Project.Markers.Add(new Marker(S(2)));
            }, "Next Marker"));
            // The selected 0-3 grows up to the start of the unselected event at 6 on its track.
            Assert.Equal("0-6 6-8 / ", Extend((p, t) =>
            {
                Add<VideoEvent>(t, 0, 3);
                Add<VideoEvent>(t, 6, 2).Selected = false;
            }, "Next Event on Same Track"));
        }

        [Fact]
        public void ChangeEventDurationSetsLengthThroughTheRateAndWarnsPastTheMedia()
        {
            using (var p = new Panel())
            {
                // The rate is worked out as old length times old rate over new length: 5 x 1 / 10
                // = 0.5. The extra OK answers the stretch warning and then the success note.
                var t = p.Project.AddVideoTrack();
                var e = Add<VideoEvent>(t, 0, 5, p.Media("a.mp4", 5));
                p.Click("Change Event Duration", Type("10", "Ok"), Press("OK"), Press("OK"));
                Assert.Equal(0.5, e.PlaybackRate);
                Assert.Equal("0-10", Spans(t));
                Assert.True(p.Said("Warning: Media Stretched"));
                Assert.True(p.Said("1 events' length successfully adjusted via speed change."));
                // Back to 5 s gives rate 1, and no warning is shown, so one OK is enough.
                p.Click("Change Event Duration", Type("5", "Ok"), Press("OK"));
                Assert.Equal(1, e.PlaybackRate);
            }
        }

        [Fact]
        public void ShrinkAndStretchChangeSelectedLengthsByATenth()
        {
            using (var p = new Panel())
            {
                // Each click changes the selected length by 0.1 s: stretch takes 2 to 2.1, and two
                // shrinks take it to 1.9. The unselected 3-4 is untouched.
                var t = p.Project.AddVideoTrack();
                Add<VideoEvent>(t, 0, 2);
                Add<VideoEvent>(t, 3, 1).Selected = false;
                p.Click("Stretch Event Length");
                Assert.Equal("0-2.1 3-4", Spans(t));
                p.Click("Shrink Event Length");
                p.Click("Shrink Event Length");
                Assert.Equal("0-1.9 3-4", Spans(t));
            }
        }

        [Fact]
        public void PlaybackRateDialogButtonsChangeRateAndLengthAndRippleLaterEvents()
        {
            using (var p = new Panel())
            {
                // a runs 0-4 on 8 s media with a 1 s take offset, and the unselected 4-6 after it
                // shows the ripple in each log entry.
                var t = p.Project.AddVideoTrack();
                var a = Add<VideoEvent>(t, 0, 4, p.Media("a.mp4", 8));
                a.ActiveTake.Offset = S(1);
                Add<VideoEvent>(t, 4, 2).Selected = false;
                var log = new List<string>();
                p.Click("Playback Rate & Length", f =>
                {
                    // Presses one button and logs rate, take offset and spans, so the expected
                    // list below traces every step.
                    void Do(string caption)
                    {
                        Press(caption)(f);
                        log.Add(FormattableString.Invariant($"{a.PlaybackRate} {Sec(a.ActiveTake.Offset)} {Spans(t)}"));
                    }
                    Do("Double Playback Rate");
                    Do("Half Playback Rate");
                    Do("Fast Rate (+0.1)");
                    Do("Reset Playback Rate");
                    Do("Slow Rate (-0.1)");
                    Do("Stretch Length (+0.1s)");
                    Do("Shrink Length (-0.1s)");
                    // Custom 50% follows the same length rule: 7.777 x 0.9 / 0.5 gives 13.998.
                    Find<NumericUpDown>(f).Value = 50;
                    Do("Apply Custom % Rate");
                    // With full-media trims on, doubling 0.5 gives 1 and resets the offset to 0,
                    // so the length is the whole 8 s. 400% then gives 8 / 4 = 2.
                    Find<CheckBox>(f, c => c.Text == "Reset All Trims (Full Media)").Checked = true;
                    Do("Double Playback Rate");
                    Find<NumericUpDown>(f).Value = 400;
                    Do("Apply Custom % Rate");
                    a.ActiveTake.Offset = S(1);
                    Do("Reset Playback Rate");
                    // With Set Event Length off, the rate changes and the 8 s length stays.
                    // Doubling at 4 leaves the rate at 4.
                    Find<CheckBox>(f, c => c.Text == "Set Event Length").Checked = false;
                    Do("Apply Custom % Rate");
                    Do("Double Playback Rate");
                    Do("Reset Playback Rate");
                    f.Close();
                });
                // Reset after Slow gives 0-7 because the full length is 8 s media minus the 1 s
                // offset. Fast gives 4 / 1.1 = 3.636, and Slow gives 7 / 0.9 = 7.777.
                Assert.Equal(new[]
                {
                    "2 1 0-2 2-4", "1 1 0-4 4-6", "1.1 1 0-3.636 3.636-5.636", "1 1 0-7 7-9",
                    "0.9 1 0-7.777 7.777-9.777", "0.9 1 0-7.877 7.877-9.877", "0.9 1 0-7.777 7.777-9.777",
                    "0.5 1 0-13.998 13.998-15.998", "1 0 0-8 8-10", "4 0 0-2 2-4", "1 0 0-8 8-10",
                    "4 0 0-8 8-10", "4 0 0-8 8-10", "1 0 0-8 8-10",
                }, log);
            }
        }

        [Fact]
        public void TrimHeadsAndTailsCutsAtBothSidesAndClearsShortEventsAndMarkers()
        {
            using (var p = new Panel())
            {
                // The answers are 2 s off the head and 3 s off the tail, so 10-20 becomes 12-17.
                // On the other track the unselected 3 s event is removed while the 5 s one stays,
                // and the marker is cleared.
                var t = p.Project.AddVideoTrack();
                var o = p.Project.AddVideoTrack();
                Add<VideoEvent>(t, 10, 10);
                Add<VideoEvent>(o, 30, 3).Selected = false;
                Add<VideoEvent>(o, 40, 5).Selected = false;
                p.Project.Markers.Add(new Marker(S(1)));
                p.Click("Trim Heads / Tails", Enter(2, "Ok"), Enter(3, "Ok"));
                Assert.True(p.Said("Trim Event: Trimming Event's Start (Seconds):"));
                Assert.Equal("12-17", Spans(t));
                Assert.Equal("40-45", Spans(o));
                Assert.Equal(0, p.Project.Markers.Count);

                // A closed box trims nothing on its side.
                p.Click("Trim Heads / Tails", Close, Enter(1, "Ok"));
                Assert.Equal("12-16", Spans(t));
                Assert.Equal("40-45", Spans(o));
            }
        }

        [Fact]
        public void RemoveExtraSplitsRejoinsOnlyTheWholeSplitClip()
        {
            // The three pieces split from e at 2 and 3 are joined back into 0-9. The two
            // separately added events on u, from the same media, stay apart.
            using (var p = new Panel())
            {
                var m = p.Media("a.mp4", 9);
                var t = p.Project.AddVideoTrack();
                var u = p.Project.AddVideoTrack();
                var e = Add<VideoEvent>(t, 0, 9, m);
                e.Split(S(2));
                e.Split(S(3));
                Add<VideoEvent>(u, 0, 2, m); Add<VideoEvent>(u, 2, 3, m);
                p.Click("Remove Extra Splits");
                Assert.Equal("0-9", Spans(t));
                Assert.Equal("0-2 2-5", Spans(u));
            }
        }

        [Fact]
        public void DetectLoopedEventsMarksLoopsAndRemovesThemAtTheirRate()
        {
            // The media is 10 s long. e1 runs 15 s at rate 1 and e2 runs 8 s at rate 2, so both
            // use more than the media has. They are cut to 10 s and 10 / 2 = 5 s. The existing
            // region is replaced by regions over the two looped events, which are left selected.
            using (var p = new Panel())
            {
                var m = p.Media("a.mp4", 10);
                var t = p.Project.AddVideoTrack();
                var e1 = Add<VideoEvent>(t, 0, 15, m);
                var e2 = Add<VideoEvent>(t, 20, 8, m);
                e2.PlaybackRate = 2;
                var e3 = Add<VideoEvent>(t, 30, 4, m);
                p.Project.Regions.Add(new ScriptPortal.Vegas.Region(S(50), S(1)));
                p.Click("Detect Looped Events", Press("Yes"));
                Assert.True(p.Said("Remove Looping: Do you want to remove the looping from selected events?"));
                Assert.Equal("0-10 20-25 30-34", Spans(t));
                Assert.Equal("0-10 20-25", Regions(p.Project));
                Assert.True(e1.Selected && e2.Selected && !e3.Selected);
            }
            // A 0.25 rate is reported as invalid first. Answering No keeps every span unchanged,
            // but regions are still laid down.
            using (var p = new Panel())
            {
                var m = p.Media("a.mp4", 10);
                var t = p.Project.AddVideoTrack();
                Add<VideoEvent>(t, 0, 15, m);
                Add<VideoEvent>(t, 40, 5, m).PlaybackRate = 0.25;
                p.Click("Detect Looped Events", Press("OK"), Press("No"));
                Assert.True(p.Said("Invalid Playback Rates: Found 1 events"));
                Assert.Equal("0-15 40-45", Spans(t));
                Assert.Equal("0-15 40-50", Regions(p.Project));
            }
        }

        [Fact]
        public void ToolsStopWithTheirMessageOnNoSelectionOrBadAnswers()
        {
            // Detect finds no loop in the single event and clears its selection. Every tool that
            // follows then meets an empty selection and stops with its message, leaving the event
            // and the marker as they were.
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var e = Add<VideoEvent>(t, 0, 1, p.Media("a.mp4", 5));
                p.Project.Markers.Add(new Marker(S(0.5)));
                p.Click("Detect Looped Events", Press("OK"));
                Assert.False(e.Selected);
                foreach (var tool in new[] { "Close Gaps", "Add Gaps", "Repeat Events", "Shuffle Events", "Trim Heads / Tails", "Change Event Duration", "Remove Extra Splits" })
                    p.Click(tool, Press("OK"));
                Assert.Equal("0-1", Spans(t));
                Assert.Equal(1, p.Project.Markers.Count);

                // With e selected, closed prompts, a non-number, and zero head and tail each stop
                // at their own message. After a second event without media is added, detection
                // ends in its error.
                e.Selected = true;
                p.Click("Repeat Events", Close, Press("OK"));
                p.Click("Change Event Duration", Close, Press("OK"));
                p.Click("Change Event Duration", Type("ten", "Ok"), Press("OK"));
                p.Click("Trim Heads / Tails", Enter(0, "Ok"), Enter(0, "Ok"), Press("OK"));
                Add<VideoEvent>(t, 2, 1);
                p.Click("Detect Looped Events", Press("OK"));
                Assert.Equal("0-1 2-3", Spans(t));
                Assert.Equal(1, p.Project.Markers.Count);
                // Prompt captions and the detection error are filtered out, so the list keeps only
                // the stop messages in click order. The error is checked by its prefix alone
                // because the rest of its text varies.
                Assert.Equal(new[]
                {
                    "Information: No looped events found in the project.",
                    "Oops!: No Event Selected.", "Oops!: No Event Selected.", "Oops!: No Event Selected.",
                    ": No selected events found to randomize.", "Oops!: No Event Selected.",
                    "No Event Selected: Please select at least one event.", "Info: No selected events found.",
                    "Error: Invalid number of repetitions.", "Script Cancelled: Operation cancelled by user.",
                    "Input Error: Invalid input. Please enter a positive number for seconds.",
                    "Info: No trimming needed as both values are zero.",
                }, p.Messages.Where(m => !m.StartsWith("Set Event Length") && !m.StartsWith("Trim Event") && !m.StartsWith(": Repeat") && !m.StartsWith("Error: Error detecting")));
                Assert.StartsWith("Error: Error detecting loop events: ", p.Messages.Last());
            }
        }
    }
}
