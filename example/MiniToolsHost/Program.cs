// Example host: plays the editor's part so the panel can be tried. It opens a project text file
// on the stand-in API, loads MiniToolsCCM as the editor does and shows the timeline as text.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ScriptPortal.Vegas;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var vegas = new Vegas();
        if (args.Length > 0)
        {
            // Media paths in the project file are relative to its folder, as in the editor.
            string path = Path.GetFullPath(args[0]);
            Environment.CurrentDirectory = Path.GetDirectoryName(path);
            vegas.OpenProject(path);
        }

        var module = new MiniToolsCCM();
        module.InitializeModule(vegas);
        var command = module.GetCustomCommands().Cast<CustomCommand>().Single();

        var text = new TextBox
        {
            Multiline = true, ReadOnly = true, WordWrap = false, Dock = DockStyle.Fill,
            ScrollBars = ScrollBars.Both, Font = new Font(FontFamily.GenericMonospace, 9f)
        };
        var view = new Form { Text = "Project", Size = new Size(720, 480) };
        view.Controls.Add(text);
        EventHandler refresh = (s, e) => text.Text = Describe(vegas.Project);
        vegas.UIUpdated += refresh;
        refresh(null, EventArgs.Empty);
        view.Show();

        // The editor's menu: opening it refreshes the check mark, choosing the command docks the panel.
        command.RaiseMenuPopup();
        command.RaiseInvoked();
        Form panel = Application.OpenForms.Cast<Form>().Last(f => f != view);
        Application.Run(panel);
    }

    static string Describe(Project project)
    {
        var sb = new StringBuilder();
        foreach (Track track in project.Tracks)
        {
            sb.AppendLine($"Track {track.Index} ({track.MediaType}) {track.Name}");
            foreach (TrackEvent e in track.Events)
                sb.AppendLine($"    {e.Start} +{e.Length}{(e.Selected ? " selected" : "")}{(e.Mute ? " muted" : "")}  {e.ActiveTake?.MediaPath}");
        }
        foreach (Marker m in project.Markers) sb.AppendLine($"Marker {m.Position} {m.Label}");
        foreach (ScriptPortal.Vegas.Region r in project.Regions) sb.AppendLine($"Region {r.Position} +{r.Length} {r.Label}");
        return sb.ToString();
    }
}
