/*
 * Keeps an order entry bar's display state in step with the spread being edited. DataModel listens
 * to the view model for new prices and for place and clear requests, and to the current spread's
 * PropertyChanged. It turns spread changes into validation flags, held by ValidateOrder, and into
 * a title, signed price, debit or credit label and button colours, held by GeneratedProperty.
 * SpreadInfo is the default observable spread; assigning another through Spread moves the handler
 * over and replays the key property changes. Placing an order first shows a modal confirmation
 * built from the spread, its legs and the estimated price and cost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace OrderEntryControls
{
  public class DataModel : IOrderDataModel
  {
    private readonly SpreadOrderViewModel _viewModel;

    /// <summary>
    /// Hooks the view model's price, place and clear events, then the default spread's change
    /// handler. Nothing is derived here, so GeneratedInfo keeps its defaults until a spread
    /// property changes or Spread is assigned.
    /// </summary>
    internal DataModel(SpreadOrderViewModel vm)
    {
      vm.OnNewPrice += vm_OnNewPrice;
      vm.OnPlaceOrder += vm_OnPlaceOrder;
      vm.OnClearOrder += vm_OnClearOrder;

      _viewModel = vm;

      _spread.PropertyChanged += SpreadPropertyChanged;
    }

    readonly IOrderSettings _orderSettings = new OrderSettings();
    public IOrderSettings OrderSettings { get { return _orderSettings; } }

    /// <summary>
    /// Starts as an empty SpreadInfo, so the handlers have a spread to read before any is assigned.
    /// </summary>
    private ISpreadInfo _spread = new SpreadInfo();
    public ISpreadInfo Spread
    {
      get { return _spread; }
      set
      {
        //for 2nd time bind
        _spread.PropertyChanged -= SpreadPropertyChanged;
        _spread = value;
        // Single-leg orders get a minimum price of 0.01; spreads may go down to zero.
        _generatedInfo.MinPrice = _spread.IsSingleLeg ? 0.01 : 0.0;

        if (_viewModel != null)
        {
          // Rebinds the view model to the new spread before the replayed notifications below
          // update the generated data.
          _viewModel.BindSpreadData();
        }

        // Removing it from the old spread first keeps only the current spread driving the model,
        // and keeps the handler from being attached twice when the same spread is assigned again.
        _spread.PropertyChanged += SpreadPropertyChanged;
        // Replays these changes through the same handler, so the validation flags, title and
        // multi-leg price come from the new spread as if each property had just changed; LegsDesc
        // is rebuilt directly afterwards.
        SpreadPropertyChanged(this, new PropertyChangedEventArgs("Type"));
        SpreadPropertyChanged(this, new PropertyChangedEventArgs("Name"));
        SpreadPropertyChanged(this, new PropertyChangedEventArgs("Mid"));
        SpreadPropertyChanged(this, new PropertyChangedEventArgs("LimitPrice"));
        SpreadPropertyChanged(this, new PropertyChangedEventArgs("StopPrice"));
        _generatedInfo.LegsDesc = LegsConfirm;

        // Only a single-leg spread with at least one leg goes on; multi-leg prices were already
        // set by the replayed Type change.
        if (!_spread.IsSingleLeg || Spread.Legs.Count < 1)
          return;

         // Passing through zero makes the Price setter see a change of sign, so the colours and
         // the DEBIT or CREDIT label are recomputed even if the price was already +1 or -1.
         _generatedInfo.Price = 0.0;

        // For a single leg the generated price holds only a sign: +1 (debit) when the first leg is
        // Buy or Cover, -1 (credit) otherwise, with the action strings compared case-sensitively.
        _generatedInfo.Price = (_spread.Legs[0].Action == "Buy" || _spread.Legs[0].Action == "Cover") ? 1.0 : -1.0;
      }
    }

    private readonly IUnderlyingSymbolInfo _underlying = new UnderlyingSymbolInfo();
    public IUnderlyingSymbolInfo Underlying { get { return _underlying; } }

    private readonly IValidation _validation = new ValidateOrder();
    public IValidation Validation { get { return _validation; } }

    private readonly GeneratedProperty _generatedInfo =  new GeneratedProperty();
    public IGeneratedData GeneratedInfo { get { return _generatedInfo; } }

    public event OnPlaceOrder PlaceOrder;
    public event OnClearOrder ClearOrder;

    /// <summary>
    /// Routes a price from the view model to the field the order type uses. Limit sets the limit,
    /// Stop Market sets the stop, and Stop Limit sets both to the same value; Market and any other
    /// type ignore it. Each assignment raises the spread's own PropertyChanged, which reaches
    /// SpreadPropertyChanged and may update the generated price.
    /// </summary>
    void vm_OnNewPrice(object sender, double value)
    {
      if (Spread == null)
        return;

      switch (Spread.Type)
      {
        case "Limit":
          Spread.LimitPrice = value;
          break;
        case "Stop Limit":
          Spread.StopPrice = value;
          Spread.LimitPrice = value;
          break;
        case "Stop Market":
          Spread.StopPrice = value;
          break;

      }
    }

    /// <summary>
    /// Forwards the view model's clear request with the spread it passed; nothing happens without
    /// subscribers.
    /// </summary>
    void vm_OnClearOrder(object sender, ISpreadInfo spread)
    {
      if (ClearOrder != null)
        ClearOrder(this, spread);
    }

    /// <summary>
    /// Raises PlaceOrder only when the user answers OK and there are subscribers. The spread passed
    /// on is the one the view model supplied, while the dialog text is built from the model's
    /// current spread.
    /// </summary>
    void vm_OnPlaceOrder(object sender, ISpreadInfo spread)
    {
      var dlg = new ConfirmDialog();
      dlg.SetData(GenerateConfirmMessgae, null, false);
      var result = dlg.ShowDialog();
      // The dialog is disposed as soon as ShowDialog returns; only its result is used after this.
      dlg.Dispose();

      if (result != DialogResult.OK)
      {
        return;
      }
      
      if (PlaceOrder != null)
      {
        Trace.WriteLine("Order control send an order.");
        PlaceOrder(this, spread);
      }
    }

    /// <summary>
    /// Handles the current spread's notifications and the replays from the Spread setter. It
    /// ignores the sender and reads the currently assigned spread.
    /// </summary>
    private void SpreadPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        // The order type decides which prices need validation. For multi-leg spreads only, it also
        // picks the value that becomes the generated price: Mid for Market, the limit for Limit
        // and Stop Limit, the stop for Stop Market. An unrecognised type leaves both flags and
        // price unchanged.
        case "Type":
          switch (Spread.Type)
          {
            case "Market":
              Validation.LimitPrice = false;
              Validation.StopPrice = false;
              if (!Spread.IsSingleLeg)
                _generatedInfo.Price = Spread.Mid;
              break;

            case "Limit":
              Validation.LimitPrice = true;
              Validation.StopPrice = false;
              if (!Spread.IsSingleLeg)
                _generatedInfo.Price = Spread.LimitPrice;
              break;

            case "Stop Market":
              Validation.LimitPrice = false;
              Validation.StopPrice = true;
              if (!Spread.IsSingleLeg)
                _generatedInfo.Price = Spread.StopPrice;
              break;

            case "Stop Limit":
              Validation.LimitPrice = true;
              Validation.StopPrice = true;
              if (!Spread.IsSingleLeg)
                _generatedInfo.Price = Spread.LimitPrice; 
              break;
          }
          break;

        case "Name":
          // A null name becomes one empty word. Only the first word is translated, e.g. "SHORT 3
          // XYZ" becomes "Sell to Open 3 XYZ". Any other first word, lower-case ones included, is
          // kept as is, and the result feeds BarTitle.
          var words = (Spread.Name ?? "").Split(' ');

          if (words.Length < 1)
            return;

          switch (words[0])
          {
            case "BUY":
              words[0] = "Buy to Open";
              break;
            case "SELL":
              words[0] = "Sell to Close";
              break;
            case "SHORT":
              words[0] = "Sell to Open";
              break;
            case "COVER":
              words[0] = "Buy to Close";
              break;
          }


          _generatedInfo.Name = string.Join(" ", words);


          break;

        // A mid move changes the generated price only for a multi-leg Market order; the other
        // types track their limit or stop instead.
        case "Mid":
          if (!Spread.IsSingleLeg && !string.IsNullOrEmpty(Spread.Type) && Spread.Type == "Market")
          {
            _generatedInfo.Price = Spread.Mid;
          }
          break;

        // For a single leg, copies the quantity onto that leg and rewrites the second word of a
        // name with more than two words, e.g. "BUY 5 XYZ" with quantity 10 becomes "BUY 10 XYZ".
        // On SpreadInfo, setting Name re-enters this handler through the Name case, which
        // refreshes the title. The legs description is rebuilt on every quantity change.
        case "Quantity":
          if (_spread.IsSingleLeg && _spread.Legs.Count > 0)
          {
            _spread.Legs[0].Quantity = _spread.Quantity;

            //make sure spread name is a single leg order
            var parts = (_spread.Name ?? "").Split(' ');
            if (parts.Length > 2)
            {
              parts[1] = _spread.Quantity.ToString();
              Spread.Name = string.Join(" ", parts);
            }
          }
          GeneratedInfo.LegsDesc = LegsConfirm;
          break;

        // Limit price changes drive the generated price for multi-leg Limit and Stop Limit orders,
        // and stop price changes do so only for Stop Market. Single-leg orders keep the +1 or -1
        // sign set by the Spread setter.
        case "LimitPrice":
          if (!Spread.IsSingleLeg && !string.IsNullOrEmpty(Spread.Type) && (Spread.Type == "Limit" || Spread.Type == "Stop Limit"))
          {
            _generatedInfo.Price = Spread.LimitPrice; 
          }
          break;

        case "StopPrice":
          if (!Spread.IsSingleLeg && !string.IsNullOrEmpty(Spread.Type) && Spread.Type == "Stop Market")
          {
            _generatedInfo.Price = Spread.StopPrice; 
          }

          break;
      }
    }

    #region Generate order confirm message

    /// <summary>
    /// One line per leg from LegConfirm, joined by Environment.NewLine with no trailing break;
    /// empty when Legs is null or empty.
    /// </summary>
    private string LegsConfirm
    {
      get
      {
        var ret = "";
        if (_spread.Legs != null)
        {
          foreach (var row in _spread.Legs.Select(LegConfirm))
          {
            if (!string.IsNullOrEmpty(ret))
              ret += Environment.NewLine;

            ret += row.Name;
          }
        }
        return ret;
      }
    }

    /// <summary>
    /// Builds the dialog rows. First comes a bold header "name @ price text" with one bold child
    /// per leg; Child stays null when there are no legs. Then come Route, Duration and Account, and
    /// last the estimated price and cost, formatted with "F".
    /// </summary>
    private List<RowInformtion> GenerateConfirmMessgae
    {
      get
      {
        var ret = new List<RowInformtion>();

        var spreadName = new RowInformtion();
        var name = _spread.Name + " @ " + PriceString;
        spreadName.Name = name;
        spreadName.Bold = true;

        if (_spread.Legs != null)
        {
          foreach (var row in _spread.Legs.Select(LegConfirm))
          {
            if (spreadName.Child == null)
              spreadName.Child = new List<RowInformtion>();

            row.Bold = true;

            spreadName.Child.Add(row);
          }
        }

        ret.Add(spreadName);

        ret.Add(new RowInformtion { Name = "Route", Desc = _spread.Route });
        ret.Add(new RowInformtion { Name = "Duration", Desc = _spread.Duration });
        ret.Add(new RowInformtion { Name = "Account", Desc = _spread.Account });

        ret.Add(new RowInformtion { Name = "Estimated Price", Desc = EstimatedPrice.ToString("F") });
        // A positive estimate is shown as a cost; zero or a negative value is shown as a credit of
        // its absolute value, e.g. -300 gives Estimated Credit 300.00.
        ret.Add(EstimatedCost > 0.0 ?
          new RowInformtion { Name = "Estimated Cost", Desc = EstimatedCost.ToString("F") } :
          new RowInformtion { Name = "Estimated Credit", Desc =  Math.Abs(EstimatedCost).ToString("F")});

        return ret;
      }
    }

    /// <summary>
    /// Price part of the header. For example, Stop Limit with stop 10 and limit 10.5 gives "10 Stop
    /// 10.5 Limit". Numbers use default double formatting, and an unknown or null type gives an
    /// empty string.
    /// </summary>
    private string PriceString
    {
      get
      {
        var ret = "";

        switch (_spread.Type)
        {
          case "Market":
            ret = "Market";
            break;

          case "Limit":
            ret = _spread.LimitPrice + " Limit";
            break;

          case "Stop Market":
            ret = _spread.StopPrice + " Stop Market";
            break;

          case "Stop Limit":
            ret = _spread.StopPrice + " Stop " + _spread.LimitPrice + " Limit";
            break;
        }
        return ret;
      }
    }

    /// <summary>
    /// Describes a leg as action, quantity and underlying name. Option legs add the expiry's
    /// abbreviated month in the current culture, the strike with two decimals, and Put when
    /// PutOrCall is 1 or Call otherwise, e.g. "Buy to Open 2 XYZ Mar 50.00 Call".
    /// </summary>
    private RowInformtion LegConfirm(ILegInfo leg)
    {
      var ret = new RowInformtion();

      var name = DisplayAction(leg) + " " + leg.Quantity + " " + _underlying.Name;
      if (leg.IsOption)
        name += " " + leg.ExpirationDate.ToString("MMM") + " " + leg.StrikePrice.ToString("F") + " " +
                (leg.PutOrCall == 1 ? "Put" : "Call");
      ret.Name = name;

      return ret;
    }

    /// <summary>
    /// Stock legs show their action verbatim. Option legs map Buy, Sell, Short and Cover to open or
    /// close wording; a null leg or any other option action yields an empty string.
    /// </summary>
    private string DisplayAction(ILegInfo leg)
    {
      if (leg != null)
      {
        if (!leg.IsOption)
          return leg.Action;

        switch (leg.Action)
        {
          case "Buy":
            return "Buy to Open";
          case "Sell":
            return "Sell to Close";
          case "Short":
            return "Sell to Open";
          case "Cover":
            return "Buy to Close";
        }
      }

      return "";
    }

    /// <summary>
    /// Price used for the confirmation estimate. A Market single leg uses the Ask for Buy or Cover
    /// and the Bid otherwise, while a Market spread uses the Ask when Mid is positive and the Bid
    /// otherwise. The other types use their limit, or the stop for Stop Market, and an unknown type
    /// gives 0.
    /// </summary>
    private double EstimatedPrice
    {
      get
      {
        var ret = 0.0;
        switch (_spread.Type)
        {

          case "Market":

            if (_spread.IsSingleLeg && _spread.Legs.Count > 0)
              ret = _spread.Legs[0].Action == "Buy" || _spread.Legs[0].Action == "Cover" ? _spread.Ask : _spread.Bid;
            else
              ret = _spread.Mid > 0.0 ? _spread.Ask : _spread.Bid;

            break;
          case "Limit":
            ret = _spread.LimitPrice;
            break;
          case "Stop Market":
            ret = _spread.StopPrice;
            break;
          case "Stop Limit":
            ret = _spread.LimitPrice;
            break;
        }

        return ret;
      }
    }

    /// <summary>
    /// Quantity times price times BigPoint. A single leg is signed by its action, e.g. 2 × 1.5 ×
    /// 100 is 300 for Buy but -300 for Sell. A multi-leg estimate takes its sign from the price
    /// itself.
    /// </summary>
    private double EstimatedCost
    {
      get
      {
        if (_spread.IsSingleLeg && _spread.Legs.Count > 0)
        {
          return _spread.Quantity * EstimatedPrice * _spread.BigPoint *
                 (_spread.Legs[0].Action == "Buy" || _spread.Legs[0].Action == "Cover" ? 1 : -1);
        }
        else
          return _spread.Quantity * EstimatedPrice * _spread.BigPoint;
      }
    }

    #endregion
  }

  /// <summary>
  /// Flags telling the view which price inputs apply; each setter notifies only when the value
  /// actually changes.
  /// </summary>
  public class ValidateOrder : NotifyPropertyChangeImpl, IValidation
  {
    bool _limitPrice;
    public bool LimitPrice
    {
      get { return _limitPrice; }
      set
      {
        if (value == _limitPrice) return;
        _limitPrice = value;
        RaisePropertyChanged("LimitPrice");
      }
    }

    bool _stopPrice;
    public bool StopPrice
    {
      get { return _stopPrice; }
      set
      {
        if (value == _stopPrice) return;
        _stopPrice = value;
        RaisePropertyChanged("StopPrice");
      }
    }
  }



  /// <summary>
  /// Default observable spread. Each setter ignores an unchanged value and otherwise raises
  /// PropertyChanged with the property's name. Double properties compare against Double.Epsilon,
  /// the smallest positive double, so in practice only identical values are suppressed.
  /// </summary>
  public class SpreadInfo : NotifyPropertyChangeImpl, ISpreadInfo
  {
    private string _name;
    private double _bid;
    private double _ask;
    private double _mid;
    private double _underlyingMoveRequired;
    /// <summary>
    /// 2 is the index used for no required move, matching the initial zero of
    /// UnderlyingMoveRequired.
    /// </summary>
    private int _underlyingMoveImageIndex = 2;
    private double _bigPoint;
    private double _limitPrice;
    private double _stopPrice;
    private string _route;
    private string _duration;
    private string _account;
    private string _type;
    private int _quantity;
    private BindingList<ILegInfo> _legs = new BindingList<ILegInfo>();
    
    public SpreadInfo()
    {
      _legs.ListChanged += LegsListChanged;
    }

    /// <summary>
    /// Any add, remove or item change in the legs list is reported as an IsSingleLeg change, since
    /// that value is computed from the count.
    /// </summary>
    void LegsListChanged(object sender, ListChangedEventArgs e)
    {
        RaisePropertyChanged("IsSingleLeg");
    }

    public string Name
    {
      get { return _name; }
      set
      {
        if (_name == value) return;
        _name = value;
        RaisePropertyChanged("Name");
      }
    }

    public double Bid
    {
      get { return _bid; }
      set
      {
        if (Math.Abs(_bid - value) < Double.Epsilon) return;
        _bid = value;
        RaisePropertyChanged("Bid");
      }
    }

    public double Ask
    {
      get { return _ask; }
      set
      {
        if (Math.Abs(_ask - value) < Double.Epsilon) return;
        _ask = value;
        RaisePropertyChanged("Ask");
      }
    }

    public double Mid
    {
      get { return _mid; }
      set
      {
        if (Math.Abs(_mid - value) < Double.Epsilon) return;
        _mid = value;
        RaisePropertyChanged("Mid");
      }
    }

    public double BigPoint
    {
      get { return _bigPoint; }
      set
      {
        if (Math.Abs(_bigPoint - value) < Double.Epsilon) return;
        _bigPoint = value;
        RaisePropertyChanged("BigPoint");
      }
    }
    
    /// <summary>
    /// Setting this also picks the move image: 0 for a negative move, 1 for a positive one and 2
    /// for zero, so -0.5 gives 0. The image index notification is raised before this property's
    /// own.
    /// </summary>
    public double UnderlyingMoveRequired
    {
      get { return _underlyingMoveRequired; }
      set
      {
        if (Math.Abs(_underlyingMoveRequired - value) < Double.Epsilon) return;
        _underlyingMoveRequired = value;

        //set move image for UI
        UnderlyingMoveImageIndex = Math.Abs(_underlyingMoveRequired) < Double.Epsilon
                                     ? 2
                                     : (_underlyingMoveRequired < 0 ? 0 : 1);

        RaisePropertyChanged("UnderlyingMoveRequired");
      }
    }
    
    /// <summary>
    /// Computed, not stored: true for a null list, no legs or one leg, so callers that index
    /// Legs[0] also check Count.
    /// </summary>
    public bool IsSingleLeg
    {
      get { return _legs == null || _legs.Count <= 1; }
    }
    
    public bool IsClosing { get { return false; } }
    
    public int UnderlyingMoveImageIndex
    {
      get { return _underlyingMoveImageIndex; }
      set
      {
        if (_underlyingMoveImageIndex == value) return;
        _underlyingMoveImageIndex = value;
        RaisePropertyChanged("UnderlyingMoveImageIndex");
      }
    }
   
    public string Type
    {
      get { return _type; }
      set
      {
        if (_type == value) return;
        _type = value;
        RaisePropertyChanged("Type");
      }
    }

    public double LimitPrice
    {
      get { return _limitPrice; }
      set
      {
        if (Math.Abs(_limitPrice - value) < Double.Epsilon) return;
        _limitPrice = value;
        RaisePropertyChanged("LimitPrice");
      }
    }

    public double StopPrice
    {
      get { return _stopPrice; }
      set
      {
        if (Math.Abs(_stopPrice - value) < Double.Epsilon) return;
        _stopPrice = value;
        RaisePropertyChanged("StopPrice");
      }
    }

    public string Route
    {
      get { return _route; }
      set
      {
        if (_route == value) return;
        _route = value;
        RaisePropertyChanged("Route");
      }
    }

    public string Duration
    {
      get { return _duration; }
      set
      {
        if (_duration == value) return;
        _duration = value;
        RaisePropertyChanged("Duration");
      }
    }

    public string Account
    {
      get { return _account; }
      set
      {
        if (_account == value) return;
        _account = value;
        RaisePropertyChanged("Account");
      }
    }

    public int Quantity
    {
      get { return _quantity; }
      set
      {
        if (_quantity == value) return;
        _quantity = value;
        RaisePropertyChanged("Quantity");
      }
    }

    /// <summary>
    /// Stores the list as given and raises no notification.
    /// </summary>
    public BindingList<ILegInfo> Legs
    {
      get { return _legs; }
      set
      {
        _legs = value;
      }
    }    
  }

  /// <summary>
  /// Values derived from the spread for the order bar. The title comes from Name. Price is
  /// write-only: it stores the signed price and, when the price moves between positive, zero and
  /// negative, recolours the place-order button and sets the DEBIT or CREDIT label.
  /// </summary>
  public class GeneratedProperty : NotifyPropertyChangeImpl, IGeneratedData
  {
    string _name = "";
    string _legDesc = "";
    string _debitOrCredit = "";
    Color _placeOrderColor1 = Color.DarkGray;
    Color _placeOrderColor2 = Color.LightGray;
    double _price;
    double _minPrice;

    /// <summary>
    /// Recomputed from the name on each read; its change notification comes from the Name setter.
    /// </summary>
    public string BarTitle
    {
      get
      {
        return string.IsNullOrWhiteSpace(_name) ? "Order Bar" : "Order Bar:  " + _name;
      }
      
    }

    public Color PlaceOrderColor1
    {
      get { return _placeOrderColor1; }
      set
      {
        if (_placeOrderColor1 == value) return;
        _placeOrderColor1 = value;
        RaisePropertyChanged("PlaceOrderColor1");
      }
    }
    /// <summary>
    /// Raises no notification of its own. The Price setter and Enable change it before
    /// PlaceOrderColor1, whose notification covers both colours.
    /// </summary>
    public Color PlaceOrderColor2
    {
      get { return _placeOrderColor2; }
      set
      {
        _placeOrderColor2 = value;
      }
    }
    public string OrderCreditOrDebit
    {
      get { return _debitOrCredit; }
      set
      {
        if (_debitOrCredit == value) return;
        _debitOrCredit = value;
        RaisePropertyChanged("OrderCreditOrDebit");
      }
    }
    public string LegsDesc 
    {
      get { return _legDesc; }
      set
      {
        if (_legDesc == value) return;
        _legDesc = value;
        RaisePropertyChanged("LegsDesc");
      }
    }

    public double MinPrice
    {
      get { return _minPrice; }
      set
      {
        if (Math.Abs(_minPrice - value) < Double.Epsilon) return;
        _minPrice = value;
        RaisePropertyChanged("MinPrice");
      }
    }

    /// <summary>
    /// Disabling zeroes the price first, which may recolour the button green, and only then greys
    /// both colours, so the grey is what remains. Enabling changes nothing.
    /// </summary>
    public void Enable(bool bEnable)
    {
      if (!bEnable)
      {
        Price = 0.0;
        PlaceOrderColor2 = Color.FromArgb(255, 171, 171, 174);
        PlaceOrderColor1 = Color.FromArgb(255, 171, 171, 174);
      }
    }

    internal string Name
    {
      set
      {
        if (_name == value)
          return;

        _name = value;
        RaisePropertyChanged("BarTitle");
      }
    }

    /// <summary>
    /// Ignores an unchanged value and recolours only when the sign class changes. From 1.2 to 0.8
    /// the colours stay; from 0.8 to -0.3 the button turns red with CREDIT; from any nonzero price
    /// to 0 it turns green with an empty label.
    /// </summary>
    internal double Price
    {
      set
      {
        if (Math.Abs(value - _price) < Double.Epsilon)
          return;

        // True when the old and new values fall in different classes among positive, zero and
        // negative; the zero tests use Double.Epsilon.
        var transformation = (_price < 0.0 && value > 0.0) || (_price > 0.0 && value < 0.0) ||
                             (Math.Abs(_price - 0.0) > Double.Epsilon &&
                              Math.Abs(value - 0.0) < Double.Epsilon) || (Math.Abs(value - 0.0) >
                              Double.Epsilon && Math.Abs(_price - 0.0) < Double.Epsilon);

        _price = value;

        if (!transformation)
          return;

        Color newColor;
        Color newColor2;

        if (_price > 0.0)
        {
          newColor = Color.FromArgb(255, 1, 154, 8);
          newColor2 = Color.FromArgb(255, 8, 76, 1);
          OrderCreditOrDebit = "DEBIT";
        }
        else if (_price < 0.0)
        {
          newColor = Color.FromArgb(255, 189, 9, 0);
          newColor2 = Color.FromArgb(255, 101, 2, 2);
          OrderCreditOrDebit = "CREDIT";
        }
        else
        {
          newColor = Color.FromArgb(255, 1, 154, 8);
          newColor2 = Color.FromArgb(255, 8, 76, 1);
          OrderCreditOrDebit = "";
        }

        // The second colour is stored silently first, so it is already current when
        // PlaceOrderColor1 raises its notification.
        _placeOrderColor2 = newColor2;
        PlaceOrderColor1 = newColor;
      }
    }
  }

  public delegate void OnSpreadControlPrice(object sender, double newVal);
}
