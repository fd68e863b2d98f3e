/*
 * Rearranges effect keyframes on the selected video events of a VEGAS project. One routine spaces
 * each animated parameter's existing keyframes evenly across the event length, reaching OFX
 * parameters through dynamic access and other effects through the effect's own keyframe list. The
 * other asks for a loop count, then hands non-OFX effects to LoopDxtKeyframes and each eligible
 * OFX parameter to BuildAlternatingKeyframes. Both walk every track, skip non-video tracks and
 * unselected events, and swallow exceptions per effect or parameter so one failing plug-in does
 * not stop the rest.
 */
using System;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using System.Collections.Generic;
using Microsoft.CSharp.RuntimeBinder;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        private void DistributeOfxKeyframes(Vegas vegas)
        {
            // The returned list only guards against an empty selection; the loops below scan the
            // project tracks again and check Selected themselves.
            List<TrackEvent> events = GetSelectedEvents(vegas);
            if (events == null || events.Count == 0)
            {
                MessageBox.Show("Select an event.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            bool animatedParamFound = false;
            foreach (Track track in vegas.Project.Tracks)
            {
                if (!track.IsVideo()) continue;
                foreach (VideoEvent evt in track.Events)
                {
                    if (!evt.Selected) continue;
                    Timecode len = evt.Length;
                    double lenMs = len.ToMilliseconds();
                    foreach (Effect eff in evt.Effects)
                    {
                        if (eff.PlugIn == null) continue;
                        if (eff.PlugIn.IsOFX)
                        {
                            OFXEffect ofx = null;
                            try { ofx = eff.OFXEffect; if (ofx == null) continue; } catch { continue; }
                            foreach (OFXParameter par in ofx.Parameters)
                            {
                                if (!par.IsAnimated) continue;
                                // Treating the parameter as dynamic lets Keyframes be read without
                                // naming a concrete parameter class; a missing member throws at
                                // runtime, and the empty catch below skips that parameter.
                                dynamic dynamicPar = par;
                                try
                                {
                                    dynamic kfList = dynamicPar.Keyframes;
                                    if (kfList == null) continue;
                                    int count = kfList.Count;
                                    if (count < 2) continue;
                                    // With 4 keyframes on a 3000 ms event, step is 1000, so
                                    // keyframes land at 0, 1000, 2000 and the event length. The
                                    // last index takes len directly rather than step * z, so a
                                    // trip through milliseconds cannot leave it short of the end.
                                    double step = lenMs / (count - 1);
                                    for (int z = 0; z < count; z++)
                                    {
                                        kfList[z].Time = (z == count - 1) ? len : Timecode.FromMilliseconds(step * z);
                                    }
                                    animatedParamFound = true;
                                }
                                catch {}
                            }
                        }
                        else
                        {
                            try
                            {
                                // Non-OFX effects keep a single keyframe list on the effect, moved
                                // through Position instead of Time.
                                Keyframes kfs = eff.Keyframes;
                                if (kfs == null) continue;
                                int count = kfs.Count;
                                if (count < 2) continue;
                                double step = lenMs / (count - 1);
                                for (int z = 0; z < count; z++)
                                {
                                    kfs[z].Position = (z == count - 1) ? len : Timecode.FromMilliseconds(step * z);
                                }
                                animatedParamFound = true;
                            }
                            catch { }
                        }
                    }
                }
            }

            // The flag is set only after a list with at least two keyframes has been respaced, so
            // parameters with fewer keyframes still end in this message.
            if (!animatedParamFound)
            {
                MessageBox.Show("No valid animated parameters (OFX or DXT) found.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void LoopKeyframes(Vegas OFXKeysLoop_vegas)
        {
            int? OFXKeysLoop_loops = PromptLoopCount("Loop Effects");
            // A null count ends the routine before any keyframe is touched.
            if (OFXKeysLoop_loops == null) return;
            int OFXKeysLoop_loopsValue = OFXKeysLoop_loops.Value;

            foreach (Track OFXKeysLoop_track in OFXKeysLoop_vegas.Project.Tracks)
            {
                if (!OFXKeysLoop_track.IsVideo()) continue;
                foreach (VideoEvent OFXKeysLoop_evt in OFXKeysLoop_track.Events)
                {
                    if (!OFXKeysLoop_evt.Selected) continue;
                    double OFXKeysLoop_lenMs = OFXKeysLoop_evt.Length.ToMilliseconds();
                    foreach (Effect OFXKeysLoop_eff in OFXKeysLoop_evt.Effects)
                    {
                        if (OFXKeysLoop_eff.PlugIn == null) continue;
                        if (!OFXKeysLoop_eff.PlugIn.IsOFX)
                        {
                            LoopDxtKeyframes(OFXKeysLoop_eff, OFXKeysLoop_loopsValue, OFXKeysLoop_lenMs, OFXKeysLoop_evt.Length);
                            continue;
                        }
                        OFXEffect OFXKeysLoop_ofx;
                        try { OFXKeysLoop_ofx = OFXKeysLoop_eff.OFXEffect; } catch { continue; }
                        if (OFXKeysLoop_ofx == null) continue;
                        foreach (OFXParameter OFXKeysLoop_par in OFXKeysLoop_ofx.Parameters)
                        {
                            if (!OFXKeysLoop_par.IsAnimated) continue;
                            string OFXKeysLoop_parType = OFXKeysLoop_par.ParameterType.ToString();
                            // These parameter types are matched by their enum names and skipped.
                            if (OFXKeysLoop_parType == "Page" || OFXKeysLoop_parType == "PushButton" || OFXKeysLoop_parType == "Group") continue;
                            BuildAlternatingKeyframes(OFXKeysLoop_par, OFXKeysLoop_loopsValue, OFXKeysLoop_lenMs, ref _dummyFound);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Strips the effect's keyframes down to the first and last, then adds loops * 2 - 1 new
        /// ones, for loops * 2 + 1 in total. With loops 2 and 4000 ms, interval is 1000: new
        /// keyframes go to the event end, 3000 and 2000, and the original last moves to 1000, while
        /// the first stays where it was. Any exception is swallowed, keeping whatever edits were
        /// already made.
        /// </summary>
        internal static void LoopDxtKeyframes(Effect eff, int loops, double lenMs, Timecode eventLength)
        {
            try
            {
                if (eff.Keyframes.Count < 2) return;

                Keyframe first = eff.Keyframes[0];
                Keyframe last = eff.Keyframes[eff.Keyframes.Count - 1];

                // remove internal keyframes except first and last
                for (int i = eff.Keyframes.Count - 2; i > 0; i--)
                {
                    // Removing from the highest index downward keeps lower indices valid, and the
                    // first and last keyframes are never removed.
                    eff.Keyframes.RemoveAt(i);
                }

                // Offsets one Timecode unit inside the first and last positions; even k gets the
                // value near the first, odd k the value near the last.
                Timecode minDuration = new Timecode(1d);
                Timecode amplitude = first.Position + minDuration;
                Timecode negativeAmplitude = last.Position - minDuration;

                int totalKfs = loops * 2 + 1;
                double interval = lenMs / (totalKfs - 1);

                // add intermediate keyframes adding then setting positions and phases
                for (int k = totalKfs - 1; k >= 2; k--)
                {

                    Timecode targetPos = k == (totalKfs - 1) ? eventLength : Timecode.FromMilliseconds(interval * k);
                    Timecode targetPhase = (k % 2 == 0) ? amplitude : negativeAmplitude;
                    // Clamp so the phase stays between the first and last keyframe positions
                    if (targetPhase >= last.Position) targetPhase = first.Position;
                    // The two checks run in order, so a value pushed to the first position by the
                    // first check can then be pushed to the last by the second.
                    if (targetPhase <= first.Position) targetPhase = last.Position;
                    Keyframe newKf = new Keyframe(targetPhase);
                    eff.Keyframes.Add(newKf);
                    // Each keyframe is built from targetPhase, and Position is set only once it is
                    // in the list.
                    newKf.Position = targetPos;
                }

                // original last keyframe takes the first interval slot
                Timecode tcLast = Timecode.FromMilliseconds(interval * 1);
                // This moves the original last keyframe off the end, where a new keyframe has
                // already been placed at eventLength.
                last.Position = tcLast;
            }
            catch { }
        }
    }
}
