/*
 * Observable contracts for order settings, for a spread and for a single leg. The settings hold
 * choice lists with their defaults, a quantity step and activation. The spread holds prices, order
 * type, routing and its legs. Each of the three also carries an ISynchronizeInvoke.
 */
using System.ComponentModel;

namespace OrderEntryControls
{
  public interface IOrderSettings : INotifyPropertyChanged
  {
    BindingList<string> Accounts { get; set; }
    BindingList<string> Durations { get; set; }
    BindingList<string> OrderTypes { get; set; }
    BindingList<string> Routes { get; set; }
    string DefaultAccount { get; set; }
    string DefaultDuration { get; set; }
    string DefaultOrderType { get; set; }
    string DefaultRoute { get; set; }
    int DefaultQuantity { get; set; }
    bool Activate { get; set; }
    ISynchronizeInvoke Synchronize { get; set; }
    int QuantityIncrement { get; set; }
  }

  public interface ISpreadInfo : INotifyPropertyChanged
  {
    string Name { get; set; }
    double Bid { get; set; }
    double Ask { get; set; }
    double Mid { get; set; }
    double BigPoint { get; set; }
    string Type { get; set; }
    double LimitPrice { get; set; }
    double StopPrice { get; set; }
    string Route { get; set; }
    string Duration { get; set; }
    string Account { get; set; }
    int Quantity { get; set; }
    /// <summary>
    /// Derived from the legs; DataModel treats a single-leg spread's price as a sign only.
    /// </summary>
    bool IsSingleLeg { get; }
    bool IsClosing { get; }
    int UnderlyingMoveImageIndex { get; set; }
    double UnderlyingMoveRequired { get; set; }
    BindingList<ILegInfo> Legs { get; set; }
    ISynchronizeInvoke Synchronize { get; set; }
  }

  public interface ILegInfo : INotifyPropertyChanged
  {
    string Symbol { get; set; }
    System.DateTime ExpirationDate { get; set; }
    double StrikePrice { get; set; }
    /// <summary>
    /// DataModel shows 1 as Put and any other value as Call.
    /// </summary>
    int PutOrCall { get; set; }
    /// <summary>
    /// DataModel recognises Buy, Sell, Short and Cover, compared case-sensitively.
    /// </summary>
    string Action { get; set; }
    ISynchronizeInvoke Synchronize { get; set; }
    int Quantity { get; set; }
    bool IsOption { get; set; }
  }
}
