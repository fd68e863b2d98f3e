/*
 * Two actions on the video events from GetSelectedVideoEvents: one flips the bypass flag of every
 * effect on each event, and the other empties each event's effect list. Each action wraps its loop
 * in a single UndoBlock, so the whole batch of changes is undone as one step.
 */
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        private void BypassVideoEffects(Vegas BypassVideoEffects_vegas)
        {
            VideoEvent[] BypassVideoEffects_selectedEvents = GetSelectedVideoEvents(BypassVideoEffects_vegas);

            using (new UndoBlock(BypassVideoEffects_vegas.Project, "Remove Video Effects"))
            {
                foreach (VideoEvent videoEvent in BypassVideoEffects_selectedEvents)
                {
                    ToggleEventEffectBypass(videoEvent);
                }
            }
        }

        internal static void ToggleEventEffectBypass(VideoEvent videoEvent)
        {
            foreach (Effect effect in videoEvent.Effects)
            {
                // This flips the flag rather than setting it, so mixed states stay mixed: effects
                // that are [bypassed, active] become [active, bypassed].
                effect.Bypass = !effect.Bypass;
            }
        }

        private void RemoveVideoEffects(Vegas RemoveVideoEffects_vegas)
        {
            VideoEvent[] RemoveVideoEffects_selectedEvents = GetSelectedVideoEvents(RemoveVideoEffects_vegas);

            using (new UndoBlock(RemoveVideoEffects_vegas.Project, "Remove Video Effects"))
            {
                foreach (VideoEvent videoEvent in RemoveVideoEffects_selectedEvents)
                {
                    ClearEventEffects(videoEvent);
                }
            }
        }

        internal static void ClearEventEffects(VideoEvent videoEvent)
        {
            videoEvent.Effects.Clear();
        }
    }
}
