/*
 * Read side of the derived order bar values: title, button colours, debit or credit label, legs
 * text and minimum price.
 */
using System.ComponentModel;
using System.Drawing;

namespace OrderEntryControls
{
  public interface IGeneratedData : INotifyPropertyChanged
  {
    string BarTitle { get; }
    Color PlaceOrderColor1 { get; set; }
    Color PlaceOrderColor2 { get; set; }
    string OrderCreditOrDebit { get; }
    string LegsDesc { get; set; }
    double MinPrice { get; }
    void Enable(bool bEnable);
  }
}
