// Stand-in for DevExpress.XtraTreeList, which can't be had here: a TreeView whose node text is drawn
// through CustomDrawNodeCell, with the members that OrderEntryControls calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public enum LineStyle
    {
        Percent50
    }

    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public class TreeList : TreeView, ISupportInitialize
    {
        private readonly TreeListColumnCollection _columns = new TreeListColumnCollection();
        private readonly TreeListViewInfo _viewInfo;
        private readonly TreeListOptionsBehavior _optionsBehavior = new TreeListOptionsBehavior();
        private readonly TreeListOptionsSelection _optionsSelection = new TreeListOptionsSelection();
        private readonly TreeListOptionsView _optionsView = new TreeListOptionsView();

        public TreeList()
        {
            _viewInfo = new TreeListViewInfo(this);
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;

        public TreeListColumnCollection Columns { get { return _columns; } }
        public TreeListViewInfo ViewInfo { get { return _viewInfo; } }
        public TreeListOptionsBehavior OptionsBehavior { get { return _optionsBehavior; } }
        public TreeListOptionsSelection OptionsSelection { get { return _optionsSelection; } }
        public TreeListOptionsView OptionsView { get { return _optionsView; } }
        /// <summary>
        /// TreeLineStyle, like the Options flags below, is only stored in this stub and never read,
        /// so it changes nothing on screen, whereas in DevExpress these settings change how the
        /// tree is drawn.
        /// </summary>
        public LineStyle TreeLineStyle { get; set; }

        public TreeListNode AppendNode(object[] data, TreeListNode parent)
        {
            var node = new TreeListNode();
            // Only the first array value becomes the node's text in this stub; the DevExpress
            // AppendNode keeps each value as the node's value for the matching column.
            node.Text = System.Convert.ToString(data[0]);
            (parent == null ? Nodes : parent.Nodes).Add(node);
            return node;
        }

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // The cell runs to the right edge, so a bold text is not cut at the width of the plain one.
            var bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, ClientSize.Width - e.Bounds.X, e.Bounds.Height);
            var args = new CustomDrawNodeCellEventArgs((TreeListNode)e.Node, e.Node.Text, bounds,
                                                       new GraphicsCache(e.Graphics), new AppearanceObject(Font, ForeColor));
            if (CustomDrawNodeCell != null)
                CustomDrawNodeCell(this, args);
            if (!args.Handled)
                args.Cache.DrawString(args.CellText, Font, args.Cache.GetSolidBrush(ForeColor), bounds,
                                      args.Appearance.GetStringFormat());
        }
    }

    public class TreeListColumn
    {
        public int VisibleIndex { get; set; }
    }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        public TreeListColumn Add()
        {
            var column = new TreeListColumn();
            Add(column);
            return column;
        }
    }

    public class TreeListViewInfo
    {
        private readonly TreeList _treeList;

        internal TreeListViewInfo(TreeList treeList)
        {
            _treeList = treeList;
        }

        /// <summary>
        /// The one column spans the tree, so the columns take its client width.
        /// </summary>
        public int CalcColumnTotalWidth()
        {
            return _treeList.Columns.Count > 0 ? _treeList.ClientSize.Width : 0;
        }
    }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; }
    }

    public class TreeListOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; }
        public bool EnableAppearanceFocusedRow { get; set; }
    }

    public class TreeListOptionsView
    {
        public bool ShowColumns { get; set; }
        public bool ShowFocusedFrame { get; set; }
        public bool ShowHorzLines { get; set; }
        public bool ShowIndicator { get; set; }
        public bool ShowVertLines { get; set; }
    }

    public class AppearanceObject
    {
        private readonly Font _font;
        private readonly Color _foreColor;

        public AppearanceObject(Font font, Color foreColor)
        {
            _font = font;
            _foreColor = foreColor;
        }

        public Font Font { get { return _font; } }
        public Color ForeColor { get { return _foreColor; } }

        public StringFormat GetStringFormat()
        {
            var format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            return format;
        }
    }

    public class GraphicsCache
    {
        private readonly Graphics _graphics;

        public GraphicsCache(Graphics graphics)
        {
            _graphics = graphics;
        }

        /// <summary>
        /// GetFont and GetSolidBrush make a new object on every call in this stub, while the
        /// DevExpress GraphicsCache keeps and reuses the objects it hands out.
        /// </summary>
        public Font GetFont(Font font, FontStyle style)
        {
            return new Font(font, style);
        }

        public Brush GetSolidBrush(Color color)
        {
            return new SolidBrush(color);
        }

        public void DrawString(string text, Font font, Brush brush, Rectangle bounds, StringFormat format)
        {
            _graphics.DrawString(text, font, brush, bounds, format);
        }
    }

    public class CustomDrawNodeCellEventArgs : System.EventArgs
    {
        private readonly TreeListNode _node;
        private readonly string _cellText;
        private readonly Rectangle _bounds;
        private readonly GraphicsCache _cache;
        private readonly AppearanceObject _appearance;

        public CustomDrawNodeCellEventArgs(TreeListNode node, string cellText, Rectangle bounds, GraphicsCache cache,
                                           AppearanceObject appearance)
        {
            _node = node;
            _cellText = cellText;
            _bounds = bounds;
            _cache = cache;
            _appearance = appearance;
        }

        public TreeListNode Node { get { return _node; } }
        public string CellText { get { return _cellText; } }
        public Rectangle Bounds { get { return _bounds; } }
        public GraphicsCache Cache { get { return _cache; } }
        public AppearanceObject Appearance { get { return _appearance; } }
        public bool Handled { get; set; }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode : TreeNode
    {
        public TreeListNode ParentNode
        {
            get { return (TreeListNode)Parent; }
        }
    }
}
