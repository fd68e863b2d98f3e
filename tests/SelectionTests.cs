/*
 * Checks the selection tools of the MiniTools panel. Each test builds a project in a fresh Panel
 * and presses tool buttons with Click. The answers given after the caption go, in order, to the
 * dialogs the tool opens. Results are read back as strings of selection marks and compared to the
 * expected ones. Expect re-selects every event before each filter run, so the cases within a test
 * do not depend on one another. The last test drives SelectionDialog directly on a timer instead
 * of through the panel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using VEGASMinitools;
using Xunit;
using static MiniTools.Tests.Panel;

namespace MiniTools.Tests
{
    public class SelectionTests
    {
        /// <summary>The events' selection as "1"/"0" each.</summary>
        static string Marks(params TrackEvent[] events) => string.Concat(events.Select(e => e.Selected ? "1" : "0"));

        /// <summary>A file that exists on disk.</summary>
        static readonly string Online = typeof(SelectionTests).Assembly.Location;

        /// <summary>Clicks Filter Selected Events, picks the filter, then gives the further answers.</summary>
        static void Filter(Panel p, string filter, params Action<Form>[] answers) =>
            p.Click("Filter Selected Events", new[] { Press(filter) }.Concat(answers).ToArray());

        /// <summary>Selects all the events, filters them, and checks their selection.</summary>
        static void Expect(Panel p, TrackEvent[] all, string marks, string filter, params Action<Form>[] answers)
        {
            // The filter only looks at selected events, so all events must be selected first.
            foreach (var e in all) e.Selected = true;
            Filter(p, filter, answers);
            Assert.Equal(marks, Marks(all));
        }

        [Fact]
        public void FilterByResFpsAndLengthKeepsTheMatchesAndPullsInTheirGroup()
        {
            // Worked cases: hd is grouped with member, so a match on hd also selects member,
            // giving "1001".
            using (var p = new Panel())
            {
                var v = p.Project.AddVideoTrack();
                var hd = Add<VideoEvent>(v, 0, 1, p.Media("hd.mp4", 10));
                var sd = Add<VideoEvent>(v, 1, 2, p.Project.MediaPool.AddMedia("sd.mp4", S(10), new VideoStream(1280, 720, 25)));
                var uhd = Add<VideoEvent>(v, 3, 5, p.Project.MediaPool.AddMedia("uhd.mp4", S(10), new VideoStream(3840, 2160, 60)));
                var member = Add<VideoEvent>(p.Project.AddVideoTrack(), 0, 1);
                var group = new TrackEventGroup();
                p.Project.TrackEventGroups.Add(group);
                group.Add(hd);
                group.Add(member);
                var all = new TrackEvent[] { hd, sd, uhd, member };

                // Only hd has the 1920x1080 preset, and member joins it through the group.
                Expect(p, all, "1001", "Res", Press("1920x1080"));
                // The custom size is typed with a capital X and still matches sd's 1280x720, so
                // the size parse ignores letter case.
                Expect(p, all, "0100", "Res", Type("1280X720", "Use Custom"));
                Expect(p, all, "0010", "FPS", Press("60"));
                // A typed rate of 29.9705 selects the same pair that the 29.97 button selects
                // further down.
                Expect(p, all, "1001", "FPS", Type("29.9705", "Use Custom"));
                // Only sd, running 1 to 3, is two seconds long. The others are 1 s, 2 s and 1 s
                // long.
                Expect(p, all, "0100", "Length", Press("00:00:02"));
                // Under de-DE the decimal separator is a comma, yet pressing "29.97" still matches
                // hd, so the rate button text is read without regard to the current culture.
                using (Culture("de-DE")) Expect(p, all, "1001", "FPS", Press("29.97"));
            }
        }

        [Fact]
        public void FilterByImageVideoAndAudioTellsKindsByAudioAndFormatsByExtension()
        {
            // Kinds are told apart by audio: png and jpg have no audio stream, while mp4 and mov
            // do.
            using (var p = new Panel())
            {
                var v = p.Project.AddVideoTrack();
                var a = p.Project.AddAudioTrack();
                var png = Add<VideoEvent>(v, 0, 1, p.Media("p.png", 5));
                var jpg = Add<VideoEvent>(v, 1, 1, p.Media("q.JPG", 5));
                var mp4 = Add<VideoEvent>(v, 2, 1, p.Media("c.mp4", 5, audio: true));
                var mov = Add<VideoEvent>(v, 3, 1, p.Media("d.mov", 5, audio: true));
                var wav = Add<AudioEvent>(a, 0, 1, p.Media("s.wav", 5, 0, 0, true));
                var mp3 = Add<AudioEvent>(a, 1, 1, p.Media("t.mp3", 5, 0, 0, true));
                var all = new TrackEvent[] { png, jpg, mp4, mov, wav, mp3 };

                // Only q.JPG matches ".jpg", so the extension comparison ignores case, and p.png
                // is not pulled in.
                Expect(p, all, "010000", "Image", Press(".jpg"));
                // The blank type keeps every video with audio (mp4 and mov) and leaves the still
                // images out.
                Expect(p, all, "001100", "Video", Press("All Types (Blank)"));
                // A typed custom extension selects only the mp3 and skips the wav on the same
                // track.
                Expect(p, all, "000001", "Audio", Type(".mp3", "Use Custom"));
            }
        }

        [Fact]
        public void FilterOddEvenByDistinctStartsInvertFlipsTheProjectRandomKeepsSome()
        {
            // Odd and even count the distinct start times 0, 2, 4 and 6, not the events. Starts 0
            // and 4 are odd, and starts 2 and 6 are even, so other2 (also at 2) goes with e2.
            using (var p = new Panel())
            {
                var v = p.Project.AddVideoTrack();
                var e0 = Add<VideoEvent>(v, 0, 1);
                var e2 = Add<VideoEvent>(v, 2, 1);
                var e4 = Add<VideoEvent>(v, 4, 1);
                var e6 = Add<VideoEvent>(v, 6, 1);
                var other2 = Add<VideoEvent>(p.Project.AddVideoTrack(), 2, 1);
                var all = new TrackEvent[] { e0, e2, e4, e6, other2 };

                Expect(p, all, "10100", "Odd");
                Expect(p, all, "01011", "Even");
                // Invert works on every event in the project. After Even left "01011", it gives
                // "10100".
                Filter(p, "Invert");
                Assert.Equal("10100", Marks(all));

                // Clearing e0 and e4 leaves the five earlier events unselected. The 20 new ones
                // are then the whole selection.
                e0.Selected = e4.Selected = false;
                var many = Enumerable.Range(0, 20).Select(i => Add<VideoEvent>(p.Project.AddVideoTrack(), i, 1)).ToArray();
                Filter(p, "Random");
                // Random keeps some of the 20 but neither none nor all of them, and never touches
                // unselected events. The range bound makes the test tolerate any random draw.
                Assert.InRange(many.Count(e => e.Selected), 1, 19);
                Assert.Equal("00000", Marks(all));
            }
        }

        [Fact]
        public void FilterDuplicatesByPathAndKindAndOfflineByMissingFile()
        {
            // a1 and a2 are video events on the same missing path, aa uses that path from audio, b
            // is online, and none has no media.
            using (var p = new Panel())
            {
                var v = p.Project.AddVideoTrack();
                var a = p.Project.AddAudioTrack();
                var missing = p.Media("/no/such/dir/a.mp4", 5, audio: true);
                var a1 = Add<VideoEvent>(v, 0, 1, missing);
                var b = Add<VideoEvent>(v, 1, 1, p.Media(Online, 5));
                var a2 = Add<VideoEvent>(v, 2, 1, missing);
                var aa = Add<AudioEvent>(a, 0, 1, missing);
                var none = Add<VideoEvent>(v, 3, 1);
                var all = new TrackEvent[] { a1, b, a2, aa, none };

                // Answering Yes keeps every event of a duplicate set. Only a1 and a2 count,
                // because aa has the same path but is an audio event.
                Expect(p, all, "10100", "Duplicates", Press("Yes"));
                // Answering No keeps only the repeats after the first, so a2 alone stays selected.
                Expect(p, all, "00100", "Duplicates", Press("No"));
                // Offline selects the three events whose file is missing, but not the event
                // without media.
                Expect(p, all, "10110", "Offline");
            }
        }

        [Fact]
        public void FilterNeedsASelectionAndAnyCancelLeavesItAlone()
        {
            // Every Cancel, at the filter choice or at a filter's own dialog, must leave the "10"
            // selection as it was.
            using (var p = new Panel())
            {
                var v = p.Project.AddVideoTrack();
                var e = Add<VideoEvent>(v, 0, 1, p.Media("a.mp4", 5, audio: true));
                var off = Add<VideoEvent>(v, 1, 1);
                off.Selected = false;
                p.Click("Filter Selected Events", Press("Cancel"));
                Filter(p, "Res", Press("Cancel"));
                Filter(p, "Audio", Press("Cancel"));
                Filter(p, "Duplicates", Press("Cancel"));
                Assert.Equal("10", Marks(e, off));
                e.Selected = false;
                // With nothing selected, the first dialog's OK ends in the message asserted next.
                p.Click("Filter Selected Events", Press("OK"));
                Assert.True(p.Said("Please select at least one event to filter."));
            }
        }

        [Fact]
        public void FindOfflineSelectsExactlyTheOfflineEvents()
        {
            // gone starts unselected and here starts selected, which shows the tool replaces the
            // selection rather than filtering it.
            using (var p = new Panel())
            {
                var v = p.Project.AddVideoTrack();
                var gone = Add<VideoEvent>(v, 0, 1, p.Media("/no/such/dir/a.mp4", 5));
                var here = Add<VideoEvent>(v, 1, 1, p.Media(Online, 5));
                var none = Add<VideoEvent>(v, 2, 1);
                gone.Selected = false;
                p.Click("Find Offline Events");
                Assert.Equal("100", Marks(gone, here, none));

                v.Events.Remove(gone);
                here.Selected = true;
                // Once gone is removed, no event is offline. The tool shows its message and still
                // clears here's selection, giving "00".
                p.Click("Find Offline Events", Press("OK"));
                Assert.True(p.Said("No offline events found on the timeline."));
                Assert.Equal("00", Marks(here, none));
            }
        }

        [Fact]
        public void ToggleSelectionClearsAnySelectionElseSelectsAll()
        {
            // e1 is selected and e2 is not, so the first click sees some selection and clears it.
            // The second click then finds none and selects every event across both tracks.
            using (var p = new Panel())
            {
                var v = p.Project.AddVideoTrack();
                var e1 = Add<VideoEvent>(v, 0, 1);
                var e2 = Add<AudioEvent>(p.Project.AddAudioTrack(), 0, 1);
                e2.Selected = false;
                p.Click("Toggle Selection");
                Assert.Equal("00", Marks(e1, e2));
                p.Click("Toggle Selection");
                Assert.Equal("11", Marks(e1, e2));
            }
        }

        [Fact]
        public void SelectBelowAndAboveMoveTheSelectionToTheNearestTrackWithEvents()
        {
            // Track order is top, empty, mid (two events), empty, low (two events). Only mid
            // starts selected.
            using (var p = new Panel())
            {
                var top = Add<AudioEvent>(p.Project.AddAudioTrack(), 0, 1);
                p.Project.AddAudioTrack();
                var mid = Add<AudioEvent>(p.Project.AddAudioTrack(), 0, 1);
                var mid2 = Add<AudioEvent>(mid.Track, 2, 1);
                p.Project.AddAudioTrack();
                var low = Add<AudioEvent>(p.Project.AddAudioTrack(), 5, 1);
                var low2 = Add<AudioEvent>(low.Track, 7, 1);
                top.Selected = mid2.Selected = low.Selected = low2.Selected = false;

                // Below skips the empty track and selects both events on low's track, dropping mid
                // even though only one event was selected there.
                p.Click("Select Below Track Events");
                Assert.Equal("00011", Marks(top, mid, mid2, low, low2));
                // Above from low's track skips the empty track and selects mid and mid2 together.
                p.Click("Select Above Track Events");
                Assert.Equal("01100", Marks(top, mid, mid2, low, low2));
                p.Click("Select Above Track Events");
                Assert.Equal("10000", Marks(top, mid, mid2, low, low2));
            }
        }

        [Fact]
        public void SelectBelowAndAboveSayWhenThereIsNoSelectionOrNoSuchTrack()
        {
            // The only track with events sits above an empty track, so neither direction has a
            // track to move to. The selection stays on only.
            using (var p = new Panel())
            {
                var only = Add<VideoEvent>(p.Project.AddVideoTrack(), 0, 1);
                p.Project.AddVideoTrack();
                p.Click("Select Above Track Events", Press("OK"));
                p.Click("Select Below Track Events", Press("OK"));
                Assert.True(p.Said("No Above Track with Events Exists.") && p.Said("No Below Track with Events Exists."));
                Assert.True(only.Selected);
                only.Selected = false;
                p.Click("Select Below Track Events", Press("OK"));
                p.Click("Select Above Track Events", Press("OK"));
                // With nothing selected, each of the two clicks reports that instead.
                Assert.Equal(2, p.Messages.Count(m => m.Contains("No events selected.")));
            }
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so the answer runs from a 20 ms WinForms
        /// timer ticking on the same message loop. The tick waits until the dialog is visible, then
        /// stops the timer so the answer runs once, and SelectedMode is read after the dialog
        /// closes.
        /// </summary>
        static SelectionOption Pick(Action<Form> answer)
        {
            using (var dialog = new SelectionDialog())
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    if (!dialog.Visible) return;
                    timer.Stop();
                    answer(dialog);
                };
                timer.Start();
                dialog.ShowDialog();
                return dialog.SelectedMode;
            }
        }

        /// <summary>
        /// Checks the first radio button whose text starts with the given prefix, then presses the
        /// given button (OK by default).
        /// </summary>
        static Action<Form> Choose(string radio, string button = "OK") => f =>
        {
            Find<RadioButton>(f, r => r.Text.StartsWith(radio)).Checked = true;
            Press(button)(f);
        };

        [Fact]
        public void SelectionDialogGivesTheCheckedModeOnOkAndNoneOnCancel()
        {
            // Left as opened, the dialog gives All on OK. Cancel gives None even after a mode was
            // checked.
            Assert.Equal(SelectionOption.All, Pick(Press("OK")));
            Assert.Equal(SelectionOption.OriginalsOnly, Pick(Choose("Select Only Original")));
            Assert.Equal(SelectionOption.DuplicatesOnly, Pick(Choose("Select Only Duplicates")));
            Assert.Equal(SelectionOption.None, Pick(Choose("Select Only Duplicates", "Cancel")));
        }
    }
}
