/*
 * Checks the track, event and media tools of the MiniTools panel. Each test builds tracks in a
 * fresh Panel, clicks a tool, answers its dialogs in order, and checks the tracks by name and
 * spans, the media pool, the files on disk, or the messages shown. Tests that touch files get
 * their own folder from Folder, and MostlyUsedFiles clears its library folder before it runs.
 * Names, Spans and the Track lists compare whole projects in track order, so a test also catches
 * tracks that were wrongly added, removed or reordered.
 */
using System;
using System.Drawing;
using System.IO;
using SysFile = System.IO.File;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;
using static MiniTools.Tests.Panel;

namespace MiniTools.Tests
{
    public class TrackMediaTests
    {
        /// <summary>
        /// Makes a video track and adds it to the project. The track's place in the list comes from
        /// the order of calls, which the tests compare against.
        /// </summary>
        static VideoTrack V(Panel p) { var t = new VideoTrack(99); p.Project.Tracks.Add(t); return t; }

        /// <summary>
        /// Saves a blank w x h PNG file and returns its path, so image tools can read real
        /// dimensions.
        /// </summary>
        static string Png(string dir, string name, int w, int h)
        {
            string path = Path.Combine(dir, name);
            using (var b = new Bitmap(w, h)) b.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            return path;
        }

        /// <summary>
        /// Gives "name:spans" for each track in project order, joined with "|", for example
        /// "adj:|used:0-2".
        /// </summary>
        static string Names(Panel p) => string.Join("|", p.Project.Tracks.Select(t => t.Name + ":" + Spans(t)));

        [Fact]
        public void DeleteEmptyTracksKeepsAdjustmentAndCompositingTracks()
        {
            // The empty video track and the empty audio track go. Adjustment and compositing
            // tracks stay even though they have no events.
            using (var p = new Panel())
            {
                V(p).Name = "empty";
                var adj = V(p); adj.Name = "adj"; adj.IsAdjustmentTrack = true;
                var comp = V(p); comp.Name = "comp"; comp.IsCompositingChild = true;
                var used = V(p); used.Name = "used"; Add<VideoEvent>(used, 0, 2);
                p.Project.AddAudioTrack().Name = "audio";
                p.Click("Delete Empty Tracks");
                Assert.Equal("adj:|comp:|used:0-2", Names(p));
            }
        }

        [Fact]
        public void DeleteMutedTracksRemovesThemWithTheirEvents()
        {
            using (var p = new Panel())
            {
                // Both muted tracks go, the video one with its event. Only the unmuted "kept"
                // remains.
                var muted = V(p); muted.Mute = true; muted.Name = "muted"; Add<VideoEvent>(muted, 0, 2);
                V(p).Name = "kept";
                var a = p.Project.AddAudioTrack(); a.Mute = true;
                p.Click("Delete Muted Tracks");
                Assert.Equal("kept:", Names(p));
            }
        }

        [Fact]
        public void SmartCondenseMovesFreeEventsUpAndRemovesEmptiedTracks()
        {
            using (var p = new Panel())
            {
                // The three events do not overlap in time, so they all fit on v0, and the two
                // emptied tracks are removed.
                var v0 = V(p); Add<VideoEvent>(v0, 0, 5);
                Add<VideoEvent>(V(p), 10, 5);
                Add<VideoEvent>(V(p), 20, 5);
                p.Click("Smart Condense Tracks");
                Assert.Equal(new Track[] { v0 }, p.Project.Tracks);
                Assert.Equal("0-5 10-15 20-25", Spans(v0));
            }
        }

        [Fact]
        public void SmartCondenseMovesEventsOnlyToATrackOfTheirKind()
        {
            using (var p = new Panel())
            {
                // The audio event at 10-15 moves up to a0, skipping the video track v1 between
                // them. The emptied third track goes.
                var a0 = p.Project.AddAudioTrack(); Add<AudioEvent>(a0, 0, 5);
                var v1 = V(p); Add<VideoEvent>(v1, 20, 5);
                Add<AudioEvent>(p.Project.AddAudioTrack(), 10, 5);
                p.Click("Smart Condense Tracks");
                Assert.Equal(new Track[] { a0, v1 }, p.Project.Tracks);
                Assert.Equal("0-5 10-15", Spans(a0));
                Assert.Equal("20-25", Spans(v1));
            }
        }

