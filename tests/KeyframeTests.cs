/*
 * Drives the pan/crop, effect-keyframe, bypass and removal tools on clips built in memory and
 * checks keyframe times, values, bounds, effect counts and messages. Clip gives each event its own
 * track and media. Pan, P, AllTypes, Fx and Dxt then add keyframes of each kind. Times and Keys
 * read keyframes back in collection order, so expected strings pin order as well as times.
 * Unselected events serve as controls that each tool must leave alone.
 */
using System.Collections;
using System.Linq;
using ScriptPortal.Vegas;
using Xunit;
using static MiniTools.Tests.Panel;

namespace MiniTools.Tests
{
    public class KeyframeTests
    {
        /// <summary>
        /// Each call adds its own video track and an event at 0. The media name includes the media
        /// pool's count, so every clip gets a distinct file.
        /// </summary>
        static VideoEvent Clip(Panel p, double length, int w = 1920, int h = 1080) =>
            Add<VideoEvent>(p.Project.AddVideoTrack(), 0, length, p.Media("c" + p.Project.MediaPool.Count + ".mp4", 60, w, h));

        /// <summary>Adds full-frame pan/crop keys at these times, each with its own centre, rotation and smoothness.</summary>
        static void Pan(VideoEvent e, params double[] times)
        {
            // Using t as rotation, centre x and smoothness makes each key distinguishable by
            // value, not just by position.
            foreach (var t in times)
                e.VideoMotion.Keyframes.Add(new VideoMotionKeyframe(S(t)) { Rotation = t, Center = new VideoMotionVertex((float)t, 1), Smoothness = t });
        }

        /// <summary>
        /// Lists key times in collection order, not sorted, so "3 0" means the first key sits at 3.
        /// </summary>
        static string Times(VideoEvent e) => string.Join(" ", e.VideoMotion.Keyframes.Select(k => Sec(k.Position)));

        static string Times(Effect fx) => string.Join(" ", Enumerable.Range(0, fx.Keyframes.Count).Select(i => Sec(fx.Keyframes[i].Position)));

        /// <summary>
        /// Reads the Keyframes property and the named member of each key through reflection, so one
        /// helper serves every OFXParameter&lt;T&gt; subtype.
        /// </summary>
        static object[] Keys(OFXParameter q, string member) =>
            ((IEnumerable)q.GetType().GetProperty("Keyframes").GetValue(q)).Cast<object>().Select(k => k.GetType().GetProperty(member).GetValue(k)).ToArray();

        static string Times(OFXParameter q) => string.Join(" ", Keys(q, "Time").Select(t => Sec((Timecode)t)));

        /// <summary>A parameter keyed at these times, alternating values a and b.</summary>
        static OFXParameter P<T>(OFXParameter<T> q, T a, T b, params double[] times)
        {
            // Even indices get a and odd ones get b; for times 0, 0.1, 0.2 the values are a, b, a.
            for (int i = 0; i < times.Length; i++) q.SetValueAtTime(S(times[i]), i % 2 == 0 ? a : b);
            return q;
        }

        /// <summary>One animated parameter of each type setOFXkey handles, keyed at these times.</summary>
        static OFXParameter[] AllTypes(params double[] t) => new[]
        {
            P(new OFXDoubleParameter("d"), 1.0, 2.0, t), P(new OFXIntegerParameter("i"), 1, 2, t),
            P(new OFXBooleanParameter("b"), false, true, t),
            P(new OFXRGBParameter("rgb"), new OFXColor(1, 0, 0), new OFXColor(0, 1, 0), t),
            P(new OFXRGBAParameter("rgba"), new OFXColor(1, 0, 0, 0), new OFXColor(0, 1, 0, 1), t),
            P(new OFXDouble2DParameter("d2"), new OFXDouble2D(1, 2), new OFXDouble2D(3, 4), t),
            P(new OFXDouble3DParameter("d3"), new OFXDouble3D(1, 2, 3), new OFXDouble3D(4, 5, 6), t),
            P(new OFXInteger2DParameter("i2"), 1, 2, t), P(new OFXInteger3DParameter("i3"), 1, 2, t),
            P(new OFXChoiceParameter("c"), 1, 2, t), P(new OFXStringParameter("s"), "a", "b", t),
            P(new OFXCustomParameter("cu"), "a", "b", t),
        };

