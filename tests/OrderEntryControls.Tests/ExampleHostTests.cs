/*
 * Runs the OrderBar example's entry point in this process and drives it from a Windows Forms timer
 * that fires inside its message loop. The timer reads the window and bar titles, places twice
 * (once answered with OKButton and once with hideButton), clears, and closes the form. Console
 * output is captured and checked for one placed and one cleared order.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace OrderEntryControls.Tests
{
    public class ExampleHostTests
    {
        [Fact]
        public void TheExampleShowsTheBarAndPrintsPlacedAndClearedOrders()
        {
            var output = new StringWriter();
            var standardOutput = Console.Out;
            string window = null, title = null;
            var timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                var form = Application.OpenForms[0];
                var bar = (SpreadOrderControl)form.Controls[0];
                // Stopped first so that the tick does not run again while the steps below are in
                // progress.
                timer.Stop();
                window = form.Text;
                title = bar.titleLabel.Text;
                Ui.Answer("OKButton");
                bar.placeButton.PerformClick();
                Ui.Answer("hideButton");
                bar.placeButton.PerformClick();
                bar.clearButton.PerformClick();
                form.Close();
            };
            timer.Start();
            Console.SetOut(output);
            try
            {
                Assembly.Load("OrderBar").EntryPoint.Invoke(null, null);
            }
            finally
            {
                Console.SetOut(standardOutput);
            }
            Assert.Equal("Order Bar", window);
            Assert.Equal("Order Bar:  Buy to Open 5 XYZ Iron Condor", title);
            Assert.Equal("Placed: BUY 5 XYZ Iron Condor, Limit, limit 1, stop 0, quantity 5, Intelligent, Day, SIM15232" +
                         Environment.NewLine + "Cleared: BUY 5 XYZ Iron Condor" + Environment.NewLine, output.ToString());
        }
    }
}