        [Fact]
        public void DeleteMutedEventsRemovesEveryMutedEvent()
        {
            using (var p = new Panel())
            {
                var v = V(p); Add<VideoEvent>(v, 0, 1).Mute = true; Add<VideoEvent>(v, 2, 2);
                var a = p.Project.AddAudioTrack(); Add<AudioEvent>(a, 0, 1).Mute = true;
                p.Click("Delete Muted Events");
                Assert.Equal("2-4", Spans(v));
                Assert.Empty(a.Events);
            }
        }

        [Fact]
        public void DeleteEventsByLengthRemovesSelectedEventsUpToTheLimit()
        {
            using (var p = new Panel())
            {
                // With a 2 s limit, the selected 1 s and 2 s events go, so the limit is inclusive.
                // The 3 s event and the unselected 1 s event stay.
                var v = V(p);
                Add<VideoEvent>(v, 0, 1); Add<VideoEvent>(v, 2, 2); Add<VideoEvent>(v, 5, 3);
                Add<VideoEvent>(v, 10, 1).Selected = false;
                p.Click("Delete Events By Length", Enter(2));
                Assert.Equal("5-8 10-11", Spans(v));
            }
        }

        [Fact]
        public void DeleteHiddenEventsFromFullProjectSplitsMutesAndDeletesCoveredPieces()
        {
            using (var p = new Panel())
            {
                // t1's 2-6 lies wholly within t0's 0-10 and is removed. Its 8-14 keeps only the
                // uncovered 10-14, and t0 is cut at 2, 6 and 8. The marker is cleared too.
                var t0 = V(p); Add<VideoEvent>(t0, 0, 10);
                var t1 = V(p); Add<VideoEvent>(t1, 2, 4); Add<VideoEvent>(t1, 8, 6);
                p.Project.Markers.Add(new Marker(S(30)));
                p.Click("Delete Hidden Events", Press("OK"), Press("OK"));
                Assert.Equal("0-2 2-6 6-8 8-10", Spans(t0));
                Assert.Equal("10-14", Spans(t1));
                Assert.Equal(0, p.Project.Markers.Count);
                Assert.True(p.Said("Success: Hidden events deleted successfully"));
            }
        }

        [Fact]
        public void DeleteHiddenEventsFromTickedTracksCoversOnlyWithTheirEvents()
        {
            using (var p = new Panel())
            {
                var t0 = V(p); Add<VideoEvent>(t0, 0, 10);
                var t1 = V(p); Add<VideoEvent>(t1, 2, 4);
                Add<VideoEvent>(V(p), 3, 2);
                // Ticks list item 1 under the "Considering" option. The third track's event is
                // removed along with its track, and t0 is cut at 2 and 6 around t1's 2-6.
                p.Click("Delete Hidden Events", f =>
                {
                    Find<RadioButton>(f, r => r.Text.StartsWith("Considering")).Checked = true;
                    Find<CheckedListBox>(f).SetItemChecked(1, true);
                    Press("OK")(f);
                }, Press("OK"));
                Assert.Equal(new Track[] { t0, t1 }, p.Project.Tracks);
                Assert.Equal("0-2 2-6 6-10", Spans(t0));
                Assert.Equal("2-6", Spans(t1));
            }
        }

        [Fact]
        public void MuteHiddenEventsMutesVideoWhollyInsideAHigherEvent()
        {
            using (var p = new Panel())
            {
                // hidden at 2-6 lies wholly inside the upper 0-10, but seen at 8-12 runs past 10,
                // so only hidden is muted.
                Add<VideoEvent>(V(p), 0, 10);
                var t1 = V(p);
                var hidden = Add<VideoEvent>(t1, 2, 4);
                var seen = Add<VideoEvent>(t1, 8, 4);
                p.Click("Mute Hidden Events");
                Assert.True(hidden.Mute);
                Assert.False(seen.Mute);
            }
        }