        /// <summary>
        /// Builds a plug-in node named "OFX" or "DXT" with the matching flag and adds the
        /// parameters. Any event that is neither a VideoEvent nor an AudioEvent fails the cast.
        /// </summary>
        static Effect Fx(TrackEvent e, bool ofx, params OFXParameter[] ps)
        {
            var fx = new Effect(new PlugInNode(ofx ? "OFX" : "DXT", ofx));
            foreach (var q in ps) fx.OFXEffect.Add(q);
            ((e as VideoEvent)?.Effects ?? ((AudioEvent)e).Effects).Add(fx);
            return fx;
        }

        /// <summary>
        /// Gives a non-OFX effect plain keyframes at the given times.
        /// </summary>
        static Effect Dxt(TrackEvent e, params double[] times)
        {
            var fx = Fx(e, false);
            foreach (var t in times) fx.Keyframes.Add(new Keyframe(S(t)));
            return fx;
        }

        [Fact]
        public void DistributePanKeysSpreadsTheKeysOfSelectedEvents()
        {
            using (var p = new Panel())
            {
                var e = Clip(p, 3);
                Pan(e, 0.2, 0.4, 0.5);
                var other = Clip(p, 3);
                Pan(other, 0.2);
                other.Selected = false;
                p.Click("Distribute Pan Keys");
                // The clip's key at 0 plus the three added keys make four, which are spread over
                // the 3 s event at 3 / 3 = 1 s steps. The unselected clip keeps 0 and 0.2.
                Assert.Equal("0 1 2 3", Times(e));
                Assert.Equal("0 0.2", Times(other));
            }
        }

        [Fact]
        public void LoopPanKeysAlternatesTheFirstTwoKeysOverTheEvent()
        {
            using (var p = new Panel())
            {
                var e = Clip(p, 12);
                e.VideoMotion.Keyframes.Clear();
                // Only the first two keys, a at 0 and b at 5, are looped; b gets its own bounds
                // and Smooth type so the copies can be told apart.
                Pan(e, 0, 5, 9);
                var (a, b) = (e.VideoMotion.Keyframes[0], e.VideoMotion.Keyframes[1]);
                b.Bounds = new VideoMotionBounds(new VideoMotionVertex(1, 1), new VideoMotionVertex(9, 1), new VideoMotionVertex(9, 9), new VideoMotionVertex(1, 9));
                b.Type = VideoKeyframeType.Smooth;
                p.Click("Loop Pan Keys", Enter(3));
                // With 3 entered, the 12 s event ends up with 7 keys 2 s apart: even ones copy a,
                // odd ones copy b, and the key at 9 is gone.
                Assert.Equal("0 2 4 6 8 10 12", Times(e));
                Assert.Single(e.Track.Events);
                for (int i = 0; i < 7; i++)
                {
                    var k = e.VideoMotion.Keyframes[i];
                    var src = i % 2 == 0 ? a : b;
                    Assert.Equal((src.Bounds, src.Center, src.Rotation, src.Type, src.Smoothness), (k.Bounds, k.Center, k.Rotation, k.Type, k.Smoothness));
                }
            }
        }

