/*
 * Drives the panel's copy, overlay, freeze, subtitle and generator tools on small in-memory
 * projects and checks what each leaves behind. Each test builds tracks, events, media, markers and
 * regions with the helpers imported from Panel. It then clicks a tool by its caption, passing
 * Press or Enter values where the tool asks something. Last, it compares event spans, playback
 * rates, envelope points, selection, tracks and the recorded messages with fixed expected values.
 */
using System;
using System.Linq;
using ScriptPortal.Vegas;
using Xunit;
using static MiniTools.Tests.Panel;

namespace MiniTools.Tests
{
    public class CopyTests
    {
        /// <summary>
        /// Formats each point of the event's single envelope as seconds:value with invariant
        /// formatting, so "2.999:1" reads the same under any culture; Single throws if the event
        /// has no envelope or more than one.
        /// </summary>
        static string Points(VideoEvent e) => string.Join(" ", e.Envelopes.Single().Points.Select(p => FormattableString.Invariant($"{Sec(p.X)}:{p.Y}")));

        /// <summary>
        /// Rounds each event's playback rate to three decimals with invariant formatting, so a rate
        /// of 4/6 prints as "0.667".
        /// </summary>
        static string Rates(Track t) => string.Join(" ", t.Events.Select(e => Math.Round(e.PlaybackRate, 3).ToString(System.Globalization.CultureInfo.InvariantCulture)));

        /// <summary>
        /// Looks up the "Titles &amp; Text" node, one of the children the Vegas constructor puts
        /// under Generators.
        /// </summary>
        static PlugInNode TextGenerator(Panel p) => p.Vegas.Generators.GetChildByName("Titles & Text");