        [Fact]
        public void DeleteSelectedAudioRemovesSelectedUnlockedAudioAndEmptyTracks()
        {
            using (var p = new Panel())
            {
                // Of a1's selected events, the locked 5-8 stays, and the unselected 9-10 is kept.
                // The second audio track, emptied, is removed. The empty video track stays, and 2
                // events are counted.
                var v = V(p); Add<VideoEvent>(v, 0, 5);
                V(p);
                var a1 = p.Project.AddAudioTrack(); Add<AudioEvent>(a1, 0, 5); Add<AudioEvent>(a1, 5, 3).Locked = true;
                Add<AudioEvent>(a1, 9, 1).Selected = false;
                Add<AudioEvent>(p.Project.AddAudioTrack(), 0, 5);
                p.Click("Delete Selected Audio", Press("Yes"), Press("OK"));
                Assert.Equal(new Track[] { v, a1 }, p.Project.Tracks);
                Assert.Equal("5-8 9-10", Spans(a1));
                Assert.True(p.Said("Deleted 2 selected audio events along with empty tracks"));
            }
        }

        [Fact]
        public void GroupAVEventsGroupsAudioWithTheVideoOfSameTimesAndMedia()
        {
            using (var p = new Panel())
            {
                // ve and ae share media and times but are unselected, and they are still grouped.
                // lone has no video partner and stays ungrouped.
                var m = p.Media("a.mp4", 10, audio: true);
                var v = V(p); var a = p.Project.AddAudioTrack();
                var ve = Add<VideoEvent>(v, 0, 5, m); var ae = Add<AudioEvent>(a, 0, 5, m);
                ve.Selected = ae.Selected = false;
                var lone = Add<AudioEvent>(a, 5, 3, m);
                p.Click("Group A/V Events");
                Assert.Equal(new TrackEvent[] { ae, ve }, ve.Group);
                Assert.Null(lone.Group);
            }
        }

        [Fact]
        public void GroupOverlappingEventsGroupsChainsOfOverlapButNotTouchingEvents()
        {
            using (var p = new Panel())
            {
                // e1 (20-25) and e2 (24-28) overlap, so they share a group. e3 ends at 32 where e4
                // starts, and touching alone leaves each in a group of its own.
                var t = V(p); var u = V(p);
                var e1 = Add<VideoEvent>(t, 20, 5); var e2 = Add<VideoEvent>(u, 24, 4);
                var e3 = Add<VideoEvent>(t, 30, 2); var e4 = Add<VideoEvent>(u, 32, 2);
                p.Click("Group Overlapping Events");
                Assert.Equal(new TrackEvent[] { e1, e2 }, e1.Group);
                Assert.Equal(new TrackEvent[] { e3 }, e3.Group);
                Assert.Equal(new TrackEvent[] { e4 }, e4.Group);
            }
        }

        [Fact]
        public void SortPortraitEventsMovesPortraitAndSquareEventsToNewTopTracks()
        {
            using (var p = new Panel())
            {
                // tall is 1080x1920 and square is 1000x1000. Each goes to a new track above main,
                // with Square Events first, and every selection is cleared.
                var v = V(p); v.Name = "main";
                Add<VideoEvent>(v, 0, 5, p.Media("tall.mp4", 5, 1080, 1920));
                Add<VideoEvent>(v, 5, 5, p.Media("square.mp4", 5, 1000, 1000));
                Add<VideoEvent>(v, 10, 5, p.Media("wide.mp4", 5));
                p.Click("Sort Portrait Events");
                Assert.Equal("Square Events:5-10|Portrait Events:0-5|main:10-15", Names(p));
                Assert.DoesNotContain(p.Project.Tracks.SelectMany(t => t.Events), e => e.Selected);
            }
        }

        [Fact]
        public void SortImageEventsMovesSelectedPicturesToANewTopTrack()
        {
            using (var p = new Panel())
            {
                // The selected jpg and png move to a new top track named Pictures. The unselected
                // jpeg, the mp4 and the audio stay, and the selection is cleared.
                var w = V(p);
                Add<VideoEvent>(w, 0, 2, p.Media("a.JPG", 5)); Add<VideoEvent>(w, 2, 2, p.Media("b.png", 5));
                Add<VideoEvent>(w, 4, 2, p.Media("c.mp4", 5));
                Add<VideoEvent>(w, 6, 2, p.Media("d.jpeg", 5)).Selected = false;
                Add<AudioEvent>(p.Project.AddAudioTrack(), 0, 2);
                p.Click("Sort Image Events");
                Assert.Equal("Pictures:0-2 2-4|:4-6 6-8|:0-2", Names(p));
                Assert.DoesNotContain(p.Project.Tracks.SelectMany(t => t.Events), e => e.Selected);
            }
        }