        [Fact]
        public void ResetPanCropLeavesOneFullSourceFrameKey()
        {
            using (var p = new Panel())
            {
                var e = Clip(p, 4, 1000, 500);
                Pan(e, 1, 2);
                p.Click("Reset Pan/Crop");
                var k = Assert.Single(e.VideoMotion.Keyframes);
                Assert.Equal(0, Sec(k.Position));
                Assert.Equal(0, k.Rotation);
                // One key at 0 with no rotation and bounds equal to the 1000x500 source frame.
                Assert.Equal(new VideoMotionBounds(new VideoMotionVertex(0, 0), new VideoMotionVertex(1000, 0), new VideoMotionVertex(1000, 500), new VideoMotionVertex(0, 500)), k.Bounds);
            }
        }

        [Fact]
        public void LastPanKeyMovesToTheEventEnd()
        {
            using (var p = new Panel())
            {
                var e = Clip(p, 4);
                Pan(e, 1, 2);
                p.Click("Last Pan Key To End");
                // Of keys 0, 1 and 2, only the last moves, to 4, the event's end.
                Assert.Equal("0 1 4", Times(e));
            }
        }

        [Fact]
        public void SwapPanKeysSwapsTwoKeys()
        {
            using (var p = new Panel())
            {
                var e = Clip(p, 4);
                Pan(e, 3);
                p.Click("Swap Pan Keys");
                // The clip's key at 0 and the added key at 3 trade positions without being
                // re-sorted.
                Assert.Equal("3 0", Times(e));
            }
        }

        static VideoMotionBounds Box(float l, float t, float r, float b) =>
            new VideoMotionBounds(new VideoMotionVertex(l, t), new VideoMotionVertex(r, t), new VideoMotionVertex(r, b), new VideoMotionVertex(l, b));

        /// <summary>
        /// Compares the four corners in order, each coordinate within 0.05, so fractional results
        /// like 533.33 pass.
        /// </summary>
        static void AssertBox(VideoMotionBounds want, VideoMotionBounds got)
        {
            var w = new[] { want.TopLeft, want.TopRight, want.BottomRight, want.BottomLeft };
            var g = new[] { got.TopLeft, got.TopRight, got.BottomRight, got.BottomLeft };
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(w[i].X, g[i].X, 0.05);
                Assert.Equal(w[i].Y, g[i].Y, 0.05);
            }
        }

        [Fact]
        public void MatchOutputAspectFitsEachBoxToTheProjectAspectKeepingRotation()
        {
            using (var p = new Panel())
            {
                // With a pixel aspect of 0.75 the expected boxes are 4:3. A square key keeps its
                // 1000 width and shrinks to 750 high around y 500 (125-875). A 1600x400 key keeps
                // its 400 height and narrows to 533.33 around x 800.
                p.Project.Video.PixelAspectRatio = 0.75;
                var e = Clip(p, 4);
                var tall = e.VideoMotion.Keyframes[0];
                tall.Bounds = Box(0, 0, 1000, 1000);
                tall.Center = new VideoMotionVertex(500, 500);
                // The key is rotated so the tool must keep the 0.5 rotation; it is rotated back
                // before its bounds are compared.
                tall.RotateBy(0.5);
                e.VideoMotion.Keyframes.Add(new VideoMotionKeyframe(S(2)) { Bounds = Box(0, 0, 1600, 400), Center = new VideoMotionVertex(800, 200) });
                var idle = Clip(p, 4);
                idle.Selected = false;
                ((VideoStream)idle.ActiveTake.MediaStream).PixelAspectRatio = 2;
                idle.VideoMotion.Keyframes[0].Bounds = Box(0, 0, 1600, 400);
                idle.VideoMotion.Keyframes[0].Center = new VideoMotionVertex(800, 200);

                p.Click("Match Output Aspect");
                Assert.Equal(0.5, tall.Rotation, 6);
                tall.RotateBy(-0.5);
                AssertBox(Box(0, 125, 1000, 875), tall.Bounds);
                AssertBox(Box(533.33f, 0, 1066.67f, 400), e.VideoMotion.Keyframes[1].Bounds);
                AssertBox(Box(0, 0, 1600, 400), idle.VideoMotion.Keyframes[0].Bounds);

                e.Selected = false;
                p.Click("Match Output Aspect");
                AssertBox(Box(666.67f, 0, 933.33f, 400), idle.VideoMotion.Keyframes[0].Bounds);
            }
        }

