/*
 * Adds editing tools to the VEGAS minitools control that work on selected timeline events, the
 * project media pool and files on disk. Each entry point reads the live project from the passed-in
 * Vegas object, and most wrap their edits in an UndoBlock so the changes form one undo step.
 * Collecting media runs in a fixed order: it backs up the saved project file, saves the project,
 * copies media into a sibling folder, swaps pool entries for those copies, saves again and then
 * reports nested projects. The rename tool uses a small modal text prompt that returns null on
 * cancel. A separate modal window manages a per-user folder of reusable files that can be imported
 * into the pool.
 */
namespace VEGASMinitools
{
    public partial class VEGASMinitoolsForm : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Renames every selected event, and its active take, to a numbered name taken from the
        /// user, in timeline order.
        /// </summary>
        void BatchRenameEvents(ScriptPortal.Vegas.Vegas vegas) {
            var BatchRenameEvents_selectedEvents = GetSelectedEvents(vegas);

            // GetSelectedEvents may yield null as well as an empty list, and both cases stop here
            // before any dialog or undo block is opened.
            if (BatchRenameEvents_selectedEvents == null || BatchRenameEvents_selectedEvents.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("No events selected. Please select at least one event to rename.", "Rename Events", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            // Sort selected events by start time to normalize ordering based on timeline position
            BatchRenameEvents_selectedEvents.Sort((BatchRenameEvents_a, BatchRenameEvents_b) => BatchRenameEvents_a.Start.CompareTo(BatchRenameEvents_b.Start));

            // Show input dialog
            string BatchRenameEvents_baseName = ShowRenameDialog("Batch Rename Events", "Enter base name (use # for counter):", "Scene 1 - Clip ###");
            // ShowRenameDialog returns null on Cancel, and an empty string if OK is pressed with a
            // blank box, so both leave the project untouched.
            if (string.IsNullOrEmpty(BatchRenameEvents_baseName)) return;

            // Every rename below is grouped under one undo entry, so a single Undo restores all of
            // the old names.
            using (System.IDisposable BatchRenameEvents_undo = new ScriptPortal.Vegas.UndoBlock("Batch Rename Events"))
            {
                try
                {
                    // The counter starts at 1 and rises once per event in sorted order, so the
                    // earliest event on the timeline gets number 1.
                    int BatchRenameEvents_counter = 1;

                    // Calculate padding based on number of '#' characters in the name
                    int BatchRenameEvents_paddingLength = 0;

                    foreach (char BatchRenameEvents_c in BatchRenameEvents_baseName)
                    {
                        if (BatchRenameEvents_c == '#')
                            BatchRenameEvents_paddingLength++;
                    }

                    foreach (var BatchRenameEvents_evt in BatchRenameEvents_selectedEvents)
                    {
                        string BatchRenameEvents_finalName;

                        // Apply zero-padding if # characters are present
                        if (BatchRenameEvents_paddingLength > 0)
                        {
                            // With 3 '#' and counter 7 this gives "007". Once the counter has more
                            // digits than the padding, PadLeft leaves it as it is, so event 1000
                            // gives "1000".
                            string BatchRenameEvents_padded = BatchRenameEvents_counter.ToString().PadLeft(BatchRenameEvents_paddingLength, '0');
                            string BatchRenameEvents_placeholder = new string('#', BatchRenameEvents_paddingLength);
                            // Replace only matches a run of exactly paddingLength '#' characters;
                            // "Scene 1 - Clip ###" with counter 12 becomes "Scene 1 - Clip 012".
                            // If the '#' are split, as in "A#B#", the text "##" is not found and
                            // every event gets the unchanged text.
                            BatchRenameEvents_finalName = BatchRenameEvents_baseName.Replace(BatchRenameEvents_placeholder, BatchRenameEvents_padded);
                        }
                        else
                        {
                            // Simply append counter with space
                            BatchRenameEvents_finalName = BatchRenameEvents_baseName + " " + BatchRenameEvents_counter.ToString();
                        }

                        // The event name and the active take name are both set, so the new name
                        // shows wherever VEGAS displays either one.
                        BatchRenameEvents_evt.Name = BatchRenameEvents_finalName;

                        // Events without an active take get only the event name.
                        if (BatchRenameEvents_evt.ActiveTake != null)
                        {
                            BatchRenameEvents_evt.ActiveTake.Name = BatchRenameEvents_finalName;
                        }

                        BatchRenameEvents_counter++;
                    }

                    // The UI is refreshed once after the loop rather than per event, and the count
                    // in the message is the number of selected events.
                    vegas.UpdateUI();
                    System.Windows.Forms.MessageBox.Show($"Successfully renamed {BatchRenameEvents_selectedEvents.Count} events.", "Done", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                catch (System.Exception BatchRenameEvents_ex)
                {
                    // Any exception stops the loop, but renames already applied stay inside the
                    // undo block and can still be undone together.
                    System.Windows.Forms.MessageBox.Show("Error renaming events: " + BatchRenameEvents_ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        // Helper to show simple input box
        internal static string ShowRenameDialog(string title, string prompt, string defaultVal)
        {
            // Builds a small fixed-size modal form with a label, a prefilled text box and
            // OK/Cancel buttons, and returns the box text on OK or null otherwise.
            using (System.Windows.Forms.Form form = new System.Windows.Forms.Form())
            {
                System.Windows.Forms.Label label = new System.Windows.Forms.Label();
                System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
                System.Windows.Forms.Button buttonOk = new System.Windows.Forms.Button();
                System.Windows.Forms.Button buttonCancel = new System.Windows.Forms.Button();

                form.Text = title;
                label.Text = prompt;
                textBox.Text = defaultVal;

                buttonOk.Text = "OK";
                buttonCancel.Text = "Cancel";
                // Setting DialogResult on the buttons lets a click close the modal form with that
                // result without any click handler.
                buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
                buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

                label.SetBounds(10, 10, 260, 20);
                textBox.SetBounds(10, 35, 260, 20);
                buttonOk.SetBounds(110, 70, 75, 23);
                buttonCancel.SetBounds(195, 70, 75, 23);

                label.AutoSize = true;
                form.ClientSize = new System.Drawing.Size(280, 105);
                form.Controls.AddRange(new System.Windows.Forms.Control[] { label, textBox, buttonOk, buttonCancel });
                form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                // AcceptButton and CancelButton map Enter to OK and Esc to Cancel; closing the
                // window also yields a result other than OK, so it returns null.
                form.AcceptButton = buttonOk;
                form.CancelButton = buttonCancel;

                // The text is read before the using block disposes the form, so the returned
                // string is still valid after the dialog is gone.
                return form.ShowDialog() == System.Windows.Forms.DialogResult.OK ? textBox.Text : null;
            }
        }
        /// <summary>
        /// Finds media pool entries that no timeline event refers to and, after a Yes/No
        /// confirmation, removes them from the pool.
        /// </summary>
        internal static void CleanUnusedMedia(ScriptPortal.Vegas.Vegas vegas) {
            // The undo block is opened before the scan, so the removal loop below becomes one
            // undoable step; declining or finding nothing records no edits.
            using (new ScriptPortal.Vegas.UndoBlock("Clean Unused Media"))
            {
                try
                {
                    // Collect all takes and media files used in the timeline
                    var CleanUnusedMedia_usedMedia = new System.Collections.Generic.HashSet<ScriptPortal.Vegas.Media>();

                    // Every track and every event is walked; a media item counts as used if it is
                    // the active take's media or the media of any take, including inactive ones.
                    foreach (var CleanUnusedMedia_track in vegas.Project.Tracks)
                    {
                        foreach (var CleanUnusedMedia_evt in CleanUnusedMedia_track.Events)
                        {
                            // Add media from events and their takes
                            if (CleanUnusedMedia_evt.ActiveTake?.Media != null)
                            {
                                CleanUnusedMedia_usedMedia.Add(CleanUnusedMedia_evt.ActiveTake.Media);
                            }
                            // Looking at all takes keeps media that is only referenced by an
                            // inactive take from being treated as unused.
                            foreach (var CleanUnusedMedia_take in CleanUnusedMedia_evt.Takes)
                            {
                                if (CleanUnusedMedia_take.Media != null)
                                {
                                    CleanUnusedMedia_usedMedia.Add(CleanUnusedMedia_take.Media);
                                }
                            }
                        }
                    }

                    // Determine unused media in the project pool
                    var CleanUnusedMedia_unusedMedia = new System.Collections.Generic.List<ScriptPortal.Vegas.Media>();
                    // Pool items are matched against the set by the HashSet's equality test on
                    // Media, so the result depends on how that type compares its instances.
                    foreach (ScriptPortal.Vegas.Media CleanUnusedMedia_media in vegas.Project.MediaPool)
                    {
                        // Unused items are first collected into a separate list so the pool is not
                        // changed while it is being enumerated.
                        if (!CleanUnusedMedia_usedMedia.Contains(CleanUnusedMedia_media))
                        {
                            CleanUnusedMedia_unusedMedia.Add(CleanUnusedMedia_media);
                        }
                    }

                    // Report and clean unused media
                    int CleanUnusedMedia_unusedCount = CleanUnusedMedia_unusedMedia.Count;
                    // The return here still runs the using block's Dispose, closing the empty undo
                    // block.
                    if (CleanUnusedMedia_unusedCount == 0)
                    {
                        System.Windows.Forms.MessageBox.Show("No unused media files found in the project pool.", "Clean Unused Media", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        return;
                    }

                    // Only Yes removes anything; No leaves the pool as it is and shows no further
                    // message.
                    var CleanUnusedMedia_confirm = System.Windows.Forms.MessageBox.Show($"Found {CleanUnusedMedia_unusedCount} unused media files. Do you want to remove them from the project pool?", "Confirm Clean", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                    if (CleanUnusedMedia_confirm == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Each item from the earlier snapshot is removed one at a time; an
                        // exception partway through leaves earlier removals in place.
                        foreach (var CleanUnusedMedia_media in CleanUnusedMedia_unusedMedia)
                        {
                            vegas.Project.MediaPool.Remove(CleanUnusedMedia_media);
                        }
                        System.Windows.Forms.MessageBox.Show($"{CleanUnusedMedia_unusedCount} unused media files removed.", "Done", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                catch (System.Exception CleanUnusedMedia_ex)
                {
                    // Errors from scanning, prompting or removing all end up here, and the message
                    // shows only the exception text.
                    System.Windows.Forms.MessageBox.Show("Error cleaning unused media: " + CleanUnusedMedia_ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Gathers the project's media into a "Used Media [ name ]" folder next to the saved
        /// project and points the pool at those copies. It needs a saved project, a non-empty pool
        /// and at least one event before it changes anything.
        /// </summary>
        void CollectProjectMedia(ScriptPortal.Vegas.Vegas vegas) {
            ScriptPortal.Vegas.Project project = vegas.Project;
            if (project == null)
            {
                System.Windows.Forms.MessageBox.Show("No project loaded.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // A project with no file path has no folder to copy into and no file to back up, so it
            // is rejected before the undo block opens.
            if (string.IsNullOrEmpty(project.FilePath))
            {
                System.Windows.Forms.MessageBox.Show("Please save the project before collecting media.", "Project Not Saved", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            // A missing pool and an empty pool are treated the same and end with an information
            // message.
            if (project.MediaPool == null || project.MediaPool.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("Project contains no media in the Media Pool.", "Nothing To Collect", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            // The scan stops at the first track that holds any event; only the existence of events
            // matters here, not how many there are.
            bool hasEvents = false;
            foreach (ScriptPortal.Vegas.Track track in project.Tracks)
            {
                if (track.Events.Count > 0)
                {
                    hasEvents = true;
                    break;
                }
            }

            if (!hasEvents)
            {
                System.Windows.Forms.MessageBox.Show("Project contains no events on the timeline.", "Nothing To Collect", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            // This form of UndoBlock is given the project explicitly, and all pool edits made
            // below are grouped under "Collect Project Media".
            using (new ScriptPortal.Vegas.UndoBlock(vegas.Project, "Collect Project Media"))
            {
                try
                {
                    // Yes keeps every pool item, including unused ones; No removes unused media
                    // first; Cancel aborts before any change or backup is made.
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
                        "Collect Project Media INCLUDING UNUSED?",
                        "Warning",
                        System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                        System.Windows.Forms.MessageBoxIcon.Warning);

                    if (result == System.Windows.Forms.DialogResult.Cancel)
                        return;

                    // The backup copies the project file as it is on disk, so it is taken before
                    // RemoveUnusedMedia and before the project is saved below.
                    bool backupSuccess = SaveProjectAsBackup(vegas);
                    if (!backupSuccess)
                    {
                        System.Windows.Forms.MessageBox.Show("Failed to create a backup of the project.", "Backup Failed", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }

                    // Only No reaches this step, and a failure here returns before any folder is
                    // created or file is copied.
                    if (result == System.Windows.Forms.DialogResult.No)
                    {
                        try
                        {
                            project.MediaPool.RemoveUnusedMedia();
                        }
                        catch (System.Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show("Unable to remove unused media: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return;
                        }
                    }

                    // For "D:\Edit\Promo.veg" the folder is "D:\Edit" and the subfolder below
                    // becomes "D:\Edit\Used Media [ Promo ]"; ReplaceWithCollectedMedia builds the
                    // same path on its own and must stay in step with this naming.
                    string projectFolderPath = System.IO.Path.GetDirectoryName(project.FilePath);
                    if (string.IsNullOrEmpty(projectFolderPath))
                        throw new System.InvalidOperationException("Could not determine the project folder path.");

                    string projectName = System.IO.Path.GetFileNameWithoutExtension(project.FilePath);
                    string subfolderPath = System.IO.Path.Combine(projectFolderPath, $"Used Media [ {projectName} ]");

                    // An existing folder is reused as it is, so files from an earlier run stay in
                    // it.
                    if (!System.IO.Directory.Exists(subfolderPath))
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(subfolderPath);
                        }
                        catch (System.Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show("Could not create folder: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return;
                        }
                    }

                    try
                    {
                        // The combined path is the project's own folder and file name, so this
                        // writes the current state, including any removal of unused media, back to
                        // the project file.
                        string newProjectPath = System.IO.Path.Combine(projectFolderPath, System.IO.Path.GetFileName(project.FilePath));
                        project.SaveProject(newProjectPath);
                    }
                    catch (System.Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show("Unable to save project: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }

                    // Pool items whose file is missing on disk or that have no path are skipped
                    // silently and are not collected.
                    foreach (ScriptPortal.Vegas.Media media in project.MediaPool)
                    {
                        string mediaFilePath = media.FilePath;
                        if (string.IsNullOrEmpty(mediaFilePath) || !System.IO.File.Exists(mediaFilePath))
                            continue;

                        try
                        {
                            // The copy is stored under the name GetModifiedFileName returns, and
                            // ReplaceWithCollectedMedia later applies the same function when
                            // matching files back to pool items.
                            string modifiedFileName = GetModifiedFileName(System.IO.Path.GetFileName(mediaFilePath));
                            string destinationPath = System.IO.Path.Combine(subfolderPath, modifiedFileName);

                            // An existing destination is never overwritten, so a rerun keeps
                            // earlier copies, and two sources that map to the same name keep
                            // whichever was copied first.
                            if (!System.IO.File.Exists(destinationPath))
                                System.IO.File.Copy(mediaFilePath, destinationPath);
                        }
                        catch (System.Exception ex)
                        {
                            // A failed copy only shows a message; the loop goes on with the next
                            // pool item.
                            System.Windows.Forms.MessageBox.Show($"Failed to copy '{media.FilePath}': {ex.Message}", "Copy Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            continue;
                        }
                    }

                    try
                    {
                        // Replacement must follow the copies, because it works only from the files
                        // now in the subfolder; the nested-project report comes last and only
                        // informs the user.
                        ReplaceWithCollectedMedia(vegas);
                        vegas.UpdateUI();
                        FindNestedProjects(vegas);
                    }
                    catch (System.Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show("Error during post-processing: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show($"Unexpected error: {ex.Message}", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Counts pool items whose file is a .veg project and shows one message listing each
        /// project name with its count; when none are found it shows nothing.
        /// </summary>
        internal static void FindNestedProjects(ScriptPortal.Vegas.Vegas vegas) {
            try
            {
                ScriptPortal.Vegas.Project project = vegas.Project;
                // Throwing here sends control to the outer catch, which reports the error rather
                // than passing it to the caller.
                if (project == null || project.MediaPool == null)
                    throw new System.InvalidOperationException("Active project or media pool is not available.");

                ScriptPortal.Vegas.MediaPool mediaPool = project.MediaPool;

                // Keys are file names without folder or extension, so "A\Intro.veg" and
                // "B\Intro.veg" are counted together under "Intro".
                System.Collections.Generic.Dictionary<string, int> nestedProjects = new System.Collections.Generic.Dictionary<string, int>();

                foreach (ScriptPortal.Vegas.Media mediaItem in mediaPool)
                {
                    // A warning is shown for each such pool item, so several of them produce
                    // several message boxes.
                    if (mediaItem == null || string.IsNullOrEmpty(mediaItem.FilePath))
                    {
                        System.Windows.Forms.MessageBox.Show("Media item or its file path is null or empty.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        continue;
                    }

                    string filePath = mediaItem.FilePath;
                    // The extension test ignores case, so ".VEG" counts too, while the dictionary
                    // keys stay case-sensitive.
                    if (filePath.EndsWith(".veg", System.StringComparison.OrdinalIgnoreCase))
                    {
                        string nestedProjectName = System.IO.Path.GetFileNameWithoutExtension(filePath);

                        try
                        {
                            // The first sighting sets the count to 1 and each further one adds 1,
                            // so three pool items named Intro.veg report "Intro (3 occurrences)".
                            if (nestedProjects.ContainsKey(nestedProjectName))
                            {
                                nestedProjects[nestedProjectName]++;
                            }
                            else
                            {
                                nestedProjects[nestedProjectName] = 1;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show("Error processing media file '" + filePath + "': " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            continue;
                        }
                    }
                }

                // The message lists each name on its own line, for example "- Intro (2
                // occurrences)", and ends with the instruction to run the script on each nested
                // project.
                if (nestedProjects.Count > 0)
                {
                    System.Text.StringBuilder messageBuilder = new System.Text.StringBuilder();
                    messageBuilder.Append("Nested projects found:\n\n");

                    foreach (var entry in nestedProjects)
                    {
                        messageBuilder.AppendFormat("- {0} ({1} occurrences)\n", entry.Key, entry.Value);
                    }

                    messageBuilder.Append("\nOpen Nested Timelines And Run This Script Again On Them Separately.");
                    System.Windows.Forms.MessageBox.Show(messageBuilder.ToString(), "Nested Projects", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Points pool items at the copies in "Used Media [ name ]" by adding each copied file to
        /// the pool and calling ReplaceWith on the matching original item, then saves the project.
        /// </summary>
        void ReplaceWithCollectedMedia(ScriptPortal.Vegas.Vegas vegas) {
            try
            {
                // The folder name is built from the current project path exactly as
                // CollectProjectMedia builds it; if the two differ, the folder check below fails.
                string projectFolderPath = System.IO.Path.GetDirectoryName(vegas.Project.FilePath);
                if (string.IsNullOrEmpty(projectFolderPath))
                {
                    throw new System.InvalidOperationException("Project folder path could not be determined.");
                }

                string projectName = System.IO.Path.GetFileNameWithoutExtension(vegas.Project.FilePath);
                string subfolderPath = System.IO.Path.Combine(projectFolderPath, $"Used Media [ {projectName} ]");

                // This return still runs the finally block, so the project is saved even when
                // there is nothing to replace.
                if (!System.IO.Directory.Exists(subfolderPath))
                {
                    System.Windows.Forms.MessageBox.Show("The 'Used Media' folder does not exist: " + subfolderPath, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                string[] mediaFiles;
                try
                {
                    // Every file in the folder is taken, not only files this run copied, so
                    // leftovers from earlier runs are matched as well.
                    mediaFiles = System.IO.Directory.GetFiles(subfolderPath);
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Failed to retrieve media files from the directory: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                foreach (var filePath in mediaFiles)
                {
                    // A pool item matches when its file name equals GetModifiedFileName applied to
                    // the collected file's name; the comparison uses == and is therefore ordinal
                    // and case-sensitive.
                    string modifiedFileName = GetModifiedFileName(System.IO.Path.GetFileName(filePath));

                    foreach (ScriptPortal.Vegas.Media mediaItem in vegas.Project.MediaPool)
                    {
                        if (System.IO.Path.GetFileName(mediaItem.FilePath) == modifiedFileName)
                        {
                            try
                            {
                                // The collected file is added to the pool as new media first, and
                                // the old item is then replaced by it.
                                var newMedia = vegas.Project.MediaPool.AddMedia(filePath);
                                mediaItem.ReplaceWith(newMedia);
                                // Only the first matching pool item per collected file is
                                // replaced; on an exception there is no break, so the search goes
                                // on to later items.
                                break; // Stop processing once we find and replace the item
                            }
                            catch (System.Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show("Failed to replace media item with file: " + filePath + "\n" + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                try
                {
                    // The finally block saves on every path out of the try, including both early
                    // returns and the outer catch, and a failed save only shows a message.
                    vegas.SaveProject();
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Failed to save the project: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Copies the saved project file into an "Other Backups" folder beside it under the first
        /// free numbered name, and returns true only if the copy succeeds.
        /// </summary>
        internal static bool SaveProjectAsBackup(ScriptPortal.Vegas.Vegas vegas) {
            try
            {
                string projectPath = vegas.Project.FilePath;

                // File.Exists returns false for a null or empty path as well as a missing file, so
                // an unsaved project ends here with false.
                if (!System.IO.File.Exists(projectPath))
                {
                    System.Windows.Forms.MessageBox.Show("Project file does not exist: " + projectPath, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }

                string projectFolder = System.IO.Path.GetDirectoryName(projectPath);
                string projectNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(projectPath);
                // For "D:\Edit\Promo.veg" the backups go to "D:\Edit\Other Backups".
                string backupFolder = System.IO.Path.Combine(projectFolder, "Other Backups");

                try
                {
                    if (!System.IO.Directory.Exists(backupFolder))
                    {
                        System.IO.Directory.CreateDirectory(backupFolder);
                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Failed to create backup folder: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }

                // Numbering starts at 1, giving "Promo_Collect Media_BAK_1.veg".
                int backupVersion = 1;
                string backupFileName = $"{projectNameWithoutExtension}_Collect Media_BAK_{backupVersion}.veg";
                string backupFilePath = System.IO.Path.Combine(backupFolder, backupFileName);

                try
                {
                    // The number rises until a free name is found; with _BAK_1 and _BAK_2 present
                    // the new backup is _BAK_3, and gaps below the highest number are reused
                    // first.
                    while (System.IO.File.Exists(backupFilePath))
                    {
                        backupVersion++;
                        backupFileName = $"{projectNameWithoutExtension}_Collect Media_BAK_{backupVersion}.veg";
                        backupFilePath = System.IO.Path.Combine(backupFolder, backupFileName);
                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Error checking for existing backup files: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }

                try
                {
                    // The overwrite flag only matters if a file with that name appears after the
                    // check above; each failure path shows its message and returns false.
                    System.IO.File.Copy(projectPath, backupFilePath, true);
                }
                catch (System.IO.IOException ex)
                {
                    System.Windows.Forms.MessageBox.Show("Error copying project file to backup location: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }
                catch (System.UnauthorizedAccessException ex)
                {
                    System.Windows.Forms.MessageBox.Show("Access denied while copying project file: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("An unexpected error occurred while copying the project file: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }

                // Reaching this line means the folder exists and the copy finished.
                return true;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
        }
        /// <summary>
        /// Opens a modal window listing reusable files from a fixed per-user folder, with buttons
        /// to import checked files into the pool, copy new files into the folder, or delete checked
        /// files.
        /// </summary>
        internal static void ManageMostlyUsedFiles(ScriptPortal.Vegas.Vegas vegas) {
            using (new ScriptPortal.Vegas.UndoBlock("Manage Mostly Used Files"))
            {
                // The folder is under the user profile at Documents\VEGAS\Mostly Used Files and is
                // created on first use.
                string MostlyUsedFiles_userFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
                string MostlyUsedFiles_folderPath = System.IO.Path.Combine(MostlyUsedFiles_userFolder, "Documents", "VEGAS", "Mostly Used Files");

                try
                {
                    if (!System.IO.Directory.Exists(MostlyUsedFiles_folderPath))
                    {
                        System.IO.Directory.CreateDirectory(MostlyUsedFiles_folderPath);
                    }

                    var MostlyUsedFiles_supportedExtensions = new[] { ".mp4", ".mp3", ".wav", ".mov", ".MP4", ".jpeg", ".jpg", ".png", ".veg" };
                    // Each file's extension is lowercased before the lookup, so ".MP4" and ".Mp4"
                    // files match through ".mp4"; the uppercase ".MP4" entry in the array is never
                    // compared against anything but lowercase text.
                    var MostlyUsedFiles_files = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.IO.Directory.GetFiles(MostlyUsedFiles_folderPath), MostlyUsedFiles_file => System.Linq.Enumerable.Contains(MostlyUsedFiles_supportedExtensions, System.IO.Path.GetExtension(MostlyUsedFiles_file).ToLower())));

                    // The using declaration disposes the form when the try block ends, after
                    // ShowDialog returns.
                    using var MostlyUsedFiles_form = new System.Windows.Forms.Form
                    {
                        Text = "Mostly Used Files",
                        Width = 300,
                        Height = 400,
                        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen
                    };

                    // Items are stored as bare file names, and the import and remove helpers join
                    // them with the folder path again.
                    var MostlyUsedFiles_checkedListBox = new System.Windows.Forms.CheckedListBox
                    {
                        Dock = System.Windows.Forms.DockStyle.Fill,
                        CheckOnClick = true
                    };

                    foreach (var MostlyUsedFiles_file in MostlyUsedFiles_files)
                    {
                        MostlyUsedFiles_checkedListBox.Items.Add(System.IO.Path.GetFileName(MostlyUsedFiles_file));
                    }

                    var MostlyUsedFiles_importButton = new System.Windows.Forms.Button
                    {
                        Text = "I M P O R T",
                        Dock = System.Windows.Forms.DockStyle.Bottom,
                        Height = 30
                    };
                    // Import closes the window in finally, so it closes whether the import
                    // succeeds or fails, and any import error is shown first.
                    MostlyUsedFiles_importButton.Click += (MostlyUsedFiles_sender, MostlyUsedFiles_e) =>
                    {
                        try
                        {
                            ImportSelectedFiles(vegas, MostlyUsedFiles_folderPath, MostlyUsedFiles_checkedListBox.CheckedItems);
                        }
                        catch (System.Exception MostlyUsedFiles_ex)
                        {
                            System.Windows.Forms.MessageBox.Show("Error importing selected files: " + MostlyUsedFiles_ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                        finally
                        {
                            MostlyUsedFiles_form.Close();
                        }
                    };

                    var MostlyUsedFiles_loadButton = new System.Windows.Forms.Button
                    {
                        Text = "Load Files",
                        Dock = System.Windows.Forms.DockStyle.Bottom,
                        Height = 30
                    };
                    // Loading copies the picked files into the folder and lists their names, so
                    // they appear in later sessions as well.
                    MostlyUsedFiles_loadButton.Click += (MostlyUsedFiles_sender, MostlyUsedFiles_e) =>
                    {
                        try
                        {
                            var MostlyUsedFiles_openFileDialog = new System.Windows.Forms.OpenFileDialog
                            {
                                Multiselect = true,
                                Filter = "Supported Files|*.mp4;*.mp3;*.wav;*.mov;*.MP4;*.jpeg;*.jpg;*.png;*.veg"
                            };

                            if (MostlyUsedFiles_openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                foreach (string MostlyUsedFiles_filePath in MostlyUsedFiles_openFileDialog.FileNames)
                                {
                                    string MostlyUsedFiles_destinationPath = System.IO.Path.Combine(MostlyUsedFiles_folderPath, System.IO.Path.GetFileName(MostlyUsedFiles_filePath));
                                    // A same-named file in the folder is overwritten, and the name
                                    // is added to the list whether or not it is already shown
                                    // there.
                                    System.IO.File.Copy(MostlyUsedFiles_filePath, MostlyUsedFiles_destinationPath, true);
                                    MostlyUsedFiles_checkedListBox.Items.Add(System.IO.Path.GetFileName(MostlyUsedFiles_destinationPath));
                                }
                            }
                        }
                        catch (System.Exception MostlyUsedFiles_ex)
                        {
                            System.Windows.Forms.MessageBox.Show("Error loading files: " + MostlyUsedFiles_ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                    };

                    var MostlyUsedFiles_removeButton = new System.Windows.Forms.Button
                    {
                        Text = "Remove Files",
                        Dock = System.Windows.Forms.DockStyle.Bottom,
                        Height = 30
                    };
                    // The files are deleted on disk first and the list entries removed after, so
                    // if a delete throws, the list keeps every checked name.
                    MostlyUsedFiles_removeButton.Click += (MostlyUsedFiles_sender, MostlyUsedFiles_e) =>
                    {
                        try
                        {
                            RemoveSelectedFiles(MostlyUsedFiles_folderPath, MostlyUsedFiles_checkedListBox.CheckedItems);

                            // Remove files from the list box after deletion
                            foreach (string MostlyUsedFiles_file in System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<string>(MostlyUsedFiles_checkedListBox.CheckedItems)))
                            {
                                // The checked items were copied into a list above, because
                                // removing items changes CheckedItems while it would otherwise be
                                // enumerated.
                                MostlyUsedFiles_checkedListBox.Items.Remove(MostlyUsedFiles_file);
                            }
                        }
                        catch (System.Exception MostlyUsedFiles_ex)
                        {
                            System.Windows.Forms.MessageBox.Show("Error removing files: " + MostlyUsedFiles_ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                    };

                    // The list fills the form while the three buttons dock along the bottom edge.
                    MostlyUsedFiles_form.Controls.Add(MostlyUsedFiles_checkedListBox);
                    MostlyUsedFiles_form.Controls.Add(MostlyUsedFiles_importButton);
                    MostlyUsedFiles_form.Controls.Add(MostlyUsedFiles_loadButton);
                    MostlyUsedFiles_form.Controls.Add(MostlyUsedFiles_removeButton);
                    // ShowDialog blocks until the form closes, either through Import or by the
                    // user closing it.
                    MostlyUsedFiles_form.ShowDialog();
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Unexpected error: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Adds each checked name to the pool as a file in the given folder; an exception from
        /// AddMedia stops the loop and leaves earlier additions in place.
        /// </summary>
        internal static void ImportSelectedFiles(ScriptPortal.Vegas.Vegas vegas, string folderPath, System.Windows.Forms.CheckedListBox.CheckedItemCollection checkedItems) {
            // Each item is cast to string, which holds because the list box is filled only with
            // file-name strings.
            foreach (string file in checkedItems)
            {
                string filePath = System.IO.Path.Combine(folderPath, file);
                vegas.Project.MediaPool.AddMedia(filePath);
            }
        }
        /// <summary>
        /// Deletes each checked name from the given folder, skipping names whose file is already
        /// gone.
        /// </summary>
        internal static void RemoveSelectedFiles(string folderPath, System.Windows.Forms.CheckedListBox.CheckedItemCollection checkedItems) {
            foreach (string file in checkedItems)
            {
                string filePath = System.IO.Path.Combine(folderPath, file);
                // The existence check lets a file removed outside this window pass without an
                // error.
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
            }
        }
        /// <summary>
        /// Hands the path of every .veg item in the media pool to Process.Start, after telling the
        /// user when there are none.
        /// </summary>
        internal static void OpenNestedProjects(ScriptPortal.Vegas.Vegas vegas) {
            var OpenNests_project = vegas.Project;
            var OpenNests_mediaPool = OpenNests_project.MediaPool;
            // This list of names is used only to decide whether anything was found; the opening
            // loop below reads the pool again.
            var OpenNests_nestedProjects = new System.Collections.Generic.List<string>();

            // Collect nested projects
            foreach (ScriptPortal.Vegas.Media OpenNests_media in OpenNests_mediaPool)
            {
                string OpenNests_filePath = OpenNests_media.FilePath;
                if (!string.IsNullOrEmpty(OpenNests_filePath) && OpenNests_filePath.EndsWith(".veg", System.StringComparison.OrdinalIgnoreCase))
                {
                    OpenNests_nestedProjects.Add(System.IO.Path.GetFileNameWithoutExtension(OpenNests_filePath));
                }
            }

            // With no .veg items the method shows the info message and starts nothing.
            if (OpenNests_nestedProjects.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("No Nested Project Found?", "Info", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            // Open each nested project
            foreach (ScriptPortal.Vegas.Media OpenNests_media in OpenNests_mediaPool)
            {
                // The same filter as in the first pass, empty paths skipped and the extension
                // matched in any case, picks the files to start.
                string OpenNests_filePath = OpenNests_media.FilePath;
                if (!string.IsNullOrEmpty(OpenNests_filePath) && OpenNests_filePath.EndsWith(".veg", System.StringComparison.OrdinalIgnoreCase))
                {
                    // One start call is made per matching pool item, so two items with the same
                    // path start it twice, and an exception here ends the loop with no handler in
                    // this method.
                    System.Diagnostics.Process.Start(OpenNests_filePath);
                }
            }
        }
    }
}
