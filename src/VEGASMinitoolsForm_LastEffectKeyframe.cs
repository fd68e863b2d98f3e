/*
 * For each selected event on the project's video tracks, moves the last keyframe of its effects,
 * and of each animated OFX parameter, to the event's length. GetSelectedEvents is used only to
 * refuse when nothing is selected; the loops then walk tracks, events and effects and check
 * Selected on each event. Non-OFX effects have their effect-level last keyframe moved by Position.
 * OFX effects are handled parameter by parameter, with Time.
 */
using ScriptPortal.Vegas;
using System;
using System.Windows.Forms;

namespace VEGASMinitools {
	public partial class VEGASMinitoolsForm : UserControl {
		private void MoveLastKeyframesToEventEnd(Vegas SetLastKeyOFX_vegas) {
			// The returned list only gates the run; its entries are not iterated below.
			var events = this.GetSelectedEvents(SetLastKeyOFX_vegas);

			if (events == null || events.Count == 0) {
				MessageBox.Show("No Event Selected.", "Oops!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			foreach (Track track in SetLastKeyOFX_vegas.Project.Tracks) {
				// Skipping non-video tracks keeps the VideoEvent cast in the next loop from
				// meeting audio events.
				if (!track.IsVideo()) continue;

				foreach (VideoEvent even in track.Events) {
					if (!even.Selected) continue;

					foreach (Effect effect in even.Effects) {
						if (effect.PlugIn == null) continue;
						if (!effect.PlugIn.IsOFX) {
							try {
								// A single keyframe is left alone. With keyframes at 0 s and 2 s
								// on an event 5 s long, the second moves to 5 s.
								if (effect.Keyframes != null && effect.Keyframes.Count > 1) {
									effect.Keyframes[effect.Keyframes.Count - 1].Position = even.Length;
								}
							} catch {
							}
							// Any exception while moving is swallowed, so the remaining effects
							// are still processed. Non-OFX effects never reach the OFX branch.
							continue;
						}

						OFXEffect ofx = null;
						// Reading OFXEffect can throw; such effects are skipped rather than
						// stopping the loop.
						try {
							ofx = effect.OFXEffect;
						} catch {
							continue;
						}
						if (ofx == null) continue;

						foreach (OFXParameter ofxparam in ofx.Parameters) {
							// Parameters named Presets or labelled Preset, and Page, Group and
							// PushButton types, are skipped before the animation check.
							if (ofxparam.Name == "Presets" || ofxparam.Label == "Preset" || ofxparam.ParameterType.ToString() == "Page" || ofxparam.ParameterType.ToString() == "Group" || ofxparam.ParameterType.ToString() == "PushButton") continue;

							// Only animated parameters are touched.
							if (ofxparam.IsAnimated) {
								// Dispatches on the type's string form. Each case looks the
								// parameter up by name to get its typed form, then moves the last
								// keyframe when more than one exists. Types not listed are
								// ignored.
								switch (ofxparam.ParameterType.ToString()) { // OFX Effect
									case "RGB": OFXRGBParameter ofxrgbprop = (OFXRGBParameter)ofx[ofxparam.Name]; if (ofxrgbprop.Keyframes.Count > 1) ofxrgbprop.Keyframes[ofxrgbprop.Keyframes.Count - 1].Time = even.Length;
										break;
									case "RGBA": OFXRGBAParameter ofxrgbaprop = (OFXRGBAParameter)ofx[ofxparam.Name]; if (ofxrgbaprop.Keyframes.Count > 1) ofxrgbaprop.Keyframes[ofxrgbaprop.Keyframes.Count - 1].Time = even.Length;
										break;
									case "Double": OFXDoubleParameter ofxDoubleProp = (OFXDoubleParameter)ofx[ofxparam.Name]; if (ofxDoubleProp.Keyframes.Count > 1) ofxDoubleProp.Keyframes[ofxDoubleProp.Keyframes.Count - 1].Time = even.Length;
										break;
									case "Double2D": OFXDouble2DParameter ofxDouble2DProp = (OFXDouble2DParameter)ofx[ofxparam.Name]; if (ofxDouble2DProp.Keyframes.Count > 1) ofxDouble2DProp.Keyframes[ofxDouble2DProp.Keyframes.Count - 1].Time = even.Length;
										break;
									case "Double3D": OFXDouble3DParameter ofxDouble3DProp = (OFXDouble3DParameter)ofx[ofxparam.Name]; if (ofxDouble3DProp.Keyframes.Count > 1) ofxDouble3DProp.Keyframes[ofxDouble3DProp.Keyframes.Count - 1].Time = even.Length;
										break;
									case "Integer": OFXIntegerParameter ofxIntegerProp = (OFXIntegerParameter)ofx[ofxparam.Name]; if (ofxIntegerProp.Keyframes.Count > 1) ofxIntegerProp.Keyframes[ofxIntegerProp.Keyframes.Count - 1].Time = even.Length;
										break;
									case "Integer2D": OFXInteger2DParameter ofxInteger2DProp = (OFXInteger2DParameter)ofx[ofxparam.Name]; if (ofxInteger2DProp.Keyframes.Count > 1) ofxInteger2DProp.Keyframes[ofxInteger2DProp.Keyframes.Count - 1].Time = even.Length;
										break;
									case "Integer3D": OFXInteger3DParameter ofxInteger3DProp = (OFXInteger3DParameter)ofx[ofxparam.Name]; if (ofxInteger3DProp.Keyframes.Count > 1) ofxInteger3DProp.Keyframes[ofxInteger3DProp.Keyframes.Count - 1].Time = even.Length;
										break;
									case "Choice": OFXChoiceParameter ofxChoiceProp = (OFXChoiceParameter)ofx[ofxparam.Name]; if (ofxChoiceProp.Keyframes.Count > 1) ofxChoiceProp.Keyframes[ofxChoiceProp.Keyframes.Count - 1].Time = even.Length;
										break;
									case "Boolean": OFXBooleanParameter ofxBooleanProp = (OFXBooleanParameter)ofx[ofxparam.Name]; if (ofxBooleanProp.Keyframes.Count > 1) ofxBooleanProp.Keyframes[ofxBooleanProp.Keyframes.Count - 1].Time = even.Length;
										break;
									case "String": OFXStringParameter ofxStringProp = (OFXStringParameter)ofx[ofxparam.Name]; if (ofxStringProp.Keyframes.Count > 1) ofxStringProp.Keyframes[ofxStringProp.Keyframes.Count - 1].Time = even.Length;
										break;
									// Custom parameters follow the same more-than-one rule as
									// every other case.
									case "Custom": OFXCustomParameter ofxCustomProp = (OFXCustomParameter)ofx[ofxparam.Name]; if (ofxCustomProp.Keyframes.Count > 1) ofxCustomProp.Keyframes[ofxCustomProp.Keyframes.Count - 1].Time = even.Length;
										break;
								}
							}
						}
					}
				}
			}
		}
	}
}