        [Fact]
        public void DistributeFxKeysSpreadsOfxAndOtherEffectKeys()
        {
            using (var p = new Panel())
            {
                var e = Clip(p, 2);
                var ofx = Fx(e, true, AllTypes(0, 0.1, 0.2, 0.3, 0.4));
                var dxt = Dxt(e, 0, 0.3, 0.4);
                p.Click("Distribute FX Keys");
                // Five OFX keys over 2 s land 0.5 s apart, and three DXT keys land 1 s apart.
                Assert.All(ofx.OFXEffect.Parameters, q => Assert.Equal("0 0.5 1 1.5 2", Times(q)));
                Assert.Equal("0 1 2", Times(dxt));
            }
        }

        [Fact]
        public void LoopFxKeysAlternatesTheFirstTwoValuesAndLoopsOtherEffectKeys()
        {
            using (var p = new Panel())
            {
                var e = Clip(p, 6);
                // Only the first seven parameter types are used here, keyed at 0.5, 1 and 2; their
                // values are recorded before the tool runs.
                var ofx = Fx(e, true, AllTypes(0.5, 1, 2).Take(7).ToArray());
                var dxt = Dxt(e, 0, 0.5, 1);
                var before = ofx.OFXEffect.Parameters.ToDictionary(q => q, q => Keys(q, "Value"));
                p.Click("Loop FX Keys", Enter(3));
                foreach (var q in ofx.OFXEffect.Parameters)
                {
                    Assert.Equal("0 1 2 3 4 5 6", Times(q));
                    // With 3 entered, each parameter gets 7 keys 1 s apart over the 6 s event,
                    // alternating its first two original values.
                    Assert.Equal(Enumerable.Range(0, 7).Select(i => before[q][i % 2]), Keys(q, "Value"));
                }
                // The DXT keys come back in collection order: 0 and 1 first, then 6 down to 2.
                Assert.Equal("0 1 6 5 4 3 2", Times(dxt));
            }
        }

        [Fact]
        public void LastFxKeyMovesEveryAnimatedKeyToTheEndButPresets()
        {
            using (var p = new Panel())
            {
                var e = Clip(p, 4);
                var ofx = Fx(e, true, AllTypes(0, 1, 2));
                // A parameter named "Presets" is added thirteenth; the tool must leave its keys at
                // 0 and 1 while the twelve AllTypes parameters have their last key moved to 4.
                var preset = P(new OFXChoiceParameter("Presets"), 1, 2, 0, 1);
                ofx.OFXEffect.Add(preset);
                var dxt = Dxt(e, 0, 1);
                p.Click("Last FX Key To End");
                Assert.All(ofx.OFXEffect.Parameters.Take(12), q => Assert.Equal("0 1 4", Times(q)));
                Assert.Equal("0 1", Times(preset));
                Assert.Equal("0 4", Times(dxt));
            }
        }

        [Fact]
        public void SwapFxKeysSwapsTwoKeysOfOfxAndOtherEffects()
        {
            using (var p = new Panel())
            {
                var e = Clip(p, 4);
                // The unkeyed "still" parameter must not stop the swap; the twelve keyed ones
                // become "3 1", and the DXT keys 0.5 and 1.5 trade places.
                var ofx = Fx(e, true, AllTypes(1, 3).Append(new OFXDoubleParameter("still")).ToArray());
                var dxt = Dxt(e, 0.5, 1.5);
                p.Click("Swap FX Keys");
                Assert.All(ofx.OFXEffect.Parameters.Take(12), q => Assert.Equal("3 1", Times(q)));
                Assert.Equal("1.5 0.5", Times(dxt));
            }
        }