        [Fact]
        public void BatchRenameNamesSelectedEventsAndTakesByStart()
        {
            using (var p = new Panel())
            {
                // second is added first at 5 s, yet the names follow start time: the event at 0
                // becomes Clip 01. "##" pads the number to two digits, the take gets the same
                // name, and the unselected event keeps an empty name.
                var v = V(p); var m = p.Media("a.mp4", 10);
                var second = Add<VideoEvent>(v, 5, 2, m); Add<VideoEvent>(v, 0, 2, m);
                var other = Add<VideoEvent>(v, 8, 1); other.Selected = false;
                p.Click("Batch Rename Events", Type("Clip ##"), Press("OK"));
                Assert.Equal(new[] { "Clip 01", "Clip 02", "" }, v.Events.Select(e => e.Name));
                Assert.Equal("Clip 02", second.ActiveTake.Name);
                Assert.True(p.Said("Successfully renamed 2 events."));

                // Without a # the number is appended after a space, starting again from 1.
                p.Click("Batch Rename Events", Type("Shot"), Press("OK"));
                Assert.Equal(new[] { "Shot 1", "Shot 2", "" }, v.Events.Select(e => e.Name));
            }
        }

        [Fact]
        public void CleanUnusedMediaRemovesPoolItemsNoTakeUses()
        {
            using (var p = new Panel())
            {
                // b.mp4 has no take using it, so it is the one pool item removed. The messages
                // give the count of 1 found and 1 removed.
                var used = p.Media("a.mp4", 5);
                p.Media("b.mp4", 5);
                Add<VideoEvent>(V(p), 0, 5, used);
                p.Click("Clean Unused Media", Press("Yes"), Press("OK"));
                Assert.Equal(new[] { used }, p.Project.MediaPool);
                Assert.True(p.Said("Found 1 unused media files.") && p.Said("1 unused media files removed."));
            }
        }

        [Fact]
        public void CollectProjectMediaCopiesFilesBesideTheSavedProjectAndRepointsThePool()
        {
            using (var p = new Panel())
            {
                // The media is copied to "Used Media [ Edit ]" beside the saved Edit.veg, nested
                // .veg included. A numbered backup is written under Other Backups, and the saved
                // project file then holds the new path.
                string dir = Folder(), src = Path.Combine(dir, "src");
                Directory.CreateDirectory(src);
                SysFile.WriteAllText(Path.Combine(src, "a.mp4"), "clip");
                SysFile.WriteAllText(Path.Combine(src, "nested.veg"), "nested");
                var e = Add<VideoEvent>(V(p), 0, 5, p.Media(Path.Combine(src, "a.mp4"), 5));
                var n = Add<VideoEvent>(V(p), 5, 5, p.Project.MediaPool.AddMedia(Path.Combine(src, "nested.veg")));
                p.Project.SaveProject(Path.Combine(dir, "Edit.veg"));
                p.Click("Collect Project Media", Press("Yes"), Press("OK"));
                string copy = Path.Combine(dir, "Used Media [ Edit ]", "a.mp4");
                Assert.Equal(Path.Combine(dir, "Used Media [ Edit ]", "nested.veg"), n.ActiveTake.MediaPath);
                Assert.True(SysFile.Exists(Path.Combine(dir, "Other Backups", "Edit_Collect Media_BAK_1.veg")));
                Assert.Equal("clip", SysFile.ReadAllText(copy));
                Assert.Equal(copy, e.ActiveTake.MediaPath);
                Assert.Contains(copy, SysFile.ReadAllText(Path.Combine(dir, "Edit.veg")));
            }
        }

