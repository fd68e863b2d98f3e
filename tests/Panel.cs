// Test helper: opens the panel as the editor does (MiniToolsCCM on the stand-in host), clicks its
// tools and answers the modal dialogs they open, as a user would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using VEGASMinitools;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiniTools.Tests
{
    public sealed class Panel : IDisposable
    {
        public readonly Vegas Vegas = new Vegas();
        public readonly CustomCommand Command;
        public readonly VEGASMinitoolsForm Form;
        /// <summary>Each dialog met, as "title: text".</summary>
        public readonly List<string> Messages = new List<string>();

        public Panel()
        {
            var module = new MiniToolsCCM();
            module.InitializeModule(Vegas);
            Command = module.GetCustomCommands().Cast<CustomCommand>().Single();
            Command.RaiseMenuPopup();
            Command.RaiseInvoked();
            Form = Application.OpenForms.Cast<Form>().SelectMany(Descendants).OfType<VEGASMinitoolsForm>().Last();
        }

        public Project Project => Vegas.Project;

        public Button Button(string caption) => Form.Controls.OfType<Button>().Single(b => b.Text == caption);

        /// <summary>
        /// Clicks a tool's button and answers, in order, each modal dialog that it opens. A dialog
        /// with no answer left is closed and fails the test.
        /// </summary>
        public void Click(string caption, params Action<Form>[] answers)
        {
            var queue = new Queue<Action<Form>>(answers);
            var seen = new HashSet<Form>();
            Exception error = null;
            var timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
                if (dialog == null) return;
                seen.Add(dialog);
                Messages.Add(Describe(dialog));
                var answer = queue.Count > 0 ? queue.Dequeue() : null;
                // The answer runs once this tick is over: the timer does not tick again while it
                // runs, and the dialogs the answer opens need their own answers.
                dialog.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        if (answer == null) throw new InvalidOperationException("Unanswered dialog: " + Describe(dialog));
                        answer(dialog);
                    }
                    catch (Exception ex)
                    {
                        error = error ?? ex;
                        dialog.Close();
                    }
                }));
            };
            timer.Start();
            try { Button(caption).PerformClick(); }
            finally { timer.Dispose(); }
            if (error != null) throw error;
            Assert.Empty(queue);
        }

        public bool Said(string text) => Messages.Any(m => m.Contains(text));

        /// <summary>Clicks the dialog's button with this caption (mnemonic marks ignored).</summary>
        public static Action<Form> Press(string caption) => f => Find<Button>(f, b => b.Text.Replace("&", "") == caption).PerformClick();

        /// <summary>Sets the dialog's first number box, then presses the button.</summary>
        public static Action<Form> Enter(decimal value, string caption = "OK") => f =>
        {
            Find<NumericUpDown>(f).Value = value;
            Press(caption)(f);
        };

        /// <summary>Types into the dialog's first text box, then presses the button.</summary>
        public static Action<Form> Type(string text, string caption = "OK") => f =>
        {
            Find<TextBox>(f).Text = text;
            Press(caption)(f);
        };

        /// <summary>Answers a file dialog with this full path.</summary>
        public static Action<Form> File(string path) => f =>
        {
            Find<ComboBox>(f, c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox)).Text = path;
            Find<Button>(f, b => b.Text == "Save" || b.Text == "Open").PerformClick();
        };

        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control =>
            Descendants(root).OfType<T>().First(c => match == null || match(c));

        public static IEnumerable<Control> Descendants(Control root) =>
            root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        static string Describe(Form f)
        {
            // A message box draws its text; the other dialogs show it in labels.
            var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string;
            return f.Text + ": " + (text ?? string.Join(" ", Descendants(f).OfType<Label>().Select(l => l.Text)));
        }

        public static Timecode S(double seconds) => Timecode.FromSeconds(seconds);

        /// <summary>Runs under this culture (e.g. "de-DE", with its decimal comma) until disposed.</summary>
        public static IDisposable Culture(string name)
        {
            var old = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(name);
            return new Restore(() => System.Threading.Thread.CurrentThread.CurrentCulture = old);
        }

        sealed class Restore : IDisposable
        {
            readonly Action undo;
            public Restore(Action undo) { this.undo = undo; }
            public void Dispose() => undo();
        }

        /// <summary>Pool media with stated streams: a video stream unless width is 0, and audio if asked.</summary>
        public Media Media(string path, double seconds, int width = 1920, int height = 1080, bool audio = false) =>
            Project.MediaPool.AddMedia(path, S(seconds), width > 0 ? new VideoStream(width, height, 29.97) : null, audio ? new AudioStream() : null);

        /// <summary>A new (selected) event on the track, playing the media's first stream of the track's kind.</summary>
        public static T Add<T>(Track track, double start, double length, Media media = null) where T : TrackEvent
        {
            TrackEvent e = track is VideoTrack v ? (TrackEvent)v.AddVideoEvent(S(start), S(length)) : ((AudioTrack)track).AddAudioEvent(S(start), S(length));
            if (media != null && e is VideoEvent ve) ve.AddTake(media.Streams.GetItemByMediaType(MediaType.Video, 0));
            if (media != null && e is AudioEvent ae) ae.AddTake(media.Streams.GetItemByMediaType(MediaType.Audio, 0));
            return (T)e;
        }

        /// <summary>A new empty folder under the system's temporary folder.</summary>
        public static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mt-" + Guid.NewGuid().ToString("N"))).FullName;

        public static string Regions(Project p) =>
            string.Join(" ", p.Regions.Select(r => FormattableString.Invariant($"{Sec(r.Position)}-{Sec(r.End)}")));

        public static double Sec(Timecode t) => Math.Round(t.ToMilliseconds() / 1000, 3);

        /// <summary>The track's events as "start-end" in seconds, e.g. "0-2 5-7.5".</summary>
        public static string Spans(Track track) =>
            string.Join(" ", track.Events.Select(e => FormattableString.Invariant($"{Sec(e.Start)}-{Sec(e.End)}")));

        public void Dispose()
        {
            foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
        }
    }
}
