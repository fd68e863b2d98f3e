/*
 * Hosts the Minitools form inside a VEGAS dockable panel that opens floating at 640 by 480 pixels.
 * The form is built when the panel loads and is stretched to fill it.
 */
using ScriptPortal.Vegas;
using System;
using System.Drawing;
using System.Windows.Forms;


namespace VEGASMinitools
{
    public class MiniToolsDock : DockableControl
    {
        private VEGASMinitoolsForm form = null;
        public Vegas vegas = null;

        /// <summary>
        /// The base key must match the name the menu command passes to FindDockView and
        /// ActivateDockView.
        /// </summary>
        public MiniToolsDock(Vegas vegasInstance)
        : base("MiniToolsInternal")
        {
            vegas = vegasInstance;
            DisplayName = "VEGAS Minitools"; // This will appear in the title bar of the dockable window
        }

        public override DockWindowStyle DefaultDockWindowStyle
        {
            get { return DockWindowStyle.Floating; }
        }

        public override System.Drawing.Size DefaultFloatingSize
        {
            get { return new Size(640, 480); }
        }

        /// <summary>
        /// The form gets the same Vegas instance passed to this dock.
        /// </summary>
        protected override void OnLoad(EventArgs args)
        {
            form = new VEGASMinitoolsForm(vegas);
            form.Dock = DockStyle.Fill;
            Controls.Add(form);
        }

        protected override void OnClosed(EventArgs args)
        {
            base.OnClosed(args);
        }
    }
}
