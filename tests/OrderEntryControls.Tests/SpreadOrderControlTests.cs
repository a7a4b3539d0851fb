/*
 * Tests for the spread order bar, run against a real shown form so that bindings, tooltips and
 * painted colours behave as they do in a host. Each test fills the bar's order settings, assigns a
 * spread through the bar's own data model, and then either changes the model and reads the bar's
 * controls, or edits the controls and reads the spread back. Placing an order goes through the
 * confirm dialog, which the Ui helper answers from a timer while the click is still running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace OrderEntryControls.Tests
{
    /// <summary>
    /// Each test runs the order bar on a shown form, as a host does.
    /// </summary>
    public class SpreadOrderControlTests : IDisposable
    {
        /// <summary>
        /// Every leg uses this expiry, so expected leg texts build their month with the same "MMM"
        /// format rather than a fixed month name.
        /// </summary>
        private static readonly DateTime Expiry = new DateTime(2027, 1, 15);
        private readonly Form _form = new Form();
        private readonly SpreadOrderControl _bar = new SpreadOrderControl();
        private readonly IOrderDataModel _model;

        /// <summary>
        /// xUnit builds a fresh instance for each test, so every test starts with a new form, bar
        /// and settings.
        /// </summary>
        public SpreadOrderControlTests()
        {
            _form.Controls.Add(_bar);
            _form.Show();
            // Tests work only through the model the bar already holds, so every change they make
            // is one the bar observes.
            _model = _bar.ViewModel.DataModel;
            var settings = _model.OrderSettings;
            foreach (var type in new[] {"Market", "Limit", "Stop Market", "Stop Limit"})
                settings.OrderTypes.Add(type);
            settings.DefaultOrderType = "Stop Limit";
            settings.DefaultRoute = "Direct";
            settings.DefaultDuration = "GTC";
            settings.DefaultAccount = "SIM2";
            settings.DefaultQuantity = 3;
            // The defaults differ from the values Assign gives a spread, so a test can tell
            // whether a control shows the spread's value or the default.
            settings.Routes = new BindingList<string> {"Intelligent", "Direct"};
            settings.Durations = new BindingList<string> {"Day", "GTC"};
            settings.Accounts = new BindingList<string> {"SIM1", "SIM2"};
            _model.Underlying.Name = "XYZ";
        }

        public void Dispose()
        {
            // Disposing the form also disposes the bar it contains.
            _form.Dispose();
        }

        /// <summary>
        /// A spread of one leg an action, each for 5 contracts of the XYZ 100 put.
        /// </summary>
        private ISpreadInfo Assign(string name, string type, double limit, params string[] actions)
        {
            var spread = new SpreadInfo();
            spread.Name = name;
            spread.Type = type;
            spread.LimitPrice = limit;
            spread.Quantity = 5;
            spread.BigPoint = 100;
            spread.Bid = 0.9;
            spread.Ask = 1.1;
            spread.Mid = 1.0;
            spread.Route = "Intelligent";
            spread.Duration = "Day";
            spread.Account = "SIM1";
            foreach (var action in actions)
                spread.Legs.Add(new LegInfo("XYZ", Expiry, 100, 1, action, 5) {IsOption = true});
            _model.Spread = spread;
            return spread;
        }

        private ISpreadInfo AssignCondor()
        {
            // The first leg is "Short", which the bar renders as "Sell to Open", and the limit of
            // 1.0 makes this a debit order.
            return Assign("BUY 5 XYZ Iron Condor", "Limit", 1.0, "Short", "Buy", "Short", "Buy");
        }

        private static Color Top(Control control)
        {
            // Reads the top-left pixel of the painted background, and assumes the control's
            // background image is a Bitmap.
            return ((Bitmap)control.BackgroundImage).GetPixel(0, 0);
        }

        private static bool IsGreen(Control control)
        {
            // Green means the green channel beats the red one; the place button is green for a
            // debit or a zero mid and not green for a credit.
            return Top(control).G > Top(control).R;
        }

        private List<string> Place(string button)
        {
            // The answer timer is armed before the click, because the dialog's rows are collected
            // by its tick while the dialog is open and are read only after the click returns.
            var rows = Ui.Answer(button);
            _bar.placeButton.PerformClick();
            return rows;
        }

        [Fact]
        public void SettingsFillTheDropDownsGiveTheDefaultsAndRebindOnChange()
        {
            var spread = new SpreadInfo();
            spread.Name = "BUY 1 XYZ";
            _model.Spread = spread;
            Assert.Equal(4, _bar.orderTypeComboBox.Items.Count);
            Assert.Equal("Stop Limit", _bar.orderTypeComboBox.SelectedItem);
            Assert.Equal("Direct", _bar.routeComboBox.SelectedItem);
            Assert.Equal("GTC", _bar.durationComboBox.SelectedItem);
            Assert.Equal("SIM2", _bar.accountComboBox.SelectedItem);
            Assert.Equal(3m, _bar.quantityEditor.Value);
            // The new spread had no route, so it takes the default route from the settings.
            Assert.Equal("Direct", spread.Route);

            // Replacing the whole list still keeps SIM2 selected, because the list it holds has
            // changed but the default has not.
            _model.OrderSettings.Accounts = new BindingList<string> {"SIM1", "SIM2", "SIM3"};
            _model.OrderSettings.QuantityIncrement = 5;
            Assert.Equal(3, _bar.accountComboBox.Items.Count);
            Assert.Equal("SIM2", _bar.accountComboBox.SelectedItem);
            Assert.Equal(5m, _bar.quantityEditor.Increment);
            _model.OrderSettings.OrderTypes = new BindingList<string> {"Market", "Limit"};
            Assert.Equal(2, _bar.orderTypeComboBox.Items.Count);
        }

        [Fact]
        public void AnAssignedSpreadIsShown()
        {
            AssignCondor();
            // The first word "BUY" becomes "Buy to Open" in the title, and the rest of the name is
            // kept.
            Assert.Equal("Order Bar:  Buy to Open 5 XYZ Iron Condor", _bar.titleLabel.Text);
            Assert.Equal("Bid 0.90  Ask 1.10  Mid 1.00", _bar.quoteLabel.Text);
            Assert.Equal("Limit", _bar.orderTypeComboBox.SelectedItem);
            Assert.Equal("Day", _bar.durationComboBox.SelectedItem);
            var legs = _bar.toolTip.GetToolTip(_bar.infoPictureBox).Split('\n');
            Assert.Equal(4, legs.Length);
            Assert.Equal("Sell to Open 5 XYZ " + Expiry.ToString("MMM") + " 100.00 Put", legs[0].Trim());
            Assert.Equal("DEBIT", _bar.debitCreditLabel.Text);
            Assert.True(IsGreen(_bar.placeButton));
            Assert.True(_bar.priceEditor.Enabled);
            Assert.Equal(1m, _bar.priceEditor.Value);
            // A debit price can go down to zero, while the credit spread below gets a minimum of
            // 0.01 and a disabled editor because its type is Market.
            Assert.Equal(0m, _bar.priceEditor.Minimum);

            Assign("SHORT 5 XYZ Jan 100 Put", "Market", 0, "Short");
            Assert.Equal("CREDIT", _bar.debitCreditLabel.Text);
            Assert.False(IsGreen(_bar.placeButton));
            Assert.Equal(0.01m, _bar.priceEditor.Minimum);
            Assert.False(_bar.priceEditor.Enabled);
        }

        [Fact]
        public void APriceTypedGoesToThePriceOfTheOrderTypeAndItsSignGivesDebitOrCredit()
        {
            var spread = AssignCondor();
            // The editor writes to the limit for Limit, to the stop for Stop Market, to both for
            // Stop Limit, and to neither for Market.
            _bar.priceEditor.Value = 1.25m;
            Assert.Equal(1.25, spread.LimitPrice);
            _bar.orderTypeComboBox.SelectedItem = "Stop Market";
            _bar.priceEditor.Value = 0.75m;
            Assert.Equal(0.75, spread.StopPrice);
            Assert.Equal(1.25, spread.LimitPrice);
            _bar.orderTypeComboBox.SelectedItem = "Stop Limit";
            _bar.priceEditor.Value = 0.5m;
            Assert.Equal(0.5, spread.StopPrice);
            Assert.Equal(0.5, spread.LimitPrice);
            _bar.orderTypeComboBox.SelectedItem = "Market";
            _bar.priceEditor.Value = 2m;
            Assert.Equal(0.5, spread.StopPrice);
            Assert.Equal(0.5, spread.LimitPrice);

            Assert.Equal("DEBIT", _bar.debitCreditLabel.Text);
            // Debit or credit follows the sign of Mid: below zero shows CREDIT, and exactly zero
            // blanks the label and turns the place button green again.
            spread.Mid = -0.5;
            Assert.Equal("CREDIT", _bar.debitCreditLabel.Text);
            Assert.False(IsGreen(_bar.placeButton));
            spread.Mid = -0.7;
            Assert.Equal("CREDIT", _bar.debitCreditLabel.Text);
            spread.Mid = 0;
            Assert.Equal("", _bar.debitCreditLabel.Text);
            Assert.True(IsGreen(_bar.placeButton));
        }

        [Fact]
        public void EditsInTheBarReachTheSpreadAndASingleLegFollowsTheQuantity()
        {
            var spread = AssignCondor();
            _bar.orderTypeComboBox.SelectedItem = "Stop Market";
            _bar.routeComboBox.SelectedItem = "Direct";
            _bar.durationComboBox.SelectedItem = "GTC";
            _bar.accountComboBox.SelectedItem = "SIM2";
            _bar.quantityEditor.Value = 7;
            Assert.Equal(new object[] {"Stop Market", "Direct", "GTC", "SIM2", 7},
                         new object[] {spread.Type, spread.Route, spread.Duration, spread.Account, spread.Quantity});
            // With four legs the legs keep their own quantity of 5.
            Assert.Equal(5, spread.Legs[0].Quantity);

            // With a single leg, the leg quantity follows the bar, and the number in the name is
            // rewritten from 5 to 10.
            spread = Assign("BUY 5 XYZ Jan 100 Put", "Limit", 2, "Buy");
            _bar.quantityEditor.Value = 10;
            Assert.Equal(10, spread.Legs[0].Quantity);
            Assert.Equal("BUY 10 XYZ Jan 100 Put", spread.Name);
            Assert.Equal("Order Bar:  Buy to Open 10 XYZ Jan 100 Put", _bar.titleLabel.Text);

            // With no name, the leg still follows the quantity, but the title falls back to plain
            // "Order Bar".
            spread = Assign(null, "Limit", 2, "Buy");
            _bar.quantityEditor.Value = 4;
            Assert.Equal(4, spread.Legs[0].Quantity);
            Assert.Equal("Order Bar", _bar.titleLabel.Text);
        }

        [Fact]
        public void PlaceShowsTheSummaryAndOnlyYesRaisesPlaceOrder()
        {
            var spread = AssignCondor();
            ISpreadInfo placed = null;
            _model.PlaceOrder += (sender, order) => placed = order;
            // Hiding the dialog must not raise PlaceOrder; only the OK button does.
            Place("hideButton");
            Assert.Null(placed);

            var rows = Place("OKButton");
            Assert.Same(spread, placed);
            var month = Expiry.ToString("MMM");
            // The estimated cost is the price times quantity times big point: 1.00 × 5 × 100 =
            // 500.00.
            Assert.Equal(new[]
                             {
                                 "BUY 5 XYZ Iron Condor @ 1 Limit", "  Sell to Open 5 XYZ " + month + " 100.00 Put",
                                 "  Buy to Open 5 XYZ " + month + " 100.00 Put", "  Sell to Open 5 XYZ " + month + " 100.00 Put",
                                 "  Buy to Open 5 XYZ " + month + " 100.00 Put", "Route : Intelligent", "Duration : Day",
                                 "Account : SIM1", "Estimated Price : 1.00", "Estimated Cost : 500.00"
                             }, rows);
        }

        [Fact]
        public void ClearRaisesClearOrderWithTheSpread()
        {
            var spread = AssignCondor();
            ISpreadInfo cleared = null;
            _model.ClearOrder += (sender, order) => cleared = order;
            // The event carries the same spread instance that was assigned.
            _bar.clearButton.PerformClick();
            Assert.Same(spread, cleared);
        }

        [Fact]
        public void ActivateColoursTheBarAndDeactivateResetsTheOrder()
        {
            var spread = AssignCondor();
            _model.OrderSettings.Activate = true;
            // Active means a bar whose blue beats its red and a clear button whose red beats its
            // blue.
            Assert.True(Top(_bar).B > Top(_bar).R);
            Assert.True(Top(_bar.clearButton).R > Top(_bar.clearButton).B);
            Assert.Equal(_model.GeneratedInfo.LegsDesc, _bar.toolTip.GetToolTip(_bar.infoPictureBox));

            // Deactivating paints the bar black and the buttons in the grey below, empties the
            // tooltip, and resets the spread's name and prices.
            _model.OrderSettings.Activate = false;
            var grey = Color.FromArgb(255, 171, 171, 174).ToArgb();
            Assert.Equal(Color.Black.ToArgb(), Top(_bar).ToArgb());
            Assert.Equal(grey, Top(_bar.clearButton).ToArgb());
            Assert.Equal(grey, Top(_bar.placeButton).ToArgb());
            Assert.Equal("", _bar.toolTip.GetToolTip(_bar.infoPictureBox));
            Assert.Equal("", spread.Name);
            Assert.Equal(new[] {0.0, 0.0, 0.0}, new[] {spread.LimitPrice, spread.StopPrice, spread.Mid});
            Assert.Equal("Order Bar", _bar.titleLabel.Text);
        }

        [Fact]
        public void UnderlyingQuotesAreShownOnTheBarsThread()
        {
            var spread = AssignCondor();
            // Only the image index is checked here, before and after the required move is set.
            Assert.Equal(2, _bar.moveLabel.ImageIndex);
            _model.Underlying.Last = 101.25;
            Assert.Equal("XYZ 101.25", _bar.underlyingLabel.Text);

            var threads = new List<int>();
            _model.Underlying.PropertyChanged += (sender, e) => threads.Add(Thread.CurrentThread.ManagedThreadId);
            // The quote is set from a worker thread, and the handler records the thread it runs
            // on.
            var feed = new Thread(() => _model.Underlying.Last = 102.5);
            feed.Start();
            feed.Join();
            // Pump runs the message loop for at most five seconds, so a change that never reaches
            // the UI thread fails the assertion instead of hanging the test.
            Ui.Pump(() => threads.Count > 0);
            Assert.Equal(new[] {Thread.CurrentThread.ManagedThreadId}, threads);
            Assert.Equal("XYZ 102.50", _bar.underlyingLabel.Text);

            spread.UnderlyingMoveRequired = 1.5;
            Assert.Equal("1.50", _bar.moveLabel.Text);
            Assert.Equal(1, _bar.moveLabel.ImageIndex);
        }

        [Fact]
        public void TheTitleMapsOnlyTheFirstWordOfTheName()
        {
            var spread = AssignCondor();
            var names = new[]
                            {
                                "SELL 2 XYZ", "Sell to Close 2 XYZ", "SHORT 2 XYZ", "Sell to Open 2 XYZ", "COVER 2 XYZ",
                                "Buy to Close 2 XYZ", "2 BUY XYZ", "2 BUY XYZ"
                            };
            // The names come in pairs of input and expected title, so the loop steps by two; "2
            // BUY XYZ" stays unchanged because its first word is not an action.
            for (var i = 0; i < names.Length; i += 2)
            {
                spread.Name = names[i];
                Assert.Equal("Order Bar:  " + names[i + 1], _bar.titleLabel.Text);
            }
        }

        [Fact]
        public void TheSummaryPricesEachOrderTypeAndSignsTheCost()
        {
            var spread = AssignCondor();
            // Stop and limit differ, so each headline shows which price its order type uses.
            spread.StopPrice = 1.2;
            spread.LimitPrice = 1.5;
            var headlines = new Dictionary<string, string>
                                {
                                    {"Market", "@ Market"}, {"Limit", "@ 1.5 Limit"}, {"Stop Market", "@ 1.2 Stop Market"},
                                    {"Stop Limit", "@ 1.2 Stop 1.5 Limit"}
                                };
            foreach (var headline in headlines)
            {
                spread.Type = headline.Key;
                Assert.Equal("BUY 5 XYZ Iron Condor " + headline.Value, Place("hideButton")[0]);
            }

            spread.Type = "Limit";
            spread.LimitPrice = -0.4;
            // With a limit of -0.4, the summary shows a credit of 0.4 × 5 × 100 = 200.00.
            Assert.Equal("Estimated Credit : 200.00", Place("hideButton")[9]);
            Assign("BUY 5 XYZ Jan 100 Put", "Market", 0, "Buy");
            // For Market, a buy is costed at the ask, 1.1 × 5 × 100 = 550.00, and a short below is
            // credited at the bid, 0.9 × 5 × 100 = 450.00.
            Assert.Equal("Estimated Cost : 550.00", Place("hideButton")[6]);
            Assign("SHORT 5 XYZ Jan 100 Put", "Market", 0, "Short");
            Assert.Equal("Estimated Credit : 450.00", Place("hideButton")[6]);
        }
    }
}
