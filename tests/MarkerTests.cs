/*
 * Tests the marker and region tools of the panel end to end. Each test builds a project, clicks a
 * tool by its caption, answers the tool's dialogs in the order they appear, and then compares the
 * project as compact text. Marks, Labels, Regions and Spans flatten markers, regions and event
 * spans into joined strings, so one Assert.Equal checks both values and order. Messages holds
 * "title: text" for every dialog met, so the index-based asserts depend on the exact sequence of
 * dialogs. Each test opens its own Panel, and disposing it closes every open form, so no state
 * carries between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;
using static MiniTools.Tests.Panel;
using static System.FormattableString;

namespace MiniTools.Tests
{
    public class MarkerTests
    {
        /// <summary>
        /// Each position goes through Sec, which rounds to three decimals; Invariant keeps a
        /// decimal point under any culture, so a marker at 11.5 s reads "11.5" and not "11,5".
        /// </summary>
        static string Marks(Project p) => string.Join(" ", p.Markers.Select(m => Invariant($"{Sec(m.Position)}")));

        /// <summary>
        /// Labels are joined with "|" so empty labels still leave their separators: four blank
        /// labels give "|||".
        /// </summary>
        static string Labels(Project p) => string.Join("|", p.Regions.Select(r => r.Label));

        /// <summary>
        /// Presses a button of a dialog that stays open, then closes it.
        /// </summary>
        static Action<Form> Tap(string caption) => f => { Press(caption)(f); f.Close(); };

        /// <summary>
        /// The time-selection tools read the loop region as the selection: Loop(p, 10, 3) selects
        /// 10 to 13 s.
        /// </summary>
        static void Loop(Panel p, double start, double length)
        {
            p.Vegas.Transport.LoopRegionStart = S(start);
            p.Vegas.Transport.LoopRegionLength = S(length);
        }

        /// <summary>
        /// With a step of 3 inside 10 to 20 s, markers land at 10, 13, 16 and 19; the next step,
        /// 22, lies past the end. A region outside the selection, with its label, is left in place.
        /// </summary>
        [Fact]
        public void MarkersInTimeSelectionEveryDistanceKeepsOtherRegions()
        {
            using (var p = new Panel())
            {
                p.Project.Regions.Add(new Region(S(0), S(5), "Old"));
                Loop(p, 10, 10);
                p.Click("Markers In Time Selection", Enter(3));
                Assert.Equal("10 13 16 19", Marks(p.Project));
                Assert.Equal("0-5 Old", Regions(p.Project) + " " + Labels(p.Project));
            }
        }

        /// <summary>
        /// Starts of the selected events are 0, 2 and 2 (two tracks), and the unselected event at 7
        /// is ignored. The existing marker at 0 and the shared start at 2 still give one marker
        /// each. Ends are 2, 5 and 5, so only 5 is new.
        /// </summary>
        [Fact]
        public void MarkersAtEventStartsAndEndsSkipTakenPositions()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var u = p.Project.AddVideoTrack();
                Add<VideoEvent>(t, 0, 2);
                Add<VideoEvent>(t, 2, 3);
                Add<VideoEvent>(u, 2, 3);
                Add<VideoEvent>(u, 7, 1).Selected = false;
                p.Project.Markers.Add(new Marker(S(0)));
                p.Click("Markers At Event Starts");
                Assert.Equal("0 2", Marks(p.Project));
                p.Click("Markers At Event Ends");
                Assert.Equal("0 2 5", Marks(p.Project));
            }
        }

        /// <summary>
        /// A region exists, but the only event is unselected. Each tool shows exactly one warning
        /// and changes nothing, and the split tool uses a different dialog title from the two
        /// marker tools.
        /// </summary>
        [Fact]
        public void MarkerToolsWithNothingSelectedOnlyWarn()
        {
            using (var p = new Panel())
            {
                Add<VideoEvent>(p.Project.AddVideoTrack(), 0, 2).Selected = false;
                p.Project.Regions.Add(new Region(S(1), S(1)));
                p.Click("Markers At Event Starts", Press("OK"));
                p.Click("Markers At Event Ends", Press("OK"));
                p.Click("Split At Regions", Press("OK"));
                Assert.Equal(new[] { "No Selection: No selected events found.", "No Selection: No selected events found.", "Oops!: No selected events found." }, p.Messages);
                Assert.Equal(0, p.Project.Markers.Count);
                Assert.Equal(1, p.Project.Regions.Count);
            }
        }

        /// <summary>
        /// The region at 20 is added before the one at 0, yet the markers come out ascending. Each
        /// region's end (9 and 25) gets no marker: 0, 3, 6 and then 9 stop the first; 20, 23 and
        /// then 26 stop the second.
        /// </summary>
        [Fact]
        public void AddMarkersWithinRegionsKeepsRegions()
        {
            using (var p = new Panel())
            {
                p.Project.Regions.Add(new Region(S(20), S(5)));
                p.Project.Regions.Add(new Region(S(0), S(9)));
                p.Click("Add Markers Within Regions", Enter(3));
                Assert.Equal("0 3 6 20 23", Marks(p.Project));
                Assert.Equal("0-9 20-25", Regions(p.Project));
            }
        }

        /// <summary>
        /// The midpoint of 10 to 13 s is 10 + 3 / 2 = 11.5, and the region outside the selection is
        /// untouched.
        /// </summary>
        [Fact]
        public void MidpointMarkerAtTheMiddleOfTheSelection()
        {
            using (var p = new Panel())
            {
                p.Project.Regions.Add(new Region(S(0), S(5)));
                Loop(p, 10, 3);
                p.Click("Midpoint Marker");
                Assert.Equal("11.5", Marks(p.Project));
                Assert.Equal("M I D P O I N T", p.Project.Markers[0].Label);
                Assert.Equal("0-5", Regions(p.Project));
            }
        }

        /// <summary>
        /// Regions appear only for selected events that have a take. The take-less event at 4 and
        /// the unselected one at 7 get none, while the audio event, whose media has only an audio
        /// stream, does get one.
        /// </summary>
        [Fact]
        public void RegionsOnSelectedEventsWithATake()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var m = p.Media("a.mp4", 10);
                Add<VideoEvent>(t, 1, 2, m);
                Add<VideoEvent>(t, 4, 2);
                Add<VideoEvent>(t, 7, 2, m).Selected = false;
                Add<AudioEvent>(p.Project.AddAudioTrack(), 10, 3, p.Media("b.wav", 5, 0, 0, true));
                p.Click("Regions On Events");
                Assert.Equal("1-3 10-13", Regions(p.Project));
            }
        }

        /// <summary>
        /// Four one-second regions start at 2, 6, 10 and 20. Region Labels opens a dialog that
        /// stays open, so Tap presses a choice and then closes it. Counters number the regions in
        /// order, the custom label asks for text and appends "-n", and clearing leaves them empty.
        /// </summary>
        [Fact]
        public void RegionLabelsEachButton()
        {
            string dir = Folder();
            using (var p = new Panel())
            {
                string clip = Path.Combine(dir, "clip.mp4"), gone = Path.Combine(dir, "gone.mp4");
                // The file must exist for its name to be used; gone.mp4 is never written, so that
                // event's region draws a warning.
                System.IO.File.WriteAllText(clip, "");
                var t = p.Project.AddVideoTrack();
                var u = p.Project.AddVideoTrack();
                Add<VideoEvent>(t, 0, 5, p.Media(clip, 10));
                Add<VideoEvent>(t, 5, 3, p.Media(gone, 10));
                Add<VideoEvent>(t, 9, 3);
                Add<VideoEvent>(u, 9, 3);
                foreach (var s in new[] { 2, 6, 10, 20 }) p.Project.Regions.Add(new Region(S(s), S(1)));

                p.Click("Region Labels", Tap("Region Counters"));
                Assert.Equal("Region-1|Region-2|Region-3|Region-4", Labels(p.Project));
                p.Click("Region Labels", Tap("Custome Region Label"), Type("Scene"));
                Assert.Equal("Scene-1|Scene-2|Scene-3|Scene-4", Labels(p.Project));
                p.Click("Region Labels", Tap("Clear Region Labels"));
                Assert.Equal("|||", Labels(p.Project));

                p.Project.Regions[2].Label = "Mixed";
                // The region at 2 lies in the event playing clip.mp4 and takes "clip". The one at
                // 6 lies over the missing file and stays empty after a warning. The one at 10 lies
                // under events on two tracks, so it keeps "Mixed" after an info message. The one
                // at 20 has no event and gets "Region-4". The two Press("OK") calls answer the
                // warning and the info message.
                p.Click("Region Labels", Tap("Filename At Labels"), Press("OK"), Press("OK"));
                Assert.Equal("clip||Mixed|Region-4", Labels(p.Project));
                Assert.True(p.Said("Warning: File not found: " + gone));
                Assert.True(p.Said("Info: Region-3 skipped: Multiple events found."));
            }
        }

        [Fact]
        public void DeleteChosenRegionsDeletesOrKeepsTheTicked()
        {
            using (var p = new Panel())
            {
                foreach (var s in new[] { 0, 2, 4, 6 }) p.Project.Regions.Add(new Region(S(s), S(1)));
                p.Project.Regions[1].Label = "Verse";
                // The tree's node order follows the region order, so ticking node i picks the i-th
                // remaining region before the button is pressed.
                Action<Form> tick(int i, string button) => f => { Find<TreeView>(f).Nodes[i].Checked = true; Press(button)(f); };

                // Deleting node 0 removes the first region; after that the unlabeled ones read
                // "Region-2" and "Region-3" while "Verse" keeps its label. Keeping node 2 then
                // leaves only the last of those three.
                p.Click("Delete Chosen Regions", tick(0, "Delete Selected"));
                Assert.Equal("Verse|Region-2|Region-3", Labels(p.Project));
                p.Click("Delete Chosen Regions", tick(2, "Keep Selected"));
                Assert.Equal("Region-3", Labels(p.Project));
            }
        }

        /// <summary>
        /// Each delete tool empties only its own collection; the tuples read (markers, regions).
        /// </summary>
        [Fact]
        public void DeleteAllMarkersAndDeleteAllRegionsClearOnlyTheirOwn()
        {
            using (var p = new Panel())
            {
                p.Project.Markers.Add(new Marker(S(1)));
                p.Project.Regions.Add(new Region(S(1), S(2)));
                p.Click("Delete All Markers");
                Assert.Equal((0, 1), (p.Project.Markers.Count, p.Project.Regions.Count));
                p.Project.Markers.Add(new Marker(S(1)));
                p.Click("Delete All Regions");
                Assert.Equal((1, 0), (p.Project.Markers.Count, p.Project.Regions.Count));
            }
        }

        /// <summary>
        /// One region is made per line. "1:00-1:30:15" ends at 90.501 s after Sec rounding, and an
        /// equal start and end gives a zero-length region at 120. Messages[0] is the input dialog,
        /// so the format error for "10 to 20" is Messages[1], with an empty title and a "\n" inside
        /// its text.
        /// </summary>
        [Fact]
        public void RegionsOnTimecodesOnePerLineAndAMalformedLineSkipped()
        {
            using (var p = new Panel())
            {
                string n = Environment.NewLine;
                p.Click("Create Regions on Timecodes", Type("0:10 - 0:25" + n + "10 to 20" + n + "1:00-1:30:15" + n + "2:00 - 2:00"), Press("OK"));
                Assert.Equal("10-25 60-90.501 120-120", Regions(p.Project));
                Assert.Equal(": Line format is incorrect: 10 to 20\nExpected format: MM:SS or MM:SS:XX", p.Messages[1]);
            }
        }

        /// <summary>
        /// Cancel gives a message answered by OK. In the second run, a five-part time and a span
        /// whose end comes before its start are each reported, the three OKs answer the dialogs
        /// that follow, and no region is made.
        /// </summary>
        [Fact]
        public void RegionsOnTimecodesReportsCancelBadTimesAndBackwardSpans()
        {
            using (var p = new Panel())
            {
                p.Click("Create Regions on Timecodes", Press("Cancel"), Press("OK"));
                Assert.True(p.Said("Operation cancelled or no input provided."));
                p.Click("Create Regions on Timecodes", Type("1:2:3:4:5 - 0:25" + Environment.NewLine + "0:30 - 0:20"), Press("OK"), Press("OK"), Press("OK"));
                Assert.True(p.Said("Invalid timecode format: 1:2:3:4:5 - 0:25"));
                Assert.True(p.Said("End time must be greater than start time: 0:30 - 0:20"));
                Assert.Equal(0, p.Project.Regions.Count);
            }
        }

        /// <summary>
        /// The first marker's label holds a comma to check quoting. The region row is lines[3]
        /// because the header and the two marker rows come first, and times are written as hh:mm:ss
        /// with nine fraction digits. A fresh Panel then imports the file and gets back both
        /// positions, the comma label, the second marker's empty label and the 4 to 6.25 region.
        /// </summary>
        [Fact]
        public void ExportedCsvImportsBackTheSameMarkersAndRegions()
        {
            string dir = Folder();
            string csv = Path.Combine(dir, "m.csv");
            using (var p = new Panel())
            {
                p.Project.Markers.Add(new Marker(S(1.5), "Intro, part 1"));
                p.Project.Markers.Add(new Marker(S(3)));
                p.Project.Regions.Add(new Region(S(4), S(2.25), "Verse"));
                p.Click("Export Markers CSV", File(csv), Press("OK"));
                Assert.True(p.Said("Exported 2 markers and 1 regions."));
            }
            var lines = System.IO.File.ReadAllLines(csv);
            Assert.Equal("Type,Position,Length,Name", lines[0]);
            Assert.Equal("Region,00:00:04.000000000,00:00:02.250000000,\"Verse\"", lines[3]);
            using (var p = new Panel())
            {
                p.Click("Import Markers CSV", File(csv), Press("OK"));
                Assert.True(p.Said("Successfully imported 2 markers and 1 regions."));
                Assert.Equal("1.5 3 / 4-6.25 / Intro, part 1| / Verse", $"{Marks(p.Project)} / {Regions(p.Project)} / {string.Join("|", p.Project.Markers.Select(m => m.Label))} / {Labels(p.Project)}");
            }
        }

        /// <summary>
        /// The export of an empty project reports before any file dialog, so only OK is pressed. On
        /// import, the first row is valid and the second has "soon" as its position; the row read
        /// before the failure stays imported, leaving one marker at 1.
        /// </summary>
        [Fact]
        public void ExportWithNothingAndImportOfABadRowAreReported()
        {
            string dir = Folder();
            string csv = Path.Combine(dir, "bad.csv");
            System.IO.File.WriteAllText(csv, "Marker,00:00:01.000000000,00:00:00:00,\"A\"\nMarker,soon,00:00:00:00,\"B\"\n");
            using (var p = new Panel())
            {
                p.Click("Export Markers CSV", Press("OK"));
                Assert.True(p.Said("No markers or regions found in the project."));
                p.Click("Import Markers CSV", File(csv), Press("OK"));
                Assert.True(p.Said("Error: Error importing file: "));
                Assert.Equal("1", Marks(p.Project));
            }
        }

        /// <summary>
        /// The markers are added out of order (15, then 12), yet the selected video event 10 to 20
        /// splits into three ascending pieces, all still selected. The audio event stays whole, and
        /// the markers remain.
        /// </summary>
        [Fact]
        public void SplitAtMarkersCutsSelectedVideoEventsAtEachMarker()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var a = p.Project.AddAudioTrack();
                Add<VideoEvent>(t, 10, 10, p.Media("a.mp4", 30));
                Add<AudioEvent>(a, 10, 10);
                p.Project.Markers.Add(new Marker(S(15)));
                p.Project.Markers.Add(new Marker(S(12)));
                p.Click("Split At Markers");
                Assert.Equal("10-12 12-15 15-20", Spans(t));
                Assert.All(t.Events, e => Assert.True(e.Selected));
                Assert.Equal("10-20", Spans(a));
                Assert.Equal("12 15", Marks(p.Project));
            }
        }

        /// <summary>
        /// The first click has an event but no marker, and the second has a marker but no selected
        /// event; each fails with its own message, and the event stays whole.
        /// </summary>
        [Fact]
        public void SplitAtMarkersNeedsAMarkerAndASelectedEvent()
        {
            using (var p = new Panel())
            {
                var e = Add<VideoEvent>(p.Project.AddVideoTrack(), 0, 10);
                p.Click("Split At Markers", Press("OK"));
                p.Project.Markers.Add(new Marker(S(5)));
                e.Selected = false;
                p.Click("Split At Markers", Press("OK"));
                Assert.Equal(new[] { "Oops!: There should be at least 1 marker.", "Oops!: There should be at least 1 selected event." }, p.Messages);
                Assert.Equal(1, e.Track.Events.Count);
            }
        }

        /// <summary>
        /// The region 3 to 6 becomes markers "R (Start)" and "R (End)", and the event splits at
        /// those and at the user's marker at 8. The region is gone after either answer; "Yes" also
        /// drops the two generated markers and keeps "Mine".
        /// </summary>
        [Fact]
        public void SplitAtRegionsMarksEdgesSplitsAndYesClearsTheRegionMarkers()
        {
            foreach (var answer in new[] { "No", "Yes" })
                using (var p = new Panel())
                {
                    var t = p.Project.AddVideoTrack();
                    Add<VideoEvent>(t, 0, 10);
                    p.Project.Regions.Add(new Region(S(3), S(3), "R"));
                    p.Project.Markers.Add(new Marker(S(8), "Mine"));
                    p.Click("Split At Regions", Press(answer));
                    Assert.Equal("0-3 3-6 6-8 8-10", Spans(t));
                    Assert.Equal(0, p.Project.Regions.Count);
                    Assert.True(p.Said("Confirmation: Do You Want To Remove Regions Now?"));
                    Assert.Equal(answer == "No" ? "3 6 8 R (Start) R (End) Mine" : "8 Mine", Marks(p.Project) + " " + string.Join(" ", p.Project.Markers.Select(m => m.Label)));
                }
        }

        /// <summary>
        /// The unselected event at 8 to 10 still fills its span, and the other track's 3 to 6
        /// covers 5 to 6. That leaves the gaps 0 to 1 and 6 to 8 and nothing after 10. Afterwards
        /// every event is deselected.
        /// </summary>
        [Fact]
        public void DetectBlankSpacesMarksGapsNoTrackFills()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var m = p.Media("a.mp4", 30);
                Add<VideoEvent>(t, 1, 4, m);
                Add<VideoEvent>(t, 8, 2, m).Selected = false;
                Add<VideoEvent>(p.Project.AddVideoTrack(), 3, 3, m);
                p.Click("Detect Blank Spaces");
                Assert.Equal("0-1 6-8", Regions(p.Project));
                Assert.All(p.Project.Regions, r => Assert.Equal("Empty Space", r.Label));
                Assert.DoesNotContain(p.Project.Tracks.SelectMany(x => x.Events), e => e.Selected);
            }
        }

        /// <summary>
        /// The event at 2 to 4 on the other track lies inside 0 to 10, so the next gap starts at 10
        /// and not at 4, giving only 10 to 12.
        /// </summary>
        [Fact]
        public void DetectBlankSpacesMeasuresFromTheFurthestEndAfterANestedEvent()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var m = p.Media("a.mp4", 30);
                Add<VideoEvent>(t, 0, 10, m);
                Add<VideoEvent>(t, 12, 2, m);
                Add<VideoEvent>(p.Project.AddVideoTrack(), 2, 2, m);
                p.Click("Detect Blank Spaces");
                Assert.Equal("10-12", Regions(p.Project));
            }
        }

        /// <summary>
        /// Saving the project into a new temporary folder makes the Snapshots folder sit beside it.
        /// </summary>
        [Fact]
        public void SnapshotsAtMarkersWritesJpegsBesideTheProjectAndImportsThem()
        {
            string dir = Folder();
            using (var p = new Panel())
            {
                p.Project.SaveProject(Path.Combine(dir, "p.veg"));
                Add<VideoEvent>(p.Project.AddVideoTrack(), 0, 10);
                p.Project.Markers.Add(new Marker(S(2)));
                p.Project.Markers.Add(new Marker(S(5)));
                p.Vegas.Transport.CursorPosition = S(7);
                string snaps = Path.Combine(dir, "Snapshots");

                // "No" skips the import: two files are written for the two markers, the cursor
                // returns to 7, full-size preview ends off, and the pool stays empty.
                p.Click("Snapshots At Markers", Press("OK"), Press("No"));
                Assert.Equal(new[] { "Snapshot-1.jpg", "Snapshot-2.jpg" }, Directory.GetFiles(snaps).Select(Path.GetFileName).OrderBy(x => x));
                var bytes = System.IO.File.ReadAllBytes(Path.Combine(snaps, "Snapshot-1.jpg"));
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
                Assert.Equal(7, Sec(p.Vegas.Transport.CursorPosition));
                Assert.False(p.Project.Preview.FullSize);
                Assert.Equal(0, p.Project.MediaPool.Count);

                // A second run adds two more files instead of overwriting, so there are four.
                // "Yes" imports all four into a "Snapshots" bin, and the last OK answers the
                // dialog that follows.
                p.Click("Snapshots At Markers", Press("OK"), Press("Yes"), Press("OK"));
                Assert.Equal(4, Directory.GetFiles(snaps, "Snapshot-*.jpg").Length);
                var bin = p.Project.MediaPool.RootMediaBin.OfType<MediaBin>().Single(b => b.Name == "Snapshots");
                Assert.Equal(4, bin.Count());
                Assert.Equal(4, p.Project.MediaPool.Count);
            }
        }

        /// <summary>
        /// In order: the missing marker, then the missing selection, then the save prompt answered
        /// "No". "No" opens no further dialog, since an unanswered one would fail Click. Answering
        /// "Yes" repeats the prompt as Messages[3] and opens the save dialog as Messages[4].
        /// Cancelling that dialog ends in Messages[5] and leaves FilePath null.
        /// </summary>
        [Fact]
        public void SnapshotsAtMarkersNeedMarkersASelectionAndASavedProject()
        {
            using (var p = new Panel())
            {
                var e = Add<VideoEvent>(p.Project.AddVideoTrack(), 0, 10);
                p.Click("Snapshots At Markers", Press("OK"));
                p.Project.Markers.Add(new Marker(S(2)));
                e.Selected = false;
                p.Click("Snapshots At Markers", Press("OK"));
                e.Selected = true;
                p.Click("Snapshots At Markers", Press("No"));
                p.Click("Snapshots At Markers", Press("Yes"), Press("Cancel"), Press("OK"));
                Assert.Equal("Oops!: There should be at least 1 marker.", p.Messages[0]);
                Assert.Equal("Oops!: There should be at least 1 selected event.", p.Messages[1]);
                Assert.Equal("Save Project: The project is not saved. Do you want to save it now?", p.Messages[2]);
                Assert.Equal("Project Not Saved: Please save your project before taking snapshots.", p.Messages[5]);
                Assert.Null(p.Project.FilePath);
            }
        }
    }
}
