/*
 * Drives the folder browse dialog from FileNameDialogBuilder through its real Windows Forms
 * window. A timer started before the modal ShowDialog fires on the UI thread, takes the newest
 * open form and acts on it as a user would. Accepting after selecting a folder's tree node returns
 * true and sets FolderPath to that folder. Cancelling returns false and leaves FolderPath at the
 * starting folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValbeLia.ObdeVo.Services;
using Xunit;

namespace Tests.ObdeVo
{
    public class FileNameDialogBuilderTests
    {
        [Fact]
        public void FolderDialogGivesTheChosenFolderWhenAcceptedAndFalseWhenCancelled()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // A subfolder of the starting folder; FullName gives the absolute path that is matched
            // against node tags.
            var chosen = Directory.CreateDirectory(Path.Combine(folder, "chosen")).FullName;

            var dialog = FileNameDialogBuilder.CreateFolderBrowseDialog(folder, "Choose a folder");
            Assert.True(ShowAndClose(dialog, form =>
            {
                var tree = form.Controls.OfType<TreeView>().Single();
                tree.SelectedNode = FindNode(tree.Nodes, chosen);
                form.AcceptButton.PerformClick();
            }));
            Assert.Equal(chosen, dialog.FolderPath);

            dialog = FileNameDialogBuilder.CreateFolderBrowseDialog(folder);
            Assert.False(ShowAndClose(dialog, form => form.CancelButton.PerformClick()));
            Assert.Equal(folder, dialog.FolderPath);
        }

        // Acts on the dialog's form once it is shown, as a user would.
        private static bool ShowAndClose(IFolderBrowseDialogService dialog, Action<Form> act)
        {
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Stopped first so the action runs only once, even if it outlasts the
                    // interval.
                    timer.Stop();
                    // While the dialog is shown, it is the last form opened.
                    act(Application.OpenForms.Cast<Form>().Last());
                };
                timer.Start();
                return dialog.ShowDialog();
            }
        }

        // Mono's dialog shows the file system under Desktop > My Computer; each folder's node has its path as tag.
        private static TreeNode FindNode(TreeNodeCollection nodes, string path)
        {
            foreach (TreeNode node in nodes)
            {
                // A node without a tag compares as empty and never matches a path.
                var tag = node.Tag?.ToString() ?? "";
                if (tag == path)
                {
                    return node;
                }
                // Expands only the two root nodes and folders whose path is a prefix of the
                // target, so the search never walks unrelated folders.
                if (tag == "Desktop://" || tag == "MyComputer://"
                    || tag.StartsWith("/") && path.StartsWith(tag.TrimEnd('/') + "/"))
                {
                    node.Expand();
                    var found = FindNode(node.Nodes, path);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
