/*
 * Declares the event signatures and the contracts between the order controls. The view model
 * exposes an IOrderDataModel. The internal control interface binds data, sets colours and raises
 * price, place and clear events. The data model raises place and clear with the spread concerned.
 */
using System.Drawing;

namespace OrderEntryControls
{
  public delegate void OnPlaceOrder(object sender, ISpreadInfo spread);
  public delegate void OnClearOrder(object sender, ISpreadInfo spread);
  public delegate void OnPriceChange(object sender, double value);

  public interface ISpreadViewModel
  {
    IOrderDataModel DataModel { get; }
  }

  internal interface ISpreadOrderControlInterface
  {
    void BindOrderSettings();
    void BindUnderlyingSymbol();
    void BindSpreadInfo();

    void SetBackgroundColor(Color col1, Color col2);
    void SetPlaceOrderColor(Color col1, Color col2);
    void SetCancelColor(Color col1, Color col2);
    void SetDetailOrderDesc(bool enableToolTip,string legs);
       
    event OnPriceChange PriceChanged;

    event OnPlaceOrder PlaceOrder;
    event OnClearOrder ClearOrder;
  }

  public interface IOrderDataModel
  {
    IOrderSettings OrderSettings { get; }
    /// <summary>
    /// Settable so a caller can swap the spread being edited.
    /// </summary>
    ISpreadInfo Spread { get; set; }
    IUnderlyingSymbolInfo Underlying { get; }
    IValidation Validation { get; }
    IGeneratedData GeneratedInfo { get; }

    event OnPlaceOrder PlaceOrder;
    event OnClearOrder ClearOrder;
  }
}
