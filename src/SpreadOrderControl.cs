/*
 * Shows a spread order, its settings and its underlying in one bar of editors and labels, and
 * writes the user's edits back to the data model's spread. The constructor builds the editors,
 * then hands the bar to a new SpreadOrderViewModel, whose DataModel the bar reads through Model.
 * The Bind methods hook PropertyChanged so that any change redraws the bar through ShowModel.
 * Edits flow back through EditorChanged unless _showing marks the change as the bar's own redraw.
 * Price edits, Place clicks and Clear clicks leave the bar as events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace OrderEntryControls
{
    /// <summary>
    /// The order bar: shows the data model's spread, settings and underlying, writes the user's
    /// edits back to the spread and raises the price, place and clear events for the view model.
    /// </summary>
    public class SpreadOrderControl : UserControl, ISpreadOrderControlInterface
    {
        /// <summary>
        /// Owns the tooltip and the image list, and is disposed together with the bar.
        /// </summary>
        private IContainer components;
        internal LabelControl titleLabel;
        internal LabelControl debitCreditLabel;
        internal LabelControl underlyingLabel;
        internal LabelControl moveLabel;
        internal LabelControl quoteLabel;
        internal ComboBox orderTypeComboBox;
        internal ComboBox routeComboBox;
        internal ComboBox durationComboBox;
        internal ComboBox accountComboBox;
        internal NumericUpDown quantityEditor;
        internal NumericUpDown priceEditor;
        internal PictureBox infoPictureBox;
        internal ToolTip toolTip;
        internal ImageList moveImageList;
        internal SimpleButton placeButton;
        internal SimpleButton clearButton;

        private readonly SpreadOrderViewModel _viewModel;
        /// <summary>
        /// The spread whose PropertyChanged is hooked, kept so that the hook can be removed when
        /// the model's spread is replaced.
        /// </summary>
        private ISpreadInfo _spread;
        // True while the bar copies model values into its editors, so that copy is not written back.
        private bool _showing;

        public SpreadOrderControl()
        {
            // The editors must exist before Init receives this bar.
            InitializeComponent();
            _viewModel = new SpreadOrderViewModel();
            _viewModel.Init(this);
        }

        public ISpreadViewModel ViewModel
        {
            get { return _viewModel; }
        }

        private IOrderDataModel Model
        {
            get { return _viewModel.DataModel; }
        }

        public event OnPriceChange PriceChanged;
        public event OnPlaceOrder PlaceOrder;
        public event OnClearOrder ClearOrder;

        /// <summary>
        /// Feeds the drop-downs and the quantity step from the settings.
        /// </summary>
        public void BindOrderSettings()
        {
            var settings = Model.OrderSettings;
            // Binding a non-empty list selects its first item and raises SelectedIndexChanged.
            // With _showing set, EditorChanged ignores that change instead of writing the first
            // item into the spread.
            _showing = true;
            orderTypeComboBox.DataSource = settings.OrderTypes;
            routeComboBox.DataSource = settings.Routes;
            durationComboBox.DataSource = settings.Durations;
            accountComboBox.DataSource = settings.Accounts;
            quantityEditor.Increment = settings.QuantityIncrement;
            _showing = false;
            GiveDefaults();
        }

        /// <summary>
        /// Gives the settings' Default values to whatever the spread leaves empty, then shows it.
        /// </summary>
        private void GiveDefaults()
        {
            var settings = Model.OrderSettings;
            var spread = Model.Spread;
            // Model.Spread must not be null here. Each filled value goes through the spread's
            // setter, which may already redraw the bar if BindSpreadInfo hooked it; the final
            // ShowModel call draws the bar in any case. The sample spread already has the type
            // Limit, so DefaultOrderType is not used for it.
            if (string.IsNullOrEmpty(spread.Type))
                spread.Type = settings.DefaultOrderType;
            if (string.IsNullOrEmpty(spread.Route))
                spread.Route = settings.DefaultRoute;
            if (string.IsNullOrEmpty(spread.Duration))
                spread.Duration = settings.DefaultDuration;
            if (string.IsNullOrEmpty(spread.Account))
                spread.Account = settings.DefaultAccount;
            // A quantity of 0 counts as unset; with DefaultQuantity 5 it becomes 5.
            if (spread.Quantity == 0)
                spread.Quantity = settings.DefaultQuantity;
            ShowModel(this, null);
        }

        public void BindUnderlyingSymbol()
        {
            // Removing the handler before adding it keeps a single handler however often this is
            // called. Removing a handler that was never added does nothing.
            Model.Underlying.PropertyChanged -= ShowUnderlying;
            Model.Underlying.PropertyChanged += ShowUnderlying;
            ShowUnderlying(this, null);
        }

        public void BindSpreadInfo()
        {
            // Unhooks the previous spread so that a replaced spread no longer redraws the bar.
            if (_spread != null)
                _spread.PropertyChanged -= ShowModel;
            _spread = Model.Spread;
            _spread.PropertyChanged += ShowModel;
            Model.GeneratedInfo.PropertyChanged -= ShowModel;
            Model.GeneratedInfo.PropertyChanged += ShowModel;
            Model.Validation.PropertyChanged -= ShowModel;
            Model.Validation.PropertyChanged += ShowModel;
            GiveDefaults();
        }

        public void SetBackgroundColor(Color col1, Color col2)
        {
            FillGradient(this, col1, col2);
        }

        public void SetPlaceOrderColor(Color col1, Color col2)
        {
            FillGradient(placeButton, col1, col2);
        }

        public void SetCancelColor(Color col1, Color col2)
        {
            FillGradient(clearButton, col1, col2);
        }

        public void SetDetailOrderDesc(bool enableToolTip, string legs)
        {
            toolTip.SetToolTip(infoPictureBox, enableToolTip ? legs : null);
        }

        private static void FillGradient(Control control, Color col1, Color col2)
        {
            // Bitmap rejects a zero width or height, so a control that is not yet laid out gets a
            // 1 by 1 image. The image has the control's size at the time of this call.
            var image = new Bitmap(Math.Max(control.Width, 1), Math.Max(control.Height, 1));
            using (var graphics = Graphics.FromImage(image))
            using (var brush = new LinearGradientBrush(new Rectangle(Point.Empty, image.Size), col1, col2,
                                                       LinearGradientMode.Vertical))
            {
                graphics.FillRectangle(brush, 0, 0, image.Width, image.Height);
            }
            control.BackgroundImage = image;
        }

        private static decimal Clamp(NumericUpDown editor, double value)
        {
            // Keeps a model value inside the editor's range, because NumericUpDown throws on an
            // out-of-range Value. For example, 250000 gives 100000, and a quantity of -3 gives 0,
            // the default Minimum. A double outside decimal's range, or NaN, throws on the cast.
            return Math.Min(editor.Maximum, Math.Max(editor.Minimum, (decimal)value));
        }

        private void ShowUnderlying(object sender, PropertyChangedEventArgs e)
        {
            // Shows, for example, XYZ 101.25; F2 always gives two decimals, in the current
            // culture.
            underlyingLabel.Text = Model.Underlying.Name + " " + Model.Underlying.Last.ToString("F2");
        }

        /// <summary>
        /// Copies the spread, its generated data and validation into the bar.
        /// </summary>
        private void ShowModel(object sender, PropertyChangedEventArgs e)
        {
            // sender and e are ignored: any change in the spread, the generated info or the
            // validation redraws the whole bar.
            var spread = Model.Spread;
            var info = Model.GeneratedInfo;
            _showing = true;
            orderTypeComboBox.SelectedItem = spread.Type;
            routeComboBox.SelectedItem = spread.Route;
            durationComboBox.SelectedItem = spread.Duration;
            accountComboBox.SelectedItem = spread.Account;
            quantityEditor.Value = Clamp(quantityEditor, spread.Quantity);
            // Minimum is set before Value so that the clamp uses the new floor. Raising Minimum
            // above the current value moves the value up, and _showing keeps that change from
            // reaching EditorChanged.
            priceEditor.Minimum = (decimal)info.MinPrice;
            // Only Stop Market shows the stop price; every other type, Stop Limit included, shows
            // the limit price.
            priceEditor.Value = Clamp(priceEditor, spread.Type == "Stop Market" ? spread.StopPrice : spread.LimitPrice);
            priceEditor.Enabled = Model.Validation.LimitPrice || Model.Validation.StopPrice;
            titleLabel.Text = info.BarTitle;
            debitCreditLabel.Text = info.OrderCreditOrDebit;
            quoteLabel.Text = string.Format("Bid {0:F2}  Ask {1:F2}  Mid {2:F2}", spread.Bid, spread.Ask, spread.Mid);
            moveLabel.Text = spread.UnderlyingMoveRequired.ToString("F2");
            moveLabel.ImageIndex = spread.UnderlyingMoveImageIndex;
            _showing = false;
        }

        /// <summary>
        /// One handler serves the four drop-downs and both number editors, told apart by sender;
        /// any sender not matched earlier is taken as the price editor. The price is not written
        /// into the spread here but sent out through PriceChanged.
        /// </summary>
        private void EditorChanged(object sender, EventArgs e)
        {
            if (_showing)
                return;
            var spread = Model.Spread;
            if (sender == orderTypeComboBox)
                spread.Type = (string)orderTypeComboBox.SelectedItem;
            else if (sender == routeComboBox)
                spread.Route = (string)routeComboBox.SelectedItem;
            else if (sender == durationComboBox)
                spread.Duration = (string)durationComboBox.SelectedItem;
            else if (sender == accountComboBox)
                spread.Account = (string)accountComboBox.SelectedItem;
            else if (sender == quantityEditor)
                spread.Quantity = (int)quantityEditor.Value;
            else if (PriceChanged != null)
                PriceChanged(this, (double)priceEditor.Value);
        }

        private void PlaceButtonClick(object sender, EventArgs e)
        {
            if (PlaceOrder != null)
                PlaceOrder(this, Model.Spread);
        }

        private void ClearButtonClick(object sender, EventArgs e)
        {
            if (ClearOrder != null)
                ClearOrder(this, Model.Spread);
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
        /// Each drop-down and number editor sends its change event to EditorChanged. The BeginInit
        /// and EndInit pairs let the number editors take their settings before range checks apply.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            titleLabel = new LabelControl();
            debitCreditLabel = new LabelControl();
            underlyingLabel = new LabelControl();
            moveLabel = new LabelControl();
            quoteLabel = new LabelControl();
            orderTypeComboBox = new ComboBox();
            routeComboBox = new ComboBox();
            durationComboBox = new ComboBox();
            accountComboBox = new ComboBox();
            quantityEditor = new NumericUpDown();
            priceEditor = new NumericUpDown();
            infoPictureBox = new PictureBox();
            toolTip = new ToolTip(components);
            moveImageList = new ImageList(components);
            placeButton = new SimpleButton();
            clearButton = new SimpleButton();
            ((ISupportInitialize)quantityEditor).BeginInit();
            ((ISupportInitialize)priceEditor).BeginInit();
            ((ISupportInitialize)infoPictureBox).BeginInit();
            SuspendLayout();
            // 
            // titleLabel
            // 
            titleLabel.BackColor = Color.Transparent;
            titleLabel.Font = new Font(Font, FontStyle.Bold);
            titleLabel.ForeColor = Color.White;
            titleLabel.Location = new Point(6, 6);
            titleLabel.Name = "titleLabel";
            titleLabel.TabIndex = 0;
            // 
            // debitCreditLabel
            // 
            debitCreditLabel.BackColor = Color.Transparent;
            debitCreditLabel.Font = new Font(Font, FontStyle.Bold);
            debitCreditLabel.ForeColor = Color.White;
            debitCreditLabel.Location = new Point(380, 6);
            debitCreditLabel.Name = "debitCreditLabel";
            debitCreditLabel.TabIndex = 1;
            // 
            // underlyingLabel
            // 
            underlyingLabel.BackColor = Color.Transparent;
            underlyingLabel.ForeColor = Color.White;
            underlyingLabel.Location = new Point(480, 6);
            underlyingLabel.Name = "underlyingLabel";
            underlyingLabel.TabIndex = 2;
            // 
            // moveLabel
            // 
            moveLabel.AutoSize = false;
            moveLabel.BackColor = Color.Transparent;
            moveLabel.ForeColor = Color.White;
            moveLabel.ImageAlign = ContentAlignment.MiddleLeft;
            moveLabel.ImageList = moveImageList;
            moveLabel.Location = new Point(620, 4);
            moveLabel.Name = "moveLabel";
            moveLabel.Size = new Size(90, 18);
            moveLabel.TabIndex = 3;
            moveLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // moveImageList (down, up, none; the art is missing, so blank placeholders)
            // 
            moveImageList.ImageSize = new Size(16, 16);
            moveImageList.Images.Add(new Bitmap(16, 16));
            moveImageList.Images.Add(new Bitmap(16, 16));
            moveImageList.Images.Add(new Bitmap(16, 16));
            // 
            // orderTypeComboBox
            // 
            orderTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            orderTypeComboBox.Location = new Point(6, 28);
            orderTypeComboBox.Name = "orderTypeComboBox";
            orderTypeComboBox.Size = new Size(95, 21);
            orderTypeComboBox.TabIndex = 4;
            orderTypeComboBox.SelectedIndexChanged += new EventHandler(EditorChanged);
            // 
            // routeComboBox
            // 
            routeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            routeComboBox.Location = new Point(107, 28);
            routeComboBox.Name = "routeComboBox";
            routeComboBox.Size = new Size(95, 21);
            routeComboBox.TabIndex = 5;
            routeComboBox.SelectedIndexChanged += new EventHandler(EditorChanged);
            // 
            // durationComboBox
            // 
            durationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            durationComboBox.Location = new Point(208, 28);
            durationComboBox.Name = "durationComboBox";
            durationComboBox.Size = new Size(60, 21);
            durationComboBox.TabIndex = 6;
            durationComboBox.SelectedIndexChanged += new EventHandler(EditorChanged);
            // 
            // accountComboBox
            // 
            accountComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            accountComboBox.Location = new Point(274, 28);
            accountComboBox.Name = "accountComboBox";
            accountComboBox.Size = new Size(95, 21);
            accountComboBox.TabIndex = 7;
            accountComboBox.SelectedIndexChanged += new EventHandler(EditorChanged);
            // 
            // quantityEditor
            // 
            quantityEditor.Location = new Point(375, 28);
            quantityEditor.Maximum = new decimal(100000);
            quantityEditor.Name = "quantityEditor";
            quantityEditor.Size = new Size(60, 20);
            quantityEditor.TabIndex = 8;
            quantityEditor.ValueChanged += new EventHandler(EditorChanged);
            // 
            // priceEditor
            // 
            priceEditor.DecimalPlaces = 2;
            priceEditor.Increment = new decimal(0.01);
            priceEditor.Location = new Point(441, 28);
            priceEditor.Maximum = new decimal(100000);
            priceEditor.Name = "priceEditor";
            priceEditor.Size = new Size(70, 20);
            priceEditor.TabIndex = 9;
            priceEditor.ValueChanged += new EventHandler(EditorChanged);
            // 
            // quoteLabel
            // 
            quoteLabel.BackColor = Color.Transparent;
            quoteLabel.ForeColor = Color.White;
            quoteLabel.Location = new Point(517, 32);
            quoteLabel.Name = "quoteLabel";
            quoteLabel.TabIndex = 10;
            // 
            // infoPictureBox
            // 
            infoPictureBox.BackColor = Color.Transparent;
            infoPictureBox.Image = Properties.Resources.information22x22;
            infoPictureBox.Location = new Point(720, 27);
            infoPictureBox.Name = "infoPictureBox";
            infoPictureBox.Size = new Size(22, 22);
            infoPictureBox.TabIndex = 11;
            infoPictureBox.TabStop = false;
            // 
            // placeButton
            // 
            placeButton.ForeColor = Color.White;
            placeButton.Location = new Point(750, 26);
            placeButton.Name = "placeButton";
            placeButton.Size = new Size(75, 24);
            placeButton.TabIndex = 12;
            placeButton.Text = "Place";
            placeButton.Click += new EventHandler(PlaceButtonClick);
            // 
            // clearButton
            // 
            clearButton.ForeColor = Color.White;
            clearButton.Location = new Point(831, 26);
            clearButton.Name = "clearButton";
            clearButton.Size = new Size(75, 24);
            clearButton.TabIndex = 13;
            clearButton.Text = "Clear";
            clearButton.Click += new EventHandler(ClearButtonClick);
            // 
            // SpreadOrderControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImageLayout = ImageLayout.Stretch;
            Controls.Add(titleLabel);
            Controls.Add(debitCreditLabel);
            Controls.Add(underlyingLabel);
            Controls.Add(moveLabel);
            Controls.Add(orderTypeComboBox);
            Controls.Add(routeComboBox);
            Controls.Add(durationComboBox);
            Controls.Add(accountComboBox);
            Controls.Add(quantityEditor);
            Controls.Add(priceEditor);
            Controls.Add(quoteLabel);
            Controls.Add(infoPictureBox);
            Controls.Add(placeButton);
            Controls.Add(clearButton);
            Name = "SpreadOrderControl";
            Size = new Size(914, 56);
            ((ISupportInitialize)quantityEditor).EndInit();
            ((ISupportInitialize)priceEditor).EndInit();
            ((ISupportInitialize)infoPictureBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