        [Fact]
        public void BypassAndRemoveEffectsActOnSelectedEventsOfTheirKind()
        {
            using (var p = new Panel())
            {
                var v = Clip(p, 4);
                var a = Add<AudioEvent>(p.Project.AddAudioTrack(), 0, 4);
                var idle = Clip(p, 4);
                idle.Selected = false;
                Fx(idle, false);
                var vfx = new[] { Fx(v, false), Fx(v, true) };
                vfx[1].Bypass = true;
                var afx = Fx(a, false);

                // Bypass flips each flag of the selected video event: false becomes true and the
                // already bypassed OFX effect becomes false. Audio effects and the unselected clip
                // are untouched.
                p.Click("Bypass Video Effects");
                Assert.Equal(new[] { true, false, false }, vfx.Select(f => f.Bypass).Append(afx.Bypass));
                p.Click("Bypass Audio Effects");
                Assert.True(afx.Bypass);
                p.Click("Remove Video Effects");
                // Removal clears only the selected event of that kind; the unselected clip keeps
                // its effect throughout.
                Assert.Equal(new[] { 0, 1, 1 }, new[] { v.Effects.Count, a.Effects.Count, idle.Effects.Count });
                p.Click("Remove Audio Effects");
                Assert.Equal(new[] { 0, 1 }, new[] { a.Effects.Count, idle.Effects.Count });
            }
        }

        [Fact]
        public void RemoveGroupedAudioRemovesOnlyTheAudioOfTheSameMedia()
        {
            using (var p = new Panel())
            {
                var m = p.Media("a.mp4", 10, audio: true);
                var v = Add<VideoEvent>(p.Project.AddVideoTrack(), 0, 4, m);
                var track = p.Project.AddAudioTrack();
                var same = Add<AudioEvent>(track, 0, 4, m);
                var other = Add<AudioEvent>(track, 5, 4, p.Media("b.wav", 10, 0, 0, true));
                var g = new TrackEventGroup();
                p.Project.TrackEventGroups.Add(g);
                // All three events share one group, and only the video event stays selected.
                foreach (var x in new TrackEvent[] { v, same, other }) g.Add(x);
                same.Selected = other.Selected = false;
                p.Click("Remove Grouped Audio");
                // Only the audio event cut from the video's own media is removed, although it is
                // unselected; the grouped b.wav event at 5-9 stays.
                Assert.Equal("5-9", Spans(track));
            }
        }

        [Fact]
        public void ToolsNameTheMistakesTheyCatch()
        {
            using (var p = new Panel())
            {
                var later = Clip(p, 4);
                Pan(later, 3);
                var e = Clip(p, 4);
                // With both clips selected, the one holding a single key makes the whole swap
                // fail, so the later clip keeps "0 3".
                p.Click("Swap Pan Keys", Press("OK"));
                Assert.Equal("0 3", Times(later));
                later.Selected = false;
                p.Click("Distribute Pan Keys", Press("OK"));
                p.Click("Distribute FX Keys", Press("OK"));
                var dxt = Dxt(e, 0, 1, 2);
                p.Click("Swap FX Keys", Press("OK"));
                Assert.Equal("0 1 2", Times(dxt));
                e.Selected = false;
                p.Click("Distribute FX Keys", Press("OK"));
                p.Click("Last FX Key To End", Press("OK"));
                p.Click("Swap FX Keys", Press("OK"));
                // One message per failing click, in order: too few pan keys, no pan keys to
                // spread, no animated effects, a three-key DXT swap refused, then the three
                // no-selection messages.
                Assert.Equal(new[]
                {
                    "Error: Pan/Crop swap works ONLY when exactly 2 keyframes exist.",
                    "Info: No valid Pan/Crop keyframes found.",
                    "Info: No valid animated parameters (OFX or DXT) found.",
                    "Error: Swap works ONLY when exactly 2 keyframes exist.",
                    "Oops!: Select an event.", "Oops!: No Event Selected.", "Error: Select an event.",
                }, p.Messages);
            }
        }
    }
}
