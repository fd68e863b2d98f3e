/*
 * Restyles the control tree into a dark palette and adds extra tool buttons to the form.
 * ApplyDarkThemeToControls walks a control collection recursively and picks colors by control
 * type. AddMissingButtons attaches click handlers to two existing buttons, then places a title
 * label and a column of buttons at fixed coordinates, each bound to a handler. The handlers wrap
 * VEGAS edits in an UndoBlock and refresh the UI. The new buttons get their own gray popup look,
 * so they turn dark only if the theme pass runs over this.Controls after they are added.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using System.Collections.Generic;

namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : UserControl
    {
        // Apply dark theme to controls including dynamically added ones
        private void ApplyDarkThemeToControls(Control.ControlCollection controls)
        {
            // The else-if chain checks each control's type in order, and the first match decides
            // its styling.
            foreach (Control control in controls)
            {
                if (control is Button button)
                {
                    button.BackColor = Color.FromArgb(60, 60, 60);
                    button.ForeColor = Color.FromArgb(220, 220, 220);
                    // FlatAppearance colors only take effect while FlatStyle is Flat, so the style
                    // is set before the border and hover colors.
                    button.FlatStyle = FlatStyle.Flat;
                    button.FlatAppearance.BorderColor = Color.FromArgb(80, 80, 80);
                    button.FlatAppearance.BorderSize = 1;
                    // Hovering lightens the button from 60 to 80 gray, and pressing darkens it to
                    // 50.
                    button.FlatAppearance.MouseOverBackColor = Color.FromArgb(80, 80, 80);
                    button.FlatAppearance.MouseDownBackColor = Color.FromArgb(50, 50, 50);
                }
                else if (control is Label label)
                {
                    label.ForeColor = Color.FromArgb(220, 220, 220);
                }
                else if (control is TextBox textBox)
                {
                    // Input fields use 30 gray, darker than the 45 gray used for containers, so
                    // they stand out against the panel behind them.
                    textBox.BackColor = Color.FromArgb(30, 30, 30);
                    textBox.ForeColor = Color.FromArgb(220, 220, 220);
                    textBox.BorderStyle = BorderStyle.FixedSingle;
                }
                else if (control is ComboBox comboBox)
                {
                    comboBox.BackColor = Color.FromArgb(30, 30, 30);
                    comboBox.ForeColor = Color.FromArgb(220, 220, 220);
                    comboBox.FlatStyle = FlatStyle.Flat;
                }
                else if (control is CheckBox checkBox)
                {
                    checkBox.ForeColor = Color.FromArgb(220, 220, 220);
                }
                else if (control is NumericUpDown numericUpDown)
                {
                    numericUpDown.BackColor = Color.FromArgb(30, 30, 30);
                    numericUpDown.ForeColor = Color.FromArgb(220, 220, 220);
                }
                else if (control is GroupBox groupBox)
                {
                    groupBox.ForeColor = Color.FromArgb(220, 220, 220);
                    // Recurses so controls nested inside the group box get the same treatment as
                    // top-level ones.
                    ApplyDarkThemeToControls(groupBox.Controls);
                }
                else if (control is Panel panel && !(control is TabPage))
                {
                    // TabPage derives from Panel, so the Panel branch excludes it; without that,
                    // tab pages would skip the ForeColor set in the TabPage branch.
                    panel.BackColor = Color.FromArgb(45, 45, 45);
                    ApplyDarkThemeToControls(panel.Controls);
                }
                else if (control is TabControl tabControl)
                {
                    tabControl.BackColor = Color.FromArgb(45, 45, 45);
                    // A TabControl's children are its TabPages, and the TabPage branch then styles
                    // and recurses into each of them.
                    ApplyDarkThemeToControls(tabControl.Controls);
                }
                else if (control is TabPage tabPage)
                {
                    tabPage.BackColor = Color.FromArgb(45, 45, 45);
                    tabPage.ForeColor = Color.FromArgb(220, 220, 220);
                    ApplyDarkThemeToControls(tabPage.Controls);
                }
                else 
                {
                    // Any control type not matched above gets the default background and text
                    // colors, and the walk descends into its children only when it has some.
                    control.BackColor = Color.FromArgb(45, 45, 45);
                    control.ForeColor = Color.FromArgb(220, 220, 220);
                    if (control.HasChildren)
                    {
                        ApplyDarkThemeToControls(control.Controls);
                    }
                }
            }
        }

        #region Missing Event Handlers
        // Group overlapping events functionality
        private void grpOvrEvents_Click(object sender, EventArgs e)
        {
            // The using block groups every change made by GroupOverlappingEvents into one undo
            // entry named "Group Overlapped Events", and it closes that entry even if the call
            // throws.
            using (new UndoBlock("Group Overlapped Events"))
            {
                GroupOverlappingEvents(vegas);
                vegas.UpdateUI();
            }
        }
        #endregion

        // Hook up click handlers for missing buttons
        private void AddMissingButtons()
        {
            // The null checks skip wiring when a designer field is unset. Each call to this method
            // adds another subscription and another set of controls, so it must run only once.
            if (detectLoops != null)
                detectLoops.Click += new EventHandler(detectLoops_Click);
                
            if (grpOvrEvents != null)
                grpOvrEvents.Click += new EventHandler(grpOvrEvents_Click);
                
            // Create additional buttons for new tools
            int yPos = 2626;
            // With stepY = 28 + 6 = 34, the title sits at y 2626 and the first button at 2651.
            // Button i (counting from zero) sits at 2651 + 34 × i, so the eighteenth button sits
            // at 3229.
            int buttonHeight = 28;
            int buttonWidth = 200;
            int spacing = 6;
            int stepY = buttonHeight + spacing;
            
            // Add a new tools section title
            Label lblNewTools = new Label();
            lblNewTools.AutoSize = true;
            lblNewTools.BackColor = Color.Transparent;
            lblNewTools.FlatStyle = FlatStyle.Popup;
            lblNewTools.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblNewTools.ForeColor = Color.Silver;
            lblNewTools.Location = new Point(62, yPos);
            lblNewTools.Name = "lblNewTools";
            lblNewTools.Size = new Size(100, 15);
            lblNewTools.Text = "Additional Tools";
            this.Controls.Add(lblNewTools);
            
            // Leaves 25 pixels below the title label before the first button.
            yPos += 25;
            
            // Add buttons for new functionality
            var toolButtons = new List<Tuple<string, EventHandler>>
            {
                Tuple.Create("Close Gaps (Grouped)", new EventHandler(closeGroupGaps_Click)),
                Tuple.Create("Toggle Selection", new EventHandler(selectDeselect_Click)),
                Tuple.Create("Select Below Track Events", new EventHandler(selectBelowTrackEvents_Click)),
                Tuple.Create("Select Above Track Events", new EventHandler(selectAboveTrackEvents_Click)),
                Tuple.Create("Change Event Duration", new EventHandler(changeEventLength_Click)),
                Tuple.Create("Add Markers Within Regions", new EventHandler(addMarkersWithinRegions_Click)),
                Tuple.Create("Add Overlay Transition", new EventHandler(addOverlayTransition_Click)),
                Tuple.Create("Remove Extra Splits", new EventHandler(removeExtraSplits_Click)),
                Tuple.Create("Bypass Audio Effects", new EventHandler(bypassAudioFX_Click)),
                Tuple.Create("Remove Audio Effects", new EventHandler(removeAudioFX_Click)),
                Tuple.Create("Sort Portrait Events", new EventHandler(sortPortraitEvents_Click)),
                Tuple.Create("Mute Hidden Events", new EventHandler(muteHiddenEvents_Click)),
                Tuple.Create("Copy Nearest Event", new EventHandler(copyNearestEvent_Click)),
                Tuple.Create("Create Text at Markers", new EventHandler(textAtMark_Click)),
                Tuple.Create("Create Regions on Timecodes", new EventHandler(delegate(object s, EventArgs ev) 
                    { 
                        // Each inline handler follows the same pattern as grpOvrEvents_Click: it
                        // runs one edit inside a named undo block and calls UpdateUI before the
                        // block closes.
                        using (new UndoBlock("Regions on Timecodes")) 
                        { 
                            RegionsOnTimecodes(vegas);
                            vegas.UpdateUI();
                        } 
                    })),
                Tuple.Create("Shrink Event Length", new EventHandler(delegate(object s, EventArgs ev) 
                    { 
                        using (new UndoBlock("Shrink Event Length")) 
                        { 
                            ShrinkEventLength(vegas);
                            vegas.UpdateUI();
                        } 
                    })),
                Tuple.Create("Stretch Event Length", new EventHandler(delegate(object s, EventArgs ev) 
                    { 
                        using (new UndoBlock("Stretch Event Length")) 
                        { 
                            StretchEventLength(vegas);
                            vegas.UpdateUI();
                        } 
                    })),
                Tuple.Create("Subtitle Effect", new EventHandler(delegate(object s, EventArgs ev) 
                    { 
                        using (new UndoBlock("Subtitle Effect")) 
                        { 
                            SubEffect(vegas);
                            vegas.UpdateUI();
                        } 
                    })),
            };
            
            // Item1 becomes the button caption and Item2 its Click handler, and the list order
            // sets the top-to-bottom order on screen.
            foreach (var toolButton in toolButtons)
            {
                Button btn = new Button();
                // With AutoSize on, a caption wider than 200 pixels can make the button larger
                // than the Size set below. The vertical step still uses the fixed 28-pixel height.
                btn.AutoSize = true;
                btn.BackColor = System.Drawing.Color.Gray;
                btn.FlatStyle = FlatStyle.Popup;
                btn.Font = new Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
                btn.ForeColor = System.Drawing.Color.Black;
                btn.Location = new Point(14, yPos);
                btn.Size = new Size(buttonWidth, buttonHeight);
                btn.Text = toolButton.Item1;
                btn.Click += toolButton.Item2;
                this.Controls.Add(btn);
                yPos += stepY;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed disposal releases the designer's components container; base.Dispose
            // then finishes the UserControl teardown in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
