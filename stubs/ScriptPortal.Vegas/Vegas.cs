// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ScriptPortal.Vegas
{
    /// <summary>The host: its current project, transport, generators and dock windows.</summary>
    public class Vegas
    {
        private readonly List<DockableControl> openDocks = new List<DockableControl>();

        /// <summary>A host with an empty project; it becomes the current host.</summary>
        public Vegas()
        {
            Project = new Project();
            Transport = new Transport();
            Generators = new PlugInNode("Generators", false);
            Generators.Add(new PlugInNode("Titles & Text", true));
            Generators.Add(new PlugInNode("Solid Color", true));
            Generators.Add(new PlugInNode("Color Gradient", true));
            Project.Current = Project;
        }

        public Project Project { get; private set; }

        public Transport Transport { get; }

        /// <summary>The tree of the host's generator plug-ins.</summary>
        public PlugInNode Generators { get; }

        public bool ResumePlaybackOnScriptExit { get; set; }

        /// <summary>Raised by <see cref="UpdateUI"/> so a host view can redraw.</summary>
        public event EventHandler UIUpdated;

        public void UpdateUI()
        {
            UIUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Reads a project text file into a new project, which becomes current.</summary>
        public void OpenProject(string path)
        {
            Project project = ProjectFile.Load(path, Generators);
            Project = project;
            Project.Current = project;
            Transport.CursorPosition = Timecode.FromNanos(0);
            Transport.LoopRegionStart = Timecode.FromNanos(0);
            Transport.LoopRegionLength = Timecode.FromNanos(0);
        }

        /// <summary>
        /// Saves to the project's FilePath; without one, asks for a path and returns false if
        /// that is cancelled.
        /// </summary>
        public bool SaveProject()
        {
            string path = Project.FilePath;
            if (string.IsNullOrEmpty(path))
            {
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Title = "Save Project";
                    dialog.Filter = "Project files (*.veg)|*.veg|All files (*.*)|*.*";
                    dialog.DefaultExt = "veg";
                    if (dialog.ShowDialog() != DialogResult.OK) return false;
                    path = dialog.FileName;
                }
            }
            return Project.SaveProject(path);
        }

        /// <summary>Writes a black image of the project's frame size; nothing is rendered.</summary>
        public void SaveSnapshot(string path, ImageFileFormat format, Timecode position)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (position == null) throw new ArgumentNullException(nameof(position));
            int width = Math.Max(1, Project.Video.Width);
            int height = Math.Max(1, Project.Video.Height);
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.Black);
                bitmap.Save(path, format == ImageFileFormat.JPEG ? ImageFormat.Jpeg : ImageFormat.Png);
            }
        }

        /// <summary>Shows the control in a floating window of its own (non-modal).</summary>
        public void LoadDockView(DockableControl control)
        {
            if (control == null) throw new ArgumentNullException(nameof(control));
            Form window = new Form
            {
                Text = control.DisplayName,
                Size = control.DefaultFloatingSize,
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
                StartPosition = FormStartPosition.CenterScreen
            };
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            window.FormClosed += (sender, e) =>
            {
                openDocks.Remove(control);
                control.RaiseClosed();
            };
            openDocks.Add(control);
            window.Show();
        }

        /// <summary>Brings the open dock window with that internal name to the front; false if none is open.</summary>
        public bool ActivateDockView(string internalName)
        {
            DockableControl dock = openDocks.Find(d => d.InternalName == internalName);
            dock?.FindForm().Activate();
            return dock != null;
        }

        /// <summary>True while a dock window with that internal name is open.</summary>
        public bool FindDockView(string internalName)
        {
            return openDocks.Exists(d => d.InternalName == internalName);
        }
    }

    /// <summary>Cursor and time selection.</summary>
    public class Transport
    {
        private Timecode cursor = Timecode.FromNanos(0);
        private Timecode loopStart = Timecode.FromNanos(0);
        private Timecode loopLength = Timecode.FromNanos(0);

        public Timecode CursorPosition
        {
            get => cursor;
            set => cursor = value ?? throw new ArgumentNullException(nameof(value));
        }

        public Timecode LoopRegionStart
        {
            get => loopStart;
            set => loopStart = value ?? throw new ArgumentNullException(nameof(value));
        }

        public Timecode LoopRegionLength
        {
            get => loopLength;
            set => loopLength = value ?? throw new ArgumentNullException(nameof(value));
        }
    }

    public enum ImageFileFormat
    {
        PNG,
        JPEG
    }

    public enum DockWindowStyle
    {
        Floating
    }

    /// <summary>A control the host shows in a dock window.</summary>
    public class DockableControl : UserControl
    {
        public DockableControl(string internalName)
        {
            InternalName = internalName;
        }

        internal string InternalName { get; }

        /// <summary>The window title.</summary>
        public string DisplayName { get; set; } = "";

        public CustomCommand AutoLoadCommand { get; set; }

        public bool PersistDockWindowState { get; set; }

        public virtual DockWindowStyle DefaultDockWindowStyle => DockWindowStyle.Floating;

        public virtual Size DefaultFloatingSize => new Size(400, 300);

        /// <summary>Called when the dock window closes.</summary>
        protected virtual void OnClosed(EventArgs e)
        {
        }

        internal void RaiseClosed()
        {
            OnClosed(EventArgs.Empty);
        }
    }

    public enum CommandCategory
    {
        Miscellaneous
    }

    /// <summary>A menu command a custom command module offers the host.</summary>
    public class CustomCommand
    {
        /// <summary>MenuItemName and DisplayName start as name.</summary>
        public CustomCommand(CommandCategory category, string name)
        {
            MenuItemName = name;
            DisplayName = name;
        }

        public string MenuItemName { get; set; }

        public string DisplayName { get; set; }

        public string IconFile { get; set; }

        public bool Checked { get; set; }

        public event EventHandler MenuPopup;

        public event EventHandler Invoked;

        /// <summary>The host's way to raise <see cref="MenuPopup"/>.</summary>
        public void RaiseMenuPopup()
        {
            MenuPopup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The host's way to raise <see cref="Invoked"/>.</summary>
        public void RaiseInvoked()
        {
            Invoked?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface ICustomCommandModule
    {
        void InitializeModule(Vegas vegas);

        ICollection GetCustomCommands();
    }

    /// <summary>
    /// Marks a labelled undo step. The model keeps no undo history, so a block records nothing,
    /// nests freely and rolls nothing back.
    /// </summary>
    public sealed class UndoBlock : IDisposable
    {
        public UndoBlock(string label)
        {
        }

        public UndoBlock(Project project, string label)
        {
        }

        public void Dispose()
        {
        }
    }
}
