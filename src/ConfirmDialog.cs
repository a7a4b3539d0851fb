/*
 * Shows a modal Yes/No confirmation whose body is a read-only tree of order details, and widens
 * itself to fit the longest line. SetData appends one node per RowInformtion, recurses into each
 * Child list, and resizes the form once the outermost call ends. PopulateTree feeds a fixed list
 * through the same path. Each node keeps its Bold flag in Tag, and the custom-draw handler reads
 * it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace OrderEntryControls
{
    public class ConfirmDialog : XtraForm
    {
        private IContainer components;
        private SimpleButton OKButton;
        private SimpleButton hideButton;
        private LabelControl labelControl1;
        private TreeList treeList1;

        /// <summary>
        /// Columns are hidden, but AppendNode stores text per column, so one visible column must
        /// exist before any node is added.
        /// </summary>
        public ConfirmDialog()
        {
            InitializeComponent();
            treeList1.Columns.Add();
            treeList1.Columns[0].VisibleIndex = 0;
        }

        /// <summary>
        /// Returns the widest row in pixels, indentation included, across this level and all nested
        /// levels; callers pass a null parent with inside = false.
        /// </summary>
        public int SetData(List<RowInformtion> ri, TreeListNode parent, bool inside)
        {
            int maxWidth = 0;
            Graphics g = CreateGraphics();
            Font bold = new Font(Font, FontStyle.Bold);
            int padding = 0;
            // Ancestor count gives the depth: 0 for top-level rows, 1 for their children.
            TreeListNode node = parent;
            while (node != null)
            {
                padding++;
                node = node.ParentNode;
            }
            foreach (var r in ri)
            {
                string text = r.Name;
                if (!string.IsNullOrEmpty(r.Desc))
                    text += " : " + r.Desc;
                SizeF size = g.MeasureString(text, bold);
                // Each level adds 10 pixels: a 200-pixel row at depth 0 counts as 210, and the
                // same text one level down counts as 220.
                maxWidth = System.Math.Max(maxWidth, (int)size.Width + (padding + 1) * 10);

                TreeListNode tn = treeList1.AppendNode(new object[] {text}, parent);
                tn.Tag = r.Bold;
                if (r.Child != null)
                {
                    // Recursive calls pass inside = true so that only the outermost call resizes,
                    // after every node exists.
                    maxWidth = System.Math.Max(maxWidth, SetData(r.Child, tn, true));
                }

            }
            bold.Dispose();
            g.Dispose();
            if (!inside)
            {
                treeList1.ViewInfo.CalcColumnTotalWidth();
                treeList1.ExpandAll();
                // With rows needing 430 pixels and a tree 370 wide, left is 60: form and tree grow
                // by 60 and each button moves 30 right. When the rows already fit, nothing
                // shrinks.
                var left = maxWidth - treeList1.Width;
                if (left > 0)
                {
                    Width += left;
                    treeList1.Width += left;
                    OKButton.Location = new Point(OKButton.Location.X + left/2, OKButton.Location.Y);
                    hideButton.Location = new Point(hideButton.Location.X + left/2, hideButton.Location.Y);
                }
            }
            return maxWidth;
        }
        public void PopulateTree()
        {
            List<RowInformtion> ri = new List<RowInformtion>();
            ri.Add(new RowInformtion
                       {Name = "5 DELL Iron Condor - Buy @ 1.00 Limit", Desc = "", Bold=true, Child = new List<RowInformtion>()});
            RowInformtion rr = ri[0];
            RowInformtion r;
            r = new RowInformtion
                    {Name = "Sell to Open 5 DELL Sept 11 Put", Bold = true};
            rr.Child.Add(r);
            r = new RowInformtion
                    {Name = "Buy to Open 5 DELL Sept 12 Put", Bold = true};
            rr.Child.Add(r);
            r = new RowInformtion
                    {Name = "Buy to Open 5 DELL Sept 13 Call", Bold = true};
            rr.Child.Add(r);
            r = new RowInformtion
            {
                Name = "Sell to Open 5 DELL Sept 14 Call",
                Bold = true
            };
            rr.Child.Add(r);
            ri.Add(new RowInformtion {Name = "Route", Desc = "Intelligent"});
            ri.Add(new RowInformtion {Name = "Duration", Desc = "GTC"});
            ri.Add(new RowInformtion {Name = "Account", Desc = "SIM15232"});
            ri.Add(new RowInformtion {Name = "Estimated Price", Desc = "1.00"});
            ri.Add(new RowInformtion {Name = "Estimated Cost", Desc = "$500.00"});
            SetData(ri, null, false);
        }

        /// <summary>
        /// A false Tag returns without setting Handled, so the cell draws normally; a true or null
        /// Tag draws the text in the bold variant of the cell font and stops default drawing.
        /// </summary>
        private void TreeList1CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (e.Node.Tag != null)
            if (!(e.Node.Tag is bool) || !((bool) e.Node.Tag))
                return;
            
                e.Cache.DrawString(e.CellText, e.Cache.GetFont(e.Appearance.Font, FontStyle.Bold),
                                   e.Cache.GetSolidBrush(e.Appearance.ForeColor), e.Bounds, e.Appearance.GetStringFormat());
            e.Handled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Yes closes with DialogResult.OK and is the AcceptButton, so Enter confirms; No returns
        /// DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            treeList1 = new TreeList();
            OKButton = new SimpleButton();
            hideButton = new SimpleButton();
            labelControl1 = new LabelControl();
            ((ISupportInitialize)treeList1).BeginInit();
            SuspendLayout();
            // 
            // treeList1
            // 
            treeList1.Location = new Point(12, 33);
            treeList1.Name = "treeList1";
            treeList1.OptionsBehavior.Editable = false;
            treeList1.OptionsSelection.EnableAppearanceFocusedCell = false;
            treeList1.OptionsSelection.EnableAppearanceFocusedRow = false;
            treeList1.OptionsView.ShowColumns = false;
            treeList1.OptionsView.ShowFocusedFrame = false;
            treeList1.OptionsView.ShowHorzLines = false;
            treeList1.OptionsView.ShowIndicator = false;
            treeList1.OptionsView.ShowVertLines = false;
            treeList1.Size = new Size(370, 212);
            treeList1.TabIndex = 0;
            treeList1.TabStop = false;
            treeList1.TreeLineStyle = LineStyle.Percent50;
            treeList1.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(TreeList1CustomDrawNodeCell);
            // 
            // OKButton
            // 
            OKButton.DialogResult = DialogResult.OK;
            OKButton.Location = new Point(109, 257);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(75, 23);
            OKButton.TabIndex = 1;
            OKButton.Text = "Yes";
            // 
            // hideButton
            // 
            hideButton.DialogResult = DialogResult.Cancel;
            hideButton.Location = new Point(210, 257);
            hideButton.Name = "hideButton";
            hideButton.Size = new Size(75, 23);
            hideButton.TabIndex = 1;
            hideButton.Text = "No";
            // 
            // labelControl1
            // 
            labelControl1.Location = new Point(12, 13);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(211, 13);
            labelControl1.TabIndex = 2;
            labelControl1.Text = "Would you like to place the following order ?";
            // 
            // ConfirmDialog
            // 
            AcceptButton = OKButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(394, 290);
            ControlBox = false;
            Controls.Add(labelControl1);
            Controls.Add(hideButton);
            Controls.Add(OKButton);
            Controls.Add(treeList1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            HelpButton = true;
            LookAndFeel.SkinName = "MySkin_Dark Side1";
            LookAndFeel.UseDefaultLookAndFeel = false;
            Name = "ConfirmDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Confirm";
            ((ISupportInitialize)treeList1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
    /// <summary>
    /// One tree line, shown as "Name : Desc" when Desc is non-empty. DefaultValue only informs
    /// designers and serializers and sets nothing.
    /// </summary>
    public class RowInformtion
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        [DefaultValue(false)]
        public bool Bold { get; set; }
        public List<RowInformtion> Child { get; set; }
    }
}
