using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OrderEntryControls.Tests
{
    /// <summary>
    /// Drives the windows of the library on the test's own thread.
    /// </summary>
    internal static class Ui
    {
        public static void Pump(Func<bool> done)
        {
            var until = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Answers the next confirm dialog with the named button from a timer, and gives its rows,
        /// children indented by two spaces.
        /// </summary>
        public static List<string> Answer(string button)
        {
            var rows = new List<string>();
            var timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (!(form is ConfirmDialog))
                        continue;
                    timer.Stop();
                    foreach (TreeNode node in ((TreeView)form.Controls["treeList1"]).Nodes)
                    {
                        rows.Add(node.Text);
                        foreach (TreeNode child in node.Nodes)
                            rows.Add("  " + child.Text);
                    }
                    ((Button)form.Controls[button]).PerformClick();
                    return;
                }
            };
            timer.Start();
            return rows;
        }
    }
}
