/*
 * Rewrites an OFX effect parameter's animation so that it swings back and forth between its first
 * two keyframe values a set number of times over a given length. The method reads the parameter's
 * type name and casts to the matching typed parameter. It then captures keyframes 0 and 1, clears
 * all keyframes and writes evenly spaced new ones that alternate between the two captured values.
 * The reference flag becomes true only when a supported parameter is rebuilt. It is never reset to
 * false here, so one flag can gather results over several calls.
 */
using System;
using ScriptPortal.Vegas;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using Cursor = System.Windows.Forms.Cursor;
using Font = System.Drawing.Font;
using System.Runtime.Versioning;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : System.Windows.Forms.UserControl
    {
        #region OFX keys loop

        /// <summary>
        /// Parameters with fewer than two keyframes, or of a type not handled below, are left as
        /// they were, and found is not touched.
        /// </summary>
        internal static void BuildAlternatingKeyframes(OFXParameter p, int loops, double lenMs, ref bool found)
        {
            // The name of the enum value picks the branch, and each branch casts to the typed
            // parameter class for that name.
            string type = p.ParameterType.ToString();
            // There is one key per half-swing plus a closing key, so loops of 3 gives 7 keys in
            // the order A B A B A B A, and the last key matches the first.
            int totalKf = loops * 2 + 1;
            // Keys are spread so that the last one lands exactly at lenMs. With lenMs 1200 and 7
            // keys, stepMs is 200, so keys fall at 0, 200, and so on up to 1200 ms.
            double stepMs = lenMs / (totalKf - 1);
            try
            {
                if (type == "Double")
                {
                    var pp = (OFXDoubleParameter)p;
                    if (pp.Keyframes.Count < 2) return;
                    // Both values are read in list order before clearing, because Clear discards
                    // them.
                    double valA = pp.Keyframes[0].Value;
                    double valB = pp.Keyframes[1].Value;
                    // Clearing first means no old keyframe survives between or beyond the new
                    // ones.
                    pp.Keyframes.Clear();
                    for (int k = 0; k < totalKf; k++)
                    {
                        Timecode t = Timecode.FromMilliseconds(stepMs * k);
                        // Even indices get the first value and odd indices get the second.
                        double val = (k % 2 == 0) ? valA : valB;
                        pp.SetValueAtTime(t, val);
                    }
                    // This is set only after every key is written, so an exception partway through
                    // leaves found unchanged and is swallowed by the empty catch.
                    found = true;
                }
                else if (type == "RGB")
                {
                    var pp = (OFXRGBParameter)p;
                    if (pp.Keyframes.Count < 2) return;
                    var valA = pp.Keyframes[0].Value;
                    var valB = pp.Keyframes[1].Value;
                    pp.Keyframes.Clear();
                    for (int k = 0; k < totalKf; k++)
                    {
                        Timecode t = Timecode.FromMilliseconds(stepMs * k);
                        pp.SetValueAtTime(t, (k % 2 == 0) ? valA : valB);
                    }
                    found = true;
                }
                else if (type == "RGBA")
                {
                    var pp = (OFXRGBAParameter)p;
                    if (pp.Keyframes.Count < 2) return;
                    var valA = pp.Keyframes[0].Value;
                    var valB = pp.Keyframes[1].Value;
                    pp.Keyframes.Clear();
                    for (int k = 0; k < totalKf; k++)
                    {
                        Timecode t = Timecode.FromMilliseconds(stepMs * k);
                        pp.SetValueAtTime(t, (k % 2 == 0) ? valA : valB);
                    }
                    found = true;
                }
                else if (type == "Integer")
                {
                    var pp = (OFXIntegerParameter)p;
                    if (pp.Keyframes.Count < 2) return;
                    int valA = pp.Keyframes[0].Value;
                    int valB = pp.Keyframes[1].Value;
                    pp.Keyframes.Clear();
                    for (int k = 0; k < totalKf; k++)
                    {
                        Timecode t = Timecode.FromMilliseconds(stepMs * k);
                        int val = (k % 2 == 0) ? valA : valB;
                        pp.SetValueAtTime(t, val);
                    }
                    found = true;
                }
                else if (type == "Double2D")
                {
                    var pp = (OFXDouble2DParameter)p;
                    if (pp.Keyframes.Count < 2) return;
                    var valA = pp.Keyframes[0].Value;
                    var valB = pp.Keyframes[1].Value;
                    pp.Keyframes.Clear();
                    for (int k = 0; k < totalKf; k++)
                    {
                        Timecode t = Timecode.FromMilliseconds(stepMs * k);
                        pp.SetValueAtTime(t, (k % 2 == 0) ? valA : valB);
                    }
                    found = true;
                }
                else if (type == "Double3D")
                {
                    var pp = (OFXDouble3DParameter)p;
                    if (pp.Keyframes.Count < 2) return;
                    var valA = pp.Keyframes[0].Value;
                    var valB = pp.Keyframes[1].Value;
                    pp.Keyframes.Clear();
                    for (int k = 0; k < totalKf; k++)
                    {
                        Timecode t = Timecode.FromMilliseconds(stepMs * k);
                        pp.SetValueAtTime(t, (k % 2 == 0) ? valA : valB);
                    }
                    found = true;
                }
                else if (type == "Boolean")
                {
                    var pp = (OFXBooleanParameter)p;
                    if (pp.Keyframes.Count < 2) return;
                    var valA = pp.Keyframes[0].Value;
                    var valB = pp.Keyframes[1].Value;
                    pp.Keyframes.Clear();
                    for (int k = 0; k < totalKf; k++)
                    {
                        Timecode t = Timecode.FromMilliseconds(stepMs * k);
                        // Booleans alternate the same way, flipping state at every step.
                        pp.SetValueAtTime(t, (k % 2 == 0) ? valA : valB);
                    }
                    found = true;
                }
            }
            catch { }
        }
        #endregion
    }
}
