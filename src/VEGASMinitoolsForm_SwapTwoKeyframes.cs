/*
 * Swaps the times of the two keyframes on each effect of every selected video event. A selection
 * check comes first through GetSelectedEvents, but the events to swap are found by scanning every
 * video track of the project for selected events. OFX effects are handled one animated parameter
 * at a time, and other effects through the effect's own keyframe list; anything that fails to load
 * is skipped. A keyframe count other than two stops the whole run, and any swaps already made stay
 * in place.
 */
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        private void SwapTwoKeyframesOnEvent(Vegas SwapTwoKeyframesOnEvent_vegas)
        {
            var selectedEvents = GetSelectedEvents(SwapTwoKeyframesOnEvent_vegas);

            if (selectedEvents == null || selectedEvents.Count == 0)
            {
                MessageBox.Show("Select an event.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            foreach (Track track in SwapTwoKeyframesOnEvent_vegas.Project.Tracks)
            {
                if (!track.IsVideo()) continue;
                foreach (VideoEvent videoEvent in track.Events)
                {
                    if (!videoEvent.Selected) continue;
                    foreach (Effect effect in videoEvent.Effects)
                    {
                        if (effect.PlugIn == null) continue;
                        if (effect.PlugIn.IsOFX)
                        {
                            OFXEffect ofxEffect;
                            // An effect whose OFX data cannot be read is skipped silently, and so
                            // is a null result.
                            try { ofxEffect = effect.OFXEffect; } catch { continue; }
                            if (ofxEffect == null) continue;

                            foreach (OFXParameter dyn in ofxEffect.Parameters)
                            {
                                if (!dyn.IsAnimated) continue;
                                // Keyframes is read through dynamic, so a parameter type without
                                // that member throws at run time and the catch skips it.
                                dynamic ofxParam = dyn;
                                dynamic keyframes;
                                try { keyframes = ofxParam.Keyframes; } catch { continue; }
                                if (keyframes == null) continue;

                                if (keyframes.Count != 2)
                                {
                                    MessageBox.Show("Swap works ONLY when exactly 2 keyframes exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
return;
                                }

                                // Both times are saved before either is written. For example,
                                // keyframes at 1 s and 4 s end up at 4 s and 1 s, which swaps
                                // which value plays first.
                                Timecode firstKeyframeTime = keyframes[0].Time;
                                Timecode secondKeyframeTime = keyframes[1].Time;

                                keyframes[0].Time = secondKeyframeTime;
                                keyframes[1].Time = firstKeyframeTime;
                            }
                        }
                        else
                        {
                            Keyframes keyframes;
                            try { keyframes = effect.Keyframes; } catch { continue; }
                            if (keyframes == null) continue;

                            if (keyframes.Count != 2)
                            {
                                MessageBox.Show("Swap works ONLY when exactly 2 keyframes exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }

                            // Non-OFX keyframes use Position in place of Time, with the same
                            // save-then-write order.
                            Timecode firstKeyframePosition = keyframes[0].Position;
                            Timecode secondKeyframePosition = keyframes[1].Position;

                            keyframes[0].Position = secondKeyframePosition;
                            keyframes[1].Position = firstKeyframePosition;
                        }
                    }
                }
            }
        }
    }
}