        [Fact]
        public void AddCrossfadeOverlapsEachNextEventAndButtsPairsTooShort()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var a = Add<VideoEvent>(t, 0, 5);
                // A fade-out is set here so the last assertion can show that the tool sets it back
                // to zero.
                a.FadeOut.Length = S(1);
                Add<VideoEvent>(t, 6, 4);
                // On this track the second event is 2 s long, which is too short to overlap. The
                // tool only butts it against its neighbour (6-8 becomes 5-7) and counts it in the
                // "1 event(s) skipped" message.
                var shortTrack = p.Project.AddVideoTrack();
                Add<VideoEvent>(shortTrack, 0, 5);
                Add<VideoEvent>(shortTrack, 6, 2);
                // With 1 entered as the overlap, the second event on the first track moves from 6
                // to 4. That closes the 1 s gap and overlaps by 1 s: 0-5 4-8.
                p.Click("Add Crossfade", Enter(1, "Ok"), Press("OK"));
                Assert.Equal("0-5 4-8", Spans(t));
                Assert.Equal("0-5 5-7", Spans(shortTrack));
                Assert.True(p.Said("1 event(s) skipped or adjusted due to insufficient length for overlap."));
                Assert.Equal(0, a.FadeOut.Length.Nanos);
            }
        }

        [Fact]
        public void TransitionsToCrossfadesDropsTheFadeTransitionsAndKeepsTheOverlap()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                Add<VideoEvent>(t, 0, 5);
                var b = Add<VideoEvent>(t, 4, 5);
                b.FadeIn.Length = S(1);
                // Both fades get a Cross Fade transition; the tool removes both transitions, but
                // the 4-5 overlap and the 1 s fade-in length stay.
                b.FadeIn.Transition = new Effect(new PlugInNode("Cross Fade", true));
                b.FadeOut.Transition = new Effect(new PlugInNode("Cross Fade", true));
                p.Click("Transitions To Crossfades");
                Assert.Null(b.FadeIn.Transition);
                Assert.Null(b.FadeOut.Transition);
                Assert.Equal("0-5 4-9", Spans(t));
                Assert.Equal(1, Sec(b.FadeIn.Length));
            }
        }

        [Fact]
        public void AddOverlayTransitionCopiesBothClipsIntoTheJointRegion()
        {
            // Builds two back-to-back 5 s events cut from one 20 s media, plus a marker at 20 that
            // the Yes branch must keep, and then runs the tool with the given answer.
            Panel Clips(string answer)
            {
                var p = new Panel();
                var t = p.Project.AddVideoTrack();
                var m = p.Media("a.mp4", 20);
                Add<VideoEvent>(t, 0, 5, m);
                Add<VideoEvent>(t, 5, 5, m);
                p.Project.Markers.Add(new Marker(S(20)));
                p.Click("Add Overlay Transition", Press(answer));
                return p;
            }
            using (var p = Clips("No"))
            {
                // With No, the region spans 0.2 s on each side of the cut at 5. The copies sit on
                // the new track 1, both at 4.8-9.8 and selected, while the originals move down to
                // track 2, unselected.
                Assert.Equal("Region_4.8s_to_5.2s", p.Project.Regions.Single().Label);
                Assert.Equal(3, p.Project.Tracks.Count);
                Assert.Equal("4.8-9.8 4.8-9.8", Spans(p.Project.Tracks[1]));
                Assert.All(p.Project.Tracks[1].Events, e => Assert.True(e.Selected));
                Assert.All(p.Project.Tracks[2].Events, e => Assert.False(e.Selected));
            }
            using (var p = Clips("Yes"))
            {
                Assert.Equal(0, p.Project.Regions.Count);
                Assert.Equal(S(20), p.Project.Markers.Single().Position);
                Assert.Equal(2, p.Project.Tracks.Count);
                // With Yes, the copies are squeezed into the 4.8-5.2 joint on track 0, so each
                // rate is 5 s / 0.4 s = 12.5. No region or extra track is left.
                Assert.Equal("4.8-5.2 4.8-5.2", Spans(p.Project.Tracks[0]));
                Assert.Equal("12.5 12.5", Rates(p.Project.Tracks[0]));
                Assert.Equal("0-5 5-10", Spans(p.Project.Tracks[1]));
            }
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var u = p.Project.AddVideoTrack();
                // Two tracks with cuts at 5 and at 6 give one 0.4 s region around each joint:
                // 4.8-5.2 and 5.8-6.2.
                Add<VideoEvent>(t, 0, 5); Add<VideoEvent>(u, 1, 5); Add<VideoEvent>(t, 5, 5); Add<VideoEvent>(u, 6, 5);
                p.Click("Add Overlay Transition", Press("No"));
                Assert.Equal("4.8-5.2 5.8-6.2", Regions(p.Project));
            }
        }

        [Fact]
        public void CopyNearestEventCopiesTheLastEventEndingBeforeTheCursor()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                t.Selected = true;
                Add<VideoEvent>(t, 0, 2);
                Add<VideoEvent>(t, 3, 2);
                Add<VideoEvent>(t, 7, 3);
                // The cursor at 8 lies inside 7-10, so the event picked is 3-5, the last one that
                // ends before 8. Its copy starts at the cursor: 8-10.
                p.Vegas.Transport.CursorPosition = S(8);
                p.Click("Copy Nearest Event");
                Assert.Equal("0-2 3-5 7-10 8-10", Spans(t));
            }
        }

        [Fact]
        public void CopyEventsAtMarkersCopiesEachSelectedEventToEveryMarker()
        {
            using (var p = new Panel())
            {
                var v = p.Project.AddVideoTrack();
                var a = p.Project.AddAudioTrack();
                Add<VideoEvent>(v, 0, 2);
                Add<AudioEvent>(a, 1, 1);
                // Each copy starts at the marker whatever the source's own start. The audio event
                // at 1-2 lands at 5-6 and 9-10, the video event at 0-2 at 5-7 and 9-11, and
                // afterwards track 0 is the audio track.
                p.Project.Markers.Add(new Marker(S(5)));
                p.Project.Markers.Add(new Marker(S(9)));
                p.Click("Copy Events At Markers", Press("OK"));
                Assert.True(p.Said("Events copied to markers successfully"));
                Assert.True(p.Project.Tracks[0].IsAudio() && p.Project.Tracks[1].IsVideo());
                Assert.Equal("5-6 9-10", Spans(p.Project.Tracks[0]));
                Assert.Equal("5-7 9-11", Spans(p.Project.Tracks[1]));
                Assert.DoesNotContain(p.Project.Tracks[0].Events.Concat(p.Project.Tracks[1].Events), e => e.Selected);
            }
        }

        [Fact]
        public void CopyEventIntoRegionsCopiesToEachRegionAndYesFitsTheCopies()
        {
            // Builds a 4 s event from 20 s media at the given playback rate, regions 10-16 and
            // 20-22, and a marker labelled "Mine" at 12. The marker shows that Yes removes regions
            // but not markers.
            Panel Regions(string answer, double rate = 1)
            {
                var p = new Panel();
                Add<VideoEvent>(p.Project.AddVideoTrack(), 0, 4, p.Media("a.mp4", 20)).PlaybackRate = rate;
                p.Project.Regions.Add(new Region(S(10), S(6)));
                p.Project.Regions.Add(new Region(S(20), S(2)));
                p.Project.Markers.Add(new Marker(S(12), "Mine"));
                p.Click("Copy Event Into Regions", Press(answer));
                return p;
            }
            using (var p = Regions("No"))
            {
                // With No, the copies keep their 4 s length (10-14, 20-24) and sit selected on new
                // track 1, while the original is on track 2, unselected.
                Assert.Equal("10-14 20-24", Spans(p.Project.Tracks[1]));
                Assert.True(p.Project.Tracks[1].Events.All(c => c.Selected) && !p.Project.Tracks[2].Events[0].Selected);
                Assert.Equal(2, p.Project.Regions.Count);
                Assert.Equal(3, p.Project.Tracks.Count);
            }
            using (var p = Regions("Yes"))
            {
                Assert.Equal(2, p.Project.Tracks.Count);
                // With Yes, each copy is fitted to its region by its rate: 4 s into 6 s gives
                // 0.667, and 4 s into 2 s gives 2.
                Assert.Equal("10-16 20-22", Spans(p.Project.Tracks[0]));
                Assert.Equal("0.667 2", Rates(p.Project.Tracks[0]));
                Assert.Equal(0, p.Project.Regions.Count);
                Assert.Equal("Mine", p.Project.Markers.Single().Label);
            }
            using (var p = Regions("Yes", 2))
                Assert.Equal("1.333 4", Rates(p.Project.Tracks[0]));
        }

        [Fact]
        public void FreezeLastFrameHoldsTheEndAndYesExtendsToTheNextEvent()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var a = Add<VideoEvent>(t, 0, 3);
                Add<VideoEvent>(t, 5, 3);
                p.Click("Freeze Last Frame", Press("No"));
                // No adds a point of value 1 at 2.999 and one of value 0 at the event's end, 3,
                // and leaves the lengths as they were.
                Assert.Equal("2.999:1 3:0", Points(a));
                Assert.Equal("0-3 5-8", Spans(t));
                // A second run with Yes adds no duplicate points and stretches the first event
                // from 3 to 5, the start of the next event.
                p.Click("Freeze Last Frame", Press("Yes"));
                Assert.Equal("2.999:1 3:0", Points(a));
                Assert.Equal("0-5 5-8", Spans(t));
            }
        }

        [Fact]
        public void FreezeUnfreezeTogglesTheVelocityOneFrameAfterTheCursor()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var e = Add<VideoEvent>(t, 1, 6);
                // The event starts at 1, so a cursor at 3 puts the points at 2 (value 1) and 2.033
                // (value 0), 0.033 s apart. A second click at 5 adds 4:0 and 4.033:1, returning to
                // 1.
                p.Vegas.Transport.CursorPosition = S(3);
                p.Click("Freeze / Unfreeze");
                Assert.True(p.Vegas.ResumePlaybackOnScriptExit);
                Assert.Equal("2:1 2.033:0", Points(e));
                p.Vegas.Transport.CursorPosition = S(5);
                p.Click("Freeze / Unfreeze");
                Assert.Equal("2:1 2.033:0 4:0 4.033:1", Points(e));
            }
        }

        [Fact]
        public void SubtitleEffectPutsDelayedCopiesOnANewTrackAbove()
        {
            // Runs under a German culture, whose decimal separator is a comma, so the 0.3 s delay
            // must not depend on number formatting.
            using (Culture("de-DE"))
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                t.Selected = true;
                Add<VideoEvent>(t, 0, 4);
                Add<VideoEvent>(t, 5, 3);
                p.Click("Subtitle Effect");
                var top = p.Project.Tracks[0];
                Assert.Equal("Duplicate Track", top.Name);
                Assert.Equal("Original Track", t.Name);
                Assert.Equal(1, t.Index);
                // Each copy starts 0.3 s later but keeps its end, so 0-4 becomes 0.3-4 and 5-8
                // becomes 5.3-8; the originals are unchanged and get the name "Original Track".
                Assert.Equal("0.3-4 5.3-8", Spans(top));
                Assert.All(top.Events, e => Assert.True(e.Selected));
                Assert.Equal("0-4 5-8", Spans(t));
                Assert.Equal(0, p.Project.Markers.Count);
            }
        }

        [Fact]
        public void GeneratorToolsFitLengthAndFrameOfGeneratedMediaOnly()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                var file = p.Media("a.mp4", 20);
                var gen = new Media(TextGenerator(p));
                var other = new Media(TextGenerator(p));
                var g = Add<VideoEvent>(t, 0, 5, gen);
                Add<VideoEvent>(t, 5, 3, file);
                p.Click("Match Generator Length");
                // The generated media takes its event's 5 s length, while the 20 s file media is
                // left alone.
                Assert.Equal(5, Sec(gen.Length));
                Assert.Equal(20, Sec(file.Length));

                // Only this third event is deselected, so the first resize changes gen but not
                // other or the file media.
                Add<VideoEvent>(t, 8, 2, other).Selected = false;
                p.Project.Video.Width = 1280;
                p.Project.Video.Height = 720;
                p.Project.Video.PixelAspectRatio = 0.9;
                p.Click("Resize Generators");
                var stream = gen.GetVideoStreamByIndex(0);
                Assert.Equal("1280x720 0.9", $"{stream.Width}x{stream.Height} {stream.PixelAspectRatio}");
                Assert.Equal(1920, other.GetVideoStreamByIndex(0).Width);
                Assert.Equal(1920, file.GetVideoStreamByIndex(0).Width);
                // With nothing selected, the tool resizes every generated media, so other now gets
                // 1280 too.
                foreach (var e in t.Events) e.Selected = false;
                p.Click("Resize Generators");
                Assert.Equal(1280, other.GetVideoStreamByIndex(0).Width);
            }
        }

        [Fact]
        public void CreateTextAtMarkersAddsCenteredTextFromMarkerToMarker()
        {
            using (var p = new Panel())
            {
                // The only existing event is unselected and ends at 10. Markers at 2 and 6 give
                // text events 2-6 and 6-10 on a new top track, the last one ending at 10.
                Add<VideoEvent>(p.Project.AddVideoTrack(), 0, 10).Selected = false;
                p.Project.Markers.Add(new Marker(S(2)));
                p.Project.Markers.Add(new Marker(S(6)));
                p.Click("Create Text at Markers", Press("OK"));
                Assert.True(p.Said("Added 2 text events successfully!"));
                var top = p.Project.Tracks[0];
                Assert.Equal(2, p.Project.Tracks.Count);
                Assert.Equal("2-6 6-10", Spans(top));
                Assert.All(top.Events, e =>
                {
                    var media = e.ActiveTake.Media;
                    // Each text media comes from the host's Titles & Text node with the "centered"
                    // preset, and its length equals its event's length.
                    Assert.Same(TextGenerator(p), media.Generator.PlugIn);
                    Assert.Equal("centered", media.Generator.Preset);
                    Assert.Equal(e.Length, media.Length);
                });
            }
        }

        [Fact]
        public void HarmlessMistakesOnlyShowTheirMessages()
        {
            using (var p = new Panel())
            {
                var t = p.Project.AddVideoTrack();
                // The only event is unselected at 4-6, the cursor is at 3, and there are no
                // markers, no regions and no selected track. Each caption in the loop gets one OK
                // and yields one message, in the order below.
                Add<VideoEvent>(t, 4, 2).Selected = false;
                p.Vegas.Transport.CursorPosition = S(3);
                foreach (var caption in new[] { "Copy Events At Markers", "Create Text at Markers", "Transitions To Crossfades", "Add Overlay Transition",
                    "Copy Nearest Event", "Copy Event Into Regions", "Subtitle Effect", "Match Generator Length" })
                    p.Click(caption, Press("OK"));
                t.Selected = true;
                // The track name appears in the message. The event starts at 4, after the cursor,
                // so no event lies before it.
                t.Name = "V1";
                p.Click("Copy Nearest Event", Press("OK"));
                p.Project.Markers.Add(new Marker(S(1)));
                p.Click("Copy Events At Markers", Press("OK"));
                p.Project.Regions.Add(new Region(S(0), S(1)));
                p.Click("Copy Event Into Regions", Press("OK"));
                // Expected messages, each a title and text joined by ": ". The empty title comes
                // from the two cases with no title, and two of the tools use "Upps!".
                Assert.Equal(new[]
                {
                    "Oops!: There should be at least 1 marker.", "Oops!: No marker exists.", "Info: No selected video events found.",
                    "Oops!: No Event Selected.", ": No tracks are selected.", "Error: No regions found in the project.",
                    "Upps!: No Event Selected.", "Upps!: No Event Selected.", ": No events found before the cursor position on track 'V1'.",
                    "Oops!: There should be at least 1 selected event.", "Error: Select exactly one event to proceed.",
                }, p.Messages);
                // None of the failures changed anything: the event stays at 4-6, and the one
                // marker and one region added above remain.
                Assert.Equal("4-6", Spans(p.Project.Tracks.Single()));
                Assert.Equal(2, p.Project.Markers.Count + p.Project.Regions.Count);
            }
        }
    }
}
