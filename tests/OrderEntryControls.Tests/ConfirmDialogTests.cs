/*
 * Checks the confirmation dialog's tree. SetData turns rows into an expanded tree, the dialog
 * draws the bold rows itself, and it widens the tree, the form and the buttons to fit. The two
 * buttons close the dialog with OK or Cancel. A second class checks the property-change base
 * class: a name that is not a property throws, and setting a value it already holds raises
 * nothing.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Xunit;

namespace OrderEntryControls.Tests
{
    public class ConfirmDialogTests
    {
        [Fact]
        public void SetDataShowsTheRowsAsAnExpandedTreeBoldWhereAskedAndWidensToFit()
        {
            // The rows are a bold parent with a bold child, a plain row whose Desc is joined to
            // its Name, and a row whose 40-character Desc is wide enough to make the tree grow.
            var rows = new List<RowInformtion>
                           {
                               new RowInformtion
                                   {
                                       Name = "BUY 5 XYZ @ 1 Limit", Bold = true,
                                       Child = new List<RowInformtion> {new RowInformtion {Name = "Buy to Open 5 XYZ", Bold = true}}
                                   },
                               new RowInformtion {Name = "Route", Desc = "Intelligent"},
                               new RowInformtion {Name = "Account", Desc = new string('W', 40)}
                           };
            using (var dialog = new ConfirmDialog())
            {
                var tree = (TreeList)dialog.Controls["treeList1"];
                var yes = dialog.Controls["OKButton"];
                var no = dialog.Controls["hideButton"];
                var handled = new Dictionary<string, bool>();
                // Added after the dialog is built, this handler runs after any handler the dialog
                // attached earlier, so it records whether those handlers drew the cell. Each
                // node's text is a key, and three top rows plus one child give the four entries
                // the test waits for.
                tree.CustomDrawNodeCell += (sender, e) => handled[e.CellText] = e.Handled;
                dialog.Show();
                int width = dialog.Width, treeWidth = tree.Width, yesLeft = yes.Left, noLeft = no.Left;
                // The returned value less the old tree width is the growth, as the asserts below
                // show: the tree and the form grow by it, and each button shifts by half of it,
                // using integer division.
                var grown = dialog.SetData(rows, null, false) - treeWidth;
                tree.Refresh();
                Ui.Pump(() => handled.Count == 4);

                Assert.Equal(2 + 1, tree.Nodes.Count);
                Assert.True(tree.Nodes[0].IsExpanded);
                Assert.Equal("Buy to Open 5 XYZ", tree.Nodes[0].Nodes[0].Text);
                Assert.Equal("Route : Intelligent", tree.Nodes[1].Text);
                Assert.True(handled["BUY 5 XYZ @ 1 Limit"] && handled["Buy to Open 5 XYZ"]);
                Assert.False(handled["Route : Intelligent"]);
                Assert.True(grown > 0);
                Assert.Equal(treeWidth + grown, tree.Width);
                Assert.Equal(width + grown, dialog.Width);
                Assert.Equal(yesLeft + grown / 2, yes.Left);
                Assert.Equal(noLeft + grown / 2, no.Left);
            }
        }

        [Fact]
        public void YesGivesOkAndNoGivesCancel()
        {
            using (var dialog = new ConfirmDialog())
            {
                dialog.PopulateTree();
                var rows = Ui.Answer("OKButton");
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                // Ten rows; a child row's text starts with two spaces.
                Assert.Equal(6 + 4, rows.Count);
                Assert.Equal("  Sell to Open 5 DELL Sept 11 Put", rows[1]);
                Assert.Equal("Estimated Cost : $500.00", rows[9]);
            }
            using (var dialog = new ConfirmDialog())
            {
                Ui.Answer("hideButton");
                Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
            }
        }
    }

    public class NotifyPropertyChangeTests
    {
        private class Probe : NotifyPropertyChangeImpl
        {
            public void Raise(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }
        }

        [Fact]
        public void AnUnknownNameThrowsAndOnlyARealChangeIsRaised()
        {
            // Probe has no property named Missing.
            Assert.Throws<System.InvalidOperationException>(() => new Probe().Raise("Missing"));

            var underlying = new UnderlyingSymbolInfo();
            var raised = new List<string>();
            underlying.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            underlying.Name = "XYZ";
            // The repeated sets hold the same value and raise nothing, so only one Name and one
            // Last arrive.
            underlying.Name = "XYZ";
            underlying.Last = 1.5;
            underlying.Last = 1.5;
            Assert.Equal(new[] {"Name", "Last"}, raised);
        }
    }
}