        [Fact]
        public void MostlyUsedFilesLoadsRemovesAndImportsFromTheHomeFolder()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // The test project runs its host with HOME in its own build folder (MiniTools.Tests.csproj).
            Assert.Equal(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../home")), home);
            string lib = Path.Combine(home, "Documents", "VEGAS", "Mostly Used Files");
            // The library folder is deleted first so the file list checked at the end holds only
            // what this test added.
            if (Directory.Exists(lib)) Directory.Delete(lib, true);
            string dir = Folder();
            SysFile.WriteAllText(Path.Combine(dir, "a.wav"), "a");
            SysFile.WriteAllText(Path.Combine(dir, "b.png"), "b");
            using (var p = new Panel())
            {
                // Each Load Files press takes the next file answer: a.wav, then b.png. b.png is
                // then ticked and removed, and a.wav is imported from the library folder into the
                // pool.
                p.Click("Mostly Used Files", f =>
                {
                    var list = Find<CheckedListBox>(f);
                    Press("Load Files")(f);
                    Press("Load Files")(f);
                    list.SetItemChecked(list.Items.IndexOf("b.png"), true);
                    Press("Remove Files")(f);
                    list.SetItemChecked(list.Items.IndexOf("a.wav"), true);
                    Press("I M P O R T")(f);
                }, File(Path.Combine(dir, "a.wav")), File(Path.Combine(dir, "b.png")));
                Assert.Equal(new[] { "a.wav" }, Directory.GetFiles(lib).Select(Path.GetFileName));
                Assert.Equal(Path.Combine(lib, "a.wav"), p.Project.MediaPool.Single().FilePath);
            }
        }

        [Fact]
        public void OpenNestedProjectsHandsEachNestedProjectToTheSystem()
        {
            // Mono's shell open runs an executable file itself, so each nested project here is a
            // script that logs its being opened.
            string dir = Folder(), log = Path.Combine(dir, "opened");
            using (var p = new Panel())
            {
                // Only the two .veg files are opened, in any letter case. c.mp4 is in the pool too
                // but must not be.
                foreach (string name in new[] { "a.veg", "b.VEG", "c.mp4" })
                {
                    string path = Path.Combine(dir, name);
                    SysFile.WriteAllText(path, "#!/bin/sh\necho \"$0\" >> '" + log + "'\n");
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", "+x '" + path + "'") { UseShellExecute = false }).WaitForExit();
                    p.Media(path, 5);
                }
                p.Click("Open Nested Projects");
                // Polls for up to 100 x 50 ms, 5 s, until two openings are logged. The extra 200
                // ms gives a wrongly opened third file time to show up in the log.
                for (int i = 0; i < 100 && (!SysFile.Exists(log) || SysFile.ReadAllLines(log).Length < 2); i++) Thread.Sleep(50);
                Thread.Sleep(200);
                Assert.Equal(new[] { "a.veg", "b.VEG" }, SysFile.ReadAllLines(log).Select(Path.GetFileName).OrderBy(n => n));
            }
        }

        [Fact]
        public void ProjectInfoSummarisesTheProjectSavedOrNot()
        {
            // Before the save only one message exists, and it already counts the tracks. After the
            // save the header names Edit.veg.
            using (var p = new Panel())
            {
                string dir = Folder();
                Add<VideoEvent>(V(p), 0, 5, p.Media("a.png", 5));
                Add<AudioEvent>(p.Project.AddAudioTrack(), 0, 65, p.Media("b.wav", 65, 0, audio: true)).Selected = false;
                p.Project.Markers.Add(new Marker(S(1)));
                p.Click("Project Info", Press("OK"));
                Assert.Contains("Video Tracks: 1", p.Messages.Single());
                p.Project.SaveProject(Path.Combine(dir, "Edit.veg"));
                p.Click("Project Info", Press("OK"));
                string info = p.Messages.Last();
                Assert.StartsWith("Project Information: Edit.veg", info);
                // The 65 s audio event gives the duration 0:1:5. Carriage returns are removed so
                // the "\n" line pairs match on any line ending.
                foreach (string s in new[] { "1920 x 1080", "@ 29.97 fps", "Duration: 0:1:5", "Video Tracks: 1", "Audio Tracks: 1",
                    "Video Events: 1\nSelected: 1", "Audio Events: 1\nSelected: 0", "Images Events: 1\nSelected: 1", "Markers: 1",
                    "Total Media: 2", "Video Media: 1", "Audio Media: 1", "Image Media: 1" })
                    Assert.Contains(s, info.Replace("\r", ""));
            }
        }

