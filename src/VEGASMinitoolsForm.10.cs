using System;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using System.Collections.Generic;
using Microsoft.CSharp.RuntimeBinder;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        private void DistributeOfxKeyframes(Vegas OFXKeysDistribute_vegas)
        {
            List<TrackEvent> OFXKeysDistribute_events = GetSelectedEvents(OFXKeysDistribute_vegas);
            if (OFXKeysDistribute_events == null || OFXKeysDistribute_events.Count == 0)
            {
                MessageBox.Show("Select an event.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Stays false unless at least one parameter or effect actually had its keyframes
            // respaced, which decides whether the info message is shown.
            bool OFXKeysDistribute_animatedParamFound = false;
            foreach (Track OFXKeysDistribute_track in OFXKeysDistribute_vegas.Project.Tracks)
            {
                if (!OFXKeysDistribute_track.IsVideo()) continue;
                foreach (VideoEvent OFXKeysDistribute_evt in OFXKeysDistribute_track.Events)
                {
                    if (!OFXKeysDistribute_evt.Selected) continue;
                    Timecode OFXKeysDistribute_len = OFXKeysDistribute_evt.Length;
                    double OFXKeysDistribute_lenMs = OFXKeysDistribute_len.ToMilliseconds();
                    foreach (Effect OFXKeysDistribute_eff in OFXKeysDistribute_evt.Effects)
                    {
                        if (OFXKeysDistribute_eff.PlugIn == null) continue;
                        if (OFXKeysDistribute_eff.PlugIn.IsOFX)
                        {
                            OFXEffect OFXKeysDistribute_ofx = null;
                            // Reading the OFX wrapper can fail or return null; either way this
                            // effect is skipped and the rest are still processed.
                            try { OFXKeysDistribute_ofx = OFXKeysDistribute_eff.OFXEffect; if (OFXKeysDistribute_ofx == null) continue; } catch { continue; }
                            foreach (OFXParameter OFXKeysDistribute_par in OFXKeysDistribute_ofx.Parameters)
                            {
                                if (!OFXKeysDistribute_par.IsAnimated) continue;
                                // Keyframes is read through dynamic binding; a parameter without a
                                // usable keyframe list throws and is skipped by the empty catch
                                // below.
                                dynamic OFXKeysDistribute_kfs = OFXKeysDistribute_par;
                                try
                                {
                                    dynamic OFXKeysDistribute_kfList = OFXKeysDistribute_kfs.Keyframes;
                                    if (OFXKeysDistribute_kfList == null) continue;
                                    int OFXKeysDistribute_count = OFXKeysDistribute_kfList.Count;
                                    // With one keyframe the step would divide by zero, and with
                                    // none there is nothing to spread.
                                    if (OFXKeysDistribute_count < 2) continue;
                                    // Spacing is length divided by count minus one, so the first
                                    // keyframe lands at zero; 5 keyframes on a 2000 ms event sit
                                    // 500 ms apart.
                                    double OFXKeysDistribute_step = OFXKeysDistribute_lenMs / (OFXKeysDistribute_count - 1);
                                    for (int OFXKeysDistribute_z = 0; OFXKeysDistribute_z < OFXKeysDistribute_count; OFXKeysDistribute_z++)
                                    {
                                        // The last keyframe gets the event length directly rather
                                        // than a computed millisecond value, so rounding cannot
                                        // move it off the event's end.
                                        OFXKeysDistribute_kfList[OFXKeysDistribute_z].Time = (OFXKeysDistribute_z == OFXKeysDistribute_count - 1) ? OFXKeysDistribute_len : Timecode.FromMilliseconds(OFXKeysDistribute_step * OFXKeysDistribute_z);
                                    }
                                    OFXKeysDistribute_animatedParamFound = true;
                                }
                                catch {}
                            }
                        }
                        else
                        {
                            try
                            {
                                Keyframes OFXKeysDistribute_kfs = OFXKeysDistribute_eff.Keyframes;
                                if (OFXKeysDistribute_kfs == null) continue;
                                int OFXKeysDistribute_count = OFXKeysDistribute_kfs.Count;
                                if (OFXKeysDistribute_count < 2) continue;
                                double OFXKeysDistribute_step = OFXKeysDistribute_lenMs / (OFXKeysDistribute_count - 1);
                                for (int OFXKeysDistribute_z = 0; OFXKeysDistribute_z < OFXKeysDistribute_count; OFXKeysDistribute_z++)
                                {
                                    OFXKeysDistribute_kfs[OFXKeysDistribute_z].Position = (OFXKeysDistribute_z == OFXKeysDistribute_count - 1) ? OFXKeysDistribute_len : Timecode.FromMilliseconds(OFXKeysDistribute_step * OFXKeysDistribute_z);
                                }
                                OFXKeysDistribute_animatedParamFound = true;
                            }
                            catch { }
                        }
                    }
                }
            }

            if (!OFXKeysDistribute_animatedParamFound)
            {
                MessageBox.Show("No valid animated parameters (OFX or DXT) found.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void LoopKeyframes(Vegas OFXKeysLoop_vegas)
        {
            // A null result means the prompt produced no count, and nothing is changed.
            int? OFXKeysLoop_loops = PromptLoopCount("Loop Effects");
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
                            // Non-OFX effects take the Keyframes-collection path; the event length
                            // is passed so the final keyframe can be placed exactly at the end.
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
                            // These parameter types are skipped before any keyframes are rebuilt.
                            if (OFXKeysLoop_parType == "Page" || OFXKeysLoop_parType == "PushButton" || OFXKeysLoop_parType == "Group") continue;
                            BuildAlternatingKeyframes(OFXKeysLoop_par, OFXKeysLoop_loopsValue, OFXKeysLoop_lenMs, ref _dummyFound);
                        }
                    }
                }
            }
        }
        internal static void LoopDxtKeyframes(Effect OFXKeysLoop_HandleDXTLoop_eff, int OFXKeysLoop_HandleDXTLoop_loops, double OFXKeysLoop_HandleDXTLoop_lenMs, Timecode OFXKeysLoop_HandleDXTLoop_eventLength)
        {
            try
            {
                // With fewer than two keyframes there is no first and last pair to build the
                // pattern from, so the effect is left unchanged.
                if (OFXKeysLoop_HandleDXTLoop_eff.Keyframes.Count < 2) return;

                Keyframe OFXKeysLoop_HandleDXTLoop_first = OFXKeysLoop_HandleDXTLoop_eff.Keyframes[0];
                Keyframe OFXKeysLoop_HandleDXTLoop_last = OFXKeysLoop_HandleDXTLoop_eff.Keyframes[OFXKeysLoop_HandleDXTLoop_eff.Keyframes.Count - 1];

                // remove internal keyframes except first and last
                for (int OFXKeysLoop_HandleDXTLoop_i = OFXKeysLoop_HandleDXTLoop_eff.Keyframes.Count - 2; OFXKeysLoop_HandleDXTLoop_i > 0; OFXKeysLoop_HandleDXTLoop_i--)
                {
                    OFXKeysLoop_HandleDXTLoop_eff.Keyframes.RemoveAt(OFXKeysLoop_HandleDXTLoop_i);
                }

                // Both amplitudes sit one Timecode unit inside the original first and last
                // positions, so each new keyframe's position is a time strictly between the two
                // end keyframes.
                Timecode OFXKeysLoop_HandleDXTLoop_minDuration = new Timecode(1d);
                Timecode OFXKeysLoop_HandleDXTLoop_amplitude = OFXKeysLoop_HandleDXTLoop_first.Position + OFXKeysLoop_HandleDXTLoop_minDuration;
                Timecode OFXKeysLoop_HandleDXTLoop_negativeAmplitude = OFXKeysLoop_HandleDXTLoop_last.Position - OFXKeysLoop_HandleDXTLoop_minDuration;

                // Two keyframes per loop plus a closing one; for 3 loops that gives 7 keyframes
                // and 6 intervals, so a 6000 ms event gets one every 1000 ms.
                int OFXKeysLoop_HandleDXTLoop_totalKfs = OFXKeysLoop_HandleDXTLoop_loops * 2 + 1;
                double OFXKeysLoop_HandleDXTLoop_interval = OFXKeysLoop_HandleDXTLoop_lenMs / (OFXKeysLoop_HandleDXTLoop_totalKfs - 1);

                // add intermediate keyframes adding then setting positions and phases
                for (int OFXKeysLoop_HandleDXTLoop_k = OFXKeysLoop_HandleDXTLoop_totalKfs - 1; OFXKeysLoop_HandleDXTLoop_k >= 2; OFXKeysLoop_HandleDXTLoop_k--)
                {

                    Timecode OFXKeysLoop_HandleDXTLoop_targetPos = OFXKeysLoop_HandleDXTLoop_k == (OFXKeysLoop_HandleDXTLoop_totalKfs - 1) ? OFXKeysLoop_HandleDXTLoop_eventLength : Timecode.FromMilliseconds(OFXKeysLoop_HandleDXTLoop_interval * OFXKeysLoop_HandleDXTLoop_k);
                    // Even slots get the position near the first keyframe and odd slots the
                    // position near the last, which makes the back-and-forth pattern.
                    Timecode OFXKeysLoop_HandleDXTLoop_targetPhase = (OFXKeysLoop_HandleDXTLoop_k % 2 == 0) ? OFXKeysLoop_HandleDXTLoop_amplitude : OFXKeysLoop_HandleDXTLoop_negativeAmplitude;
                    // Clamp so the phase stays between the first and last keyframe positions
                    if (OFXKeysLoop_HandleDXTLoop_targetPhase >= OFXKeysLoop_HandleDXTLoop_last.Position) OFXKeysLoop_HandleDXTLoop_targetPhase = OFXKeysLoop_HandleDXTLoop_first.Position;
                    // If the first and last keyframes are one unit apart or less, the two checks
                    // swap the phase to the opposite end instead of the offset time.
                    if (OFXKeysLoop_HandleDXTLoop_targetPhase <= OFXKeysLoop_HandleDXTLoop_first.Position) OFXKeysLoop_HandleDXTLoop_targetPhase = OFXKeysLoop_HandleDXTLoop_last.Position;
                    // The keyframe is created at the phase time and only moved to its slot after
                    // it is added to the collection.
                    Keyframe OFXKeysLoop_HandleDXTLoop_newKf = new Keyframe(OFXKeysLoop_HandleDXTLoop_targetPhase);
                    OFXKeysLoop_HandleDXTLoop_eff.Keyframes.Add(OFXKeysLoop_HandleDXTLoop_newKf);
                    OFXKeysLoop_HandleDXTLoop_newKf.Position = OFXKeysLoop_HandleDXTLoop_targetPos;
                }

                // original last keyframe takes the first interval slot
                Timecode OFXKeysLoop_HandleDXTLoop_tcLast = Timecode.FromMilliseconds(OFXKeysLoop_HandleDXTLoop_interval * 1);
                // Moving the original last keyframe to the first interval makes the pattern start
                // with a first-to-last swing; with 3 loops over 6000 ms it lands at 1000 ms.
                OFXKeysLoop_HandleDXTLoop_last.Position = OFXKeysLoop_HandleDXTLoop_tcLast;
            }
            catch { }
        }
    }
}
