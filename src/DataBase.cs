/*
 * Holds the observable data behind an order-entry control and the view model that connects it to
 * that control. NotifyPropertyChangeImpl is the shared base: setters call RaisePropertyChanged,
 * which checks the name through TypeDescriptor and then invokes handlers. When a Synchronize
 * target needs invoking, the handlers are posted to that target's thread instead.
 * UnderlyingSymbolInfo, OrderSettings and LegInfo store a new value and notify only when it
 * differs from the old one. SpreadOrderViewModel owns a DataModel, and Init must run before its
 * Bind methods, because they dereference the control that Init stores.
 */
using System.ComponentModel;
using System.Drawing;

namespace OrderEntryControls
{
    /// <summary>
    /// Implements INotifyPropertyChang{ed/ing} raising methods.
    /// </summary>
    public class NotifyPropertyChangeImpl : INotifyPropertyChanged
    {
        /// <summary>
        /// Event raised when a property is changed on a component.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Null means handlers run on whichever thread calls the setter. When set, notifications
        /// are marshalled to its thread whenever InvokeRequired is true.
        /// </summary>
        public ISynchronizeInvoke Synchronize { get; set; }

        /// <summary>
        /// Actually raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property which is changed</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // The check runs after the setter has already stored the new value, so a misspelt name
            // throws InvalidOperationException while leaving the field changed and no handler
            // notified.
            CheckPropertyName(propertyName);
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_propertyChanged != null)
            {
                if (Synchronize != null && Synchronize.InvokeRequired)
                {
                    // BeginInvoke posts this same method to the target thread, where
                    // InvokeRequired is false and the handlers run directly. Because the post is
                    // asynchronous, the setter returns before any handler sees the change.
                    Synchronize.BeginInvoke(new System.Action<PropertyChangedEventArgs>((args) => OnPropertyChanged(args)),
                                            new object[] {e});
                    // Without this return the handlers would also run immediately on the wrong
                    // thread, and so twice.
                    return;
                }
                _propertyChanged(this, e);
            }
        }

        /// <summary>
        /// Kept out of serialization, so a serialized object carries its values but none of its
        /// subscribers.
        /// </summary>
        [System.NonSerialized] private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Checks that property with specified name actually exists.
        /// </summary>
        /// <param name="propertyName">Name of the property to check</param>
        private void CheckPropertyName(string propertyName)
        {
            // The property must point to an actual property.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(this)[propertyName];
            // Checks names against the instance's TypeDescriptor properties, so a name that exists
            // only as a field is also rejected.
            if (descriptor == null)
                throw new System.InvalidOperationException(string.Format(null,
                                                                         "The property with the propertyName '{0}' doesn't exist.",
                                                                         propertyName));
        }
    }

    /// <summary>
    /// Symbol name and last price, raising "Name" and "Last" through the shared base.
    /// </summary>
    public class UnderlyingSymbolInfo : NotifyPropertyChangeImpl, IUnderlyingSymbolInfo
    {
        private string _name;
        private double _last;
        public string Name
        {
            get { return _name; }
            set
            {
                // String == compares contents, so assigning an equal string or null twice raises
                // nothing.
                if (_name == value)
                    return;
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public double Last
        {
            get { return _last; }
            set
            {
                // double.Epsilon is the smallest positive double, so only an exactly equal value
                // is skipped. NaN never compares below it, so assigning NaN always notifies.
                if (System.Math.Abs(_last - value) < double.Epsilon)
                    return;
                _last = value;
                RaisePropertyChanged("Last");
            }
        }
    }

    /// <summary>
    /// Lists and defaults that feed the order-entry fields. Every setter notifies under the
    /// property's own name, which the view model switches on.
    /// </summary>
    public class OrderSettings : NotifyPropertyChangeImpl, IOrderSettings
    {
        public BindingList<string> Accounts
        {
            get { return _accounts; }
            set
            {
                // List properties compare by reference, so adding items to an existing list raises
                // no PropertyChanged here; only assigning another instance does.
                if (ReferenceEquals(_accounts, value))
                    return;
                _accounts = value;
                RaisePropertyChanged("Accounts");
            }
        }

        public BindingList<string> Durations
        {
            get { return _durations; }
            set
            {
                if (ReferenceEquals(_durations, value))
                    return;
                _durations = value;
                RaisePropertyChanged("Durations");
            }
        }

        public BindingList<string> OrderTypes
        {
            get { return _orderTypes; }
            set
            {
                if (ReferenceEquals(_orderTypes, value))
                    return;
                _orderTypes = value;
                RaisePropertyChanged("OrderTypes");
            }
        }

        public string DefaultAccount
        {
            get { return _defaultAccount; }
            set
            {
                if (_defaultAccount == value) return;
                _defaultAccount = value;
                RaisePropertyChanged("DefaultAccount");
            }
        }

        public string DefaultDuration
        {
            get { return _defaultDuration; }
            set
            {
                if (_defaultDuration == value) return;
                _defaultDuration = value;
                RaisePropertyChanged("DefaultDuration");
            }
        }

        public string DefaultOrderType
        {
            get { return _defaultOrderType; }
            set
            {
                if (_defaultOrderType == value) return;
                _defaultOrderType = value;
                RaisePropertyChanged("DefaultOrderType");
            }
        }
        public int DefaultQuantity
        {
            get { return _defaultQuantity; }
            set
            {
                if (_defaultQuantity == value) return;
                _defaultQuantity = value;
                RaisePropertyChanged("DefaultQuantity");
            }
        }

        public bool Activate
        {
            get { return _activate; }
            set
            {
                if (_activate == value)
                    return;
                _activate = value;
                RaisePropertyChanged("Activate");
            }
        }

        public int QuantityIncrement
        {
            get { return _qtyInc; }
            set
            {
                if (value == _qtyInc)
                    return;
                _qtyInc = value;
                RaisePropertyChanged("QuantityIncrement");
            }
        }

        public string DefaultRoute
        {
            get { return _defaultRoute; }
            set
            {
                if (_defaultRoute == value)
                    return;
                _defaultRoute = value;
                RaisePropertyChanged("DefaultRoute");
            }
        }

        public BindingList<string> Routes
        {
            get { return _routes; }
            set
            {
                // BindingList has no == overload, so this is the same reference test as the other
                // lists.
                if (_routes == value)
                    return;
                _routes = value;
                RaisePropertyChanged("Routes");
            }
        }
        /// <summary>
        /// Lists start empty rather than null, so binding before any assignment sees zero items.
        /// </summary>
        private BindingList<string> _accounts = new BindingList<string>();
        private BindingList<string> _durations = new BindingList<string>();
        private BindingList<string> _orderTypes = new BindingList<string>();
        private string _defaultAccount;
        private string _defaultDuration;
        private string _defaultOrderType;
        private string _defaultRoute;
        private int _defaultQuantity;
        private bool _activate;
        /// <summary>
        /// Starts at 1, while the default quantity starts at 0.
        /// </summary>
        private int _qtyInc = 1;
        private BindingList<string> _routes = new BindingList<string>();
    }
    /// <summary>
    /// Connects a DataModel to the control that displays it. It sets the thread target on the
    /// model's parts, reacts to model changes by calling back into the control, and re-raises the
    /// control's order events with itself as sender.
    /// </summary>
    public class SpreadOrderViewModel : ISpreadViewModel
    {
        private ISpreadOrderControlInterface _spreadOrderControl;
        private readonly DataModel _model;
        public IOrderDataModel DataModel
        {
            get { return _model; }
        }

        public SpreadOrderViewModel()
        {
            // The model receives this view model at construction, so DataModel is never null after
            // construction.
            _model = new DataModel(this);
        }
        /// <summary>
        /// A null control returns early and leaves everything unbound. The Bind methods and
        /// handlers assume a control was stored here.
        /// </summary>
        internal void Init(ISpreadOrderControlInterface spreadOrderControl)
        {
            _spreadOrderControl = spreadOrderControl;
            if (_spreadOrderControl == null)
                return;
            // The as cast yields null when the control does not implement ISynchronizeInvoke, so
            // these notifications then stay on the raising thread.
            _model.Validation.Synchronize = _spreadOrderControl as ISynchronizeInvoke;
            // Removing first makes repeated Init calls safe, because removing an absent handler
            // does nothing and each handler stays attached once.
            _model.OrderSettings.PropertyChanged -= OrderSettingsPropertyChanged;
            _model.GeneratedInfo.PropertyChanged -= GeneratedInfoPropertyChanged;
            _model.OrderSettings.PropertyChanged += OrderSettingsPropertyChanged;
            _model.GeneratedInfo.PropertyChanged += GeneratedInfoPropertyChanged;

            // Each Bind call sets the matching Synchronize before or around asking the control to
            // bind, so updates arriving after binding reach the control's thread.
            BindOrderSettings();
            BindSpreadData();
            BindUnderlying();
            _spreadOrderControl.PriceChanged -= SpreadOrderControlPriceChanged;
            _spreadOrderControl.PlaceOrder -= PlaceOrder;
            _spreadOrderControl.ClearOrder -= ClearOrder;
            _spreadOrderControl.PriceChanged += SpreadOrderControlPriceChanged;
            _spreadOrderControl.PlaceOrder +=PlaceOrder;
            _spreadOrderControl.ClearOrder += ClearOrder;

        }

        private void GeneratedInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores notifications from senders that are not IGeneratedData, since the cast below
            // relies on it.
            if (!(sender is IGeneratedData))
                return;
            var generatedData = sender as IGeneratedData;
            switch (e.PropertyName)
            {
                case "PlaceOrderColor1":
                    // Only the PlaceOrderColor1 notification triggers a repaint, and it passes
                    // both colours at once.
                    _spreadOrderControl.SetPlaceOrderColor(generatedData.PlaceOrderColor1, generatedData.PlaceOrderColor2);
                    break;
                case "LegsDesc":
                    // The detail description is shown only when LegsDesc is non-empty, for example
                    // "" gives false with empty text.
                    _spreadOrderControl.SetDetailOrderDesc(!string.IsNullOrEmpty(_model.GeneratedInfo.LegsDesc),
                                                               _model.GeneratedInfo.LegsDesc);
                    break;
            }
        }

        internal void BindUnderlying()
        {
            _model.Underlying.Synchronize = _spreadOrderControl as ISynchronizeInvoke;
            _spreadOrderControl.BindUnderlyingSymbol();
        }
        internal void BindOrderSettings()
        {
            _model.OrderSettings.Synchronize = _spreadOrderControl as ISynchronizeInvoke;
            _spreadOrderControl.BindOrderSettings();
        }

        private void OrderSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Accounts":
                case "OrderTypes":
                case "Routes":
                case "Durations":
                case "QuantityIncrement":
                    // Any list change or a new increment makes the control rebind all order
                    // settings instead of patching one field.
                    _spreadOrderControl.BindOrderSettings();
                    break;
                case "Activate":
                    // Activating restores the blue and amber theme and redisplays the current leg
                    // description.
                    if (_model != null && _model.OrderSettings.Activate)
                    {
                        _spreadOrderControl.SetBackgroundColor(Color.FromArgb(255, 42, 66, 125),
                                                               Color.FromArgb(255, 1, 26, 90));
                        _spreadOrderControl.SetCancelColor(Color.FromArgb(255, 184, 106, 4), Color.FromArgb(255, 116, 49, 0));
                        _spreadOrderControl.SetDetailOrderDesc(!string.IsNullOrEmpty(_model.GeneratedInfo.LegsDesc), _model.GeneratedInfo.LegsDesc);
                    }
                    else
                    {
                        _spreadOrderControl.SetBackgroundColor(Color.Black, Color.Black);
                        _spreadOrderControl.SetCancelColor(Color.FromArgb(255, 171, 171, 174), Color.FromArgb(255, 171, 171, 174));
                        _spreadOrderControl.SetDetailOrderDesc(false, "");
                        if (_model != null)
                        {
                            // Deactivating blanks the spread, zeroes the limit, stop and mid
                            // prices in one chained assignment, and disables the generated info.
                            _model.Spread.Name = "";
                            _model.Spread.LimitPrice = _model.Spread.StopPrice = _model.Spread.Mid = 0;
                            _model.GeneratedInfo.Enable(false);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The owner subscribes to these to act on the control's requests. Each stays null until
        /// subscribed, and the forwarders below skip raising when nothing is attached.
        /// </summary>
        internal event OnPlaceOrder OnPlaceOrder = null;
        internal event OnClearOrder OnClearOrder = null;
        internal event OnSpreadControlPrice OnNewPrice = null;
        /// <summary>
        /// Forwards the control's event with the view model as sender and the same spread.
        /// </summary>
        private void ClearOrder(object sender, ISpreadInfo spread)
        {
            if (OnClearOrder != null)
                OnClearOrder(this, spread);
        }

        private void PlaceOrder(object sender, ISpreadInfo spread)
        {
            if (OnPlaceOrder != null)
                OnPlaceOrder(this, spread);
        }
        private void SpreadOrderControlPriceChanged(object sender, double value)
        {
            if (OnNewPrice != null)
                OnNewPrice(this, value);
        }

        internal void BindSpreadData()
        {
            // The control binds first, and Synchronize is set afterwards on the spread and each
            // current leg.
            _spreadOrderControl.BindSpreadInfo();
            _model.Spread.Synchronize = _spreadOrderControl as ISynchronizeInvoke;
            // Only legs present now get the thread target, so legs added later need another call
            // to be marshalled.
            if (_model.Spread.Legs != null)
            {
                foreach (var leg in _model.Spread.Legs)
                {
                    leg.Synchronize = _spreadOrderControl as ISynchronizeInvoke;
                }
            }
        }
    }
    /// <summary>
    /// One leg of a spread: symbol, expiry, strike, put/call code, action, quantity and an option
    /// flag, each notifying under its own name.
    /// </summary>
    public class LegInfo : NotifyPropertyChangeImpl, ILegInfo
    {
        private string _symbol;
        private System.DateTime _expirationDate;
        private double _strikePrice;
        private int _putOrCall;
        private string _action;
        private int _qty;
        private bool _option;
        /// <summary>
        /// Assigns fields directly, so constructing a leg raises no notifications and leaves
        /// IsOption false.
        /// </summary>
        public LegInfo(string symbol, System.DateTime expDate, double strikePrice, int putOrCall, string action, int quantity)
        {
            _symbol = symbol;
            _expirationDate = expDate;
            _strikePrice = strikePrice;
            _putOrCall = putOrCall;
            _action = action;
            _qty = quantity;
        }

        /// <summary>
        /// Leaves every field at its default, such as null strings, zero numbers and
        /// DateTime.MinValue.
        /// </summary>
        public LegInfo()
        {
        }

        public string Symbol
        {
            get { return _symbol; }
            set
            {
                if (_symbol == value)
                    return;
                _symbol = value;
                RaisePropertyChanged("Symbol");
            }
        }

        public System.DateTime ExpirationDate
        {
            get { return _expirationDate; }
            set
            {
                if (_expirationDate == value)
                    return;
                _expirationDate = value;
                RaisePropertyChanged("ExpirationDate");
            }
        }

        public double StrikePrice
        {
            get { return _strikePrice; }
            set
            {
                // The same exact-equality rule as Last applies, so a strike of 12 followed by 12.0
                // raises nothing.
                if (System.Math.Abs(_strikePrice - value) < double.Epsilon)
                    return;
                _strikePrice = value;
                RaisePropertyChanged("StrikePrice");
            }
        }
        public int PutOrCall
        {
            get { return _putOrCall; }
            set
            {
                if (_putOrCall == value)
                    return;
                _putOrCall = value;
                RaisePropertyChanged("PutOrCall");
            }
        }

        public string Action
        {
            get { return _action; }
            set
            {
                if (_action == value)
                    return;
                _action = value;
                RaisePropertyChanged("Action");
            }
        }

        public int Quantity
        {
            get { return _qty; }
            set
            {
                if (_qty == value)
                    return;
                _qty = value;
                RaisePropertyChanged("Quantity");
            }
        }

        public bool IsOption
        {
            get { return _option; }
            set
            {
                if (_option == value)
                    return;
                _option = value;
                RaisePropertyChanged("IsOption");
            }
        }
    }
}
