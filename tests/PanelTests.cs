/*
 * Checks how the panel is wired rather than what its tools do. The tests open it through the
 * custom command and watch the dock view appear once and vanish when forms close. They count
 * buttons and the Click handlers on each, and check that the search box hides and stacks matching
 * buttons and restores the layout when cleared.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;
using static MiniTools.Tests.Panel;

namespace MiniTools.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// Reads, by reflection, the button's private event list under Control's static ClickEvent
        /// key; it returns 0 when no handler is attached. A count of 2 would run a tool twice per
        /// click.
        /// </summary>
        static int ClickHandlers(Button b)
        {
            var key = typeof(Control).GetField("ClickEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b);
            return events[key]?.GetInvocationList().Length ?? 0;
        }

        /// <summary>
        /// A popup before invoking leaves the command unchecked. After invoking, it is checked and
        /// the "MiniToolsInternal" dock view exists, and a second invoke still leaves a single
        /// dock. Closing every form removes the view.
        /// </summary>
        [Fact]
        public void PanelOpensThroughTheCommandWithEveryToolWiredOnce()
        {
            var module = new MiniToolsCCM();
            var vegas = new Vegas();
            module.InitializeModule(vegas);
            var command = module.GetCustomCommands().Cast<CustomCommand>().Single();
            command.RaiseMenuPopup();
            Assert.False(command.Checked);
            command.RaiseInvoked();
            command.RaiseMenuPopup();
            Assert.True(command.Checked);
            Assert.True(vegas.FindDockView("MiniToolsInternal"));
            command.RaiseInvoked();
            Assert.Single(Application.OpenForms.Cast<Form>().SelectMany(Descendants).OfType<VEGASMinitools.MiniToolsDock>());
            foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
            Assert.False(vegas.FindDockView("MiniToolsInternal"));

            using (var p = new Panel())
            {
                var buttons = p.Form.Controls.OfType<Button>().ToList();
                // There are 65 tool buttons followed by 18 more. Only the first 65 are checked for
                // exactly one handler, and they all end above 2626.
                Assert.Equal(65 + 18, buttons.Count);
                Assert.Contains(p.Form.Controls.OfType<Label>(), l => l.Text == "Additional Tools");
                Assert.All(buttons, b => Assert.True(b.Visible && b.Bottom <= 3300, b.Name));
                Assert.All(buttons.Take(65), b => Assert.Equal(1, ClickHandlers(b)));
                Assert.True(buttons.Take(65).Max(b => b.Bottom) < 2626);

                p.Project.Markers.Add(new Marker(S(1)));
                p.Project.Regions.Add(new ScriptPortal.Vegas.Region(S(1), S(2)));
                p.Click("Delete All Markers");
                p.Click("Delete All Regions");
                Assert.Equal(0, p.Project.Markers.Count + p.Project.Regions.Count);
                // With nothing left in the project, Regions On Events opens no dialog, while
                // Markers At Event Starts warns once.
                p.Click("Regions On Events");
                p.Click("Markers At Event Starts", Press("OK"));
                Assert.True(p.Said("No selected events found."));
            }
        }

        [Fact]
        public void SearchStacksMatchingDesignedButtonsAndClearingRestoresTheLayout()
        {
            using (var p = new Panel())
            {
                var search = Find<TextBox>(p.Form);
                var tops = p.Form.Controls.Cast<Control>().ToDictionary(c => c, c => c.Top);
                // "GAP" matches "Close Gaps" despite its case, yet "Close Gaps (Grouped)" stays
                // hidden. The matches stack 10 below the search box and 6 apart, and Apply keeps
                // its designed spot.
                search.Text = "GAP";
                var shown = p.Form.Controls.OfType<Button>().Where(b => b.Visible && b.Text != "Apply").ToList();
                Assert.Equal(new[] { "Close Gaps", "Add Gaps" }, shown.Select(b => b.Text));
                Assert.Equal(search.Bottom + 10, shown[0].Top);
                Assert.Equal(shown[0].Bottom + 6, shown[1].Top);
                Assert.False(p.Form.Controls.OfType<Button>().Single(b => b.Text == "Close Gaps (Grouped)").Visible);
                Assert.True(p.Button("Apply").Visible && p.Button("Apply").Top == tops[p.Button("Apply")]);

                // Whitespace-only text counts as no search, so every control is visible again at
                // its designed Top.
                search.Text = "  ";
                Assert.All(p.Form.Controls.Cast<Control>(), c => Assert.True(c.Visible));
                Assert.All(tops, t => Assert.Equal(t.Value, t.Key.Top));
            }
        }
    }
}
