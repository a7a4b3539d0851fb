/*
 * Opens a window holding one order bar and fills the bar's data model with account, duration,
 * route and order type lists, their defaults, an underlying and a four-leg sample spread. It then
 * writes each order that the model reports as placed or cleared to the console until the window
 * closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using OrderEntryControls;

namespace OrderBar
{
    /// <summary>
    /// A host of the order bar: fills its settings, underlying and a sample spread, and prints the
    /// orders that it places and clears.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            var bar = new SpreadOrderControl();
            bar.Dock = DockStyle.Fill;
            var form = new Form();
            form.Text = "Order Bar";
            // The window's client area takes the bar's designed size of 914 by 56 before the
            // docked bar fills it.
            form.ClientSize = bar.Size;
            form.Controls.Add(bar);

            var model = bar.ViewModel.DataModel;
            var settings = model.OrderSettings;
            settings.Accounts = new BindingList<string> { "SIM15232", "SIM20001" };
            settings.Durations = new BindingList<string> { "Day", "GTC" };
            settings.Routes = new BindingList<string> { "Intelligent", "Direct" };
            foreach (var type in new[] { "Market", "Limit", "Stop Market", "Stop Limit" })
                settings.OrderTypes.Add(type);
            settings.DefaultAccount = "SIM15232";
            settings.DefaultDuration = "Day";
            settings.DefaultOrderType = "Limit";
            settings.DefaultRoute = "Intelligent";
            // The spread below sets no route, duration or account, so the bar's GiveDefaults takes
            // these defaults where those values are empty. Its quantity of 5 is kept, and the
            // quantity editor steps by 5.
            settings.DefaultQuantity = 5;
            settings.QuantityIncrement = 5;

            model.Underlying.Name = "XYZ";
            model.Underlying.Last = 101.25;

            var spread = new SpreadInfo();
            spread.Name = "BUY 5 XYZ Iron Condor";
            spread.Type = "Limit";
            spread.LimitPrice = 1.00;
            spread.Quantity = 5;
            spread.BigPoint = 100;
            spread.Bid = 0.95;
            spread.Ask = 1.05;
            spread.Mid = 1.00;
            var expiry = DateTime.Today.AddMonths(1);
            spread.Legs.Add(new LegInfo("XYZ", expiry, 90, 1, "Short", 5) { IsOption = true });
            spread.Legs.Add(new LegInfo("XYZ", expiry, 85, 1, "Buy", 5) { IsOption = true });
            spread.Legs.Add(new LegInfo("XYZ", expiry, 110, 0, "Short", 5) { IsOption = true });
            spread.Legs.Add(new LegInfo("XYZ", expiry, 115, 0, "Buy", 5) { IsOption = true });
            model.Spread = spread;
            settings.Activate = true;

            // Composite formatting prints a double in its shortest form, so a limit price of 1.00
            // shows as 1 and an unset stop price shows as 0.
            model.PlaceOrder += (sender, order) =>
                Console.WriteLine("Placed: {0}, {1}, limit {2}, stop {3}, quantity {4}, {5}, {6}, {7}", order.Name,
                                  order.Type, order.LimitPrice, order.StopPrice, order.Quantity, order.Route,
                                  order.Duration, order.Account);
            model.ClearOrder += (sender, order) => Console.WriteLine("Cleared: {0}", order.Name);
            // Run blocks until the form closes, so both handlers must be attached before it.
            Application.Run(form);
        }
    }
}
