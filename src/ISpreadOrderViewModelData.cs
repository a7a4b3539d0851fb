/*
 * Observable flags for which prices an order needs, plus the underlying symbol's name and last
 * price.
 */
using System.ComponentModel;

namespace OrderEntryControls
{
  public interface IValidation : INotifyPropertyChanged
  {
    bool LimitPrice { get; set; }
    bool StopPrice { get; set; }
    ISynchronizeInvoke Synchronize { get; set; }
  }

  public interface IUnderlyingSymbolInfo : INotifyPropertyChanged
  {
    string Name { get; set; }
    double Last { get; set; }
    ISynchronizeInvoke Synchronize { get; set; }
  }
}