        [Fact]
        public void OptimizeLargeImagesResizesTallPoolImagesAndRepointsThem()
        {
            using (var p = new Panel())
            {
                // big is 1000x2000 and is scaled to 1080 tall with its 1:2 shape kept, giving
                // 540x1080. small, at 1000 tall, is left alone, so the folder holds a single file.
                string dir = Folder();
                var big = p.Project.MediaPool.AddMedia(Png(dir, "big.png", 1000, 2000));
                p.Project.MediaPool.AddMedia(Png(dir, "small.png", 500, 1000));
                var e = Add<VideoEvent>(V(p), 0, 5, big);
                p.Click("Optimize Large Images", Press("OK"));
                string resized = Path.Combine(dir, "Optimized_Images", "big_resized.png");
                Assert.Equal(resized, e.ActiveTake.MediaPath);
                using (var img = Image.FromFile(resized)) Assert.Equal(new Size(540, 1080), img.Size);
                Assert.Single(Directory.GetFiles(Path.Combine(dir, "Optimized_Images")));
                Assert.True(p.Said("1 Images resized and moved to 'Optimized_Images' folder."));
            }
        }

        [Fact]
        public void ApplySetsProjectResolutionAndFrameRate()
        {
            using (var p = new Panel())
            {
                // The combos are found by control name, and their items must be set before Apply
                // is pressed.
                Find<ComboBox>(p.Form, c => c.Name == "resCombo").SelectedItem = "1280x720";
                Find<ComboBox>(p.Form, c => c.Name == "fpsCombo").SelectedItem = "25";
                p.Click("Apply");
                Assert.Equal(new[] { 1280.0, 720, 25 }, new[] { p.Project.Video.Width, p.Project.Video.Height, p.Project.Video.FrameRate });
            }
        }

        [Fact]
        public void HarmlessMistakesShowTheirMessages()
        {
            // Each click meets an empty or unsaved project, or a cancel. The messages come out in
            // click order, including the captions of the option and length prompts.
            using (var p = new Panel())
            {
                p.Click("Delete Selected Audio", Press("OK"));
                p.Click("Delete Events By Length", Press("OK"));
                p.Click("Batch Rename Events", Press("OK"));
                p.Click("Open Nested Projects", Press("OK"));
                p.Click("Collect Project Media", Press("OK"));
                p.Click("Clean Unused Media", Press("OK"));
                Add<VideoEvent>(V(p), 0, 1);
                p.Click("Delete Hidden Events", f =>
                {
                    Find<RadioButton>(f, r => r.Text.StartsWith("Considering")).Checked = true;
                    Press("OK")(f);
                }, Press("OK"));
                // Cancelling the length prompt is reported as an invalid value.
                p.Click("Delete Events By Length", Press("Cancel"), Press("OK"));
                string dir = Folder();
                p.Project.SaveProject(Path.Combine(dir, "Edit.veg"));
                p.Click("Collect Project Media", Press("OK"));
                // Removing the only track leaves the pool with a.mp4 but no events on the
                // timeline, which is the second Nothing To Collect case.
                p.Project.Tracks.Remove(p.Project.Tracks[0]);
                p.Media("a.mp4", 1);
                p.Click("Collect Project Media", Press("OK"));
                Assert.Equal(new[]
                {
                    "Information: No selected audio events found in the project.",
                    "Error: No events selected.",
                    "Rename Events: No events selected. Please select at least one event to rename.",
                    "Info: No Nested Project Found?",
                    "Project Not Saved: Please save the project before collecting media.",
                    "Clean Unused Media: No unused media files found in the project pool.",
                    "Delete Hidden Events Options: ",
                    "Warning: No tracks were selected. Operation canceled.",
                    "Specify Short Length: Enter length of events to delete:",
                    "Error: Invalid delete seconds value.",
                    "Nothing To Collect: Project contains no media in the Media Pool.",
                    "Nothing To Collect: Project contains no events on the timeline.",
                }, p.Messages);
            }
        }
    }
}
