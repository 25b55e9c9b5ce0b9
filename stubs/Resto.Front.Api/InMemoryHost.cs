// Stand-in for the restaurant POS host program: an in-memory host behind the Resto.Front.Api stand-in, for the
// example and the tests. It holds orders, payment types, users and plugin-menu buttons, applies edit sessions on
// submit, raises notifications as Rx subjects and writes messages, popups and prints to its log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.InMemory
{
    /// <summary>The host's log: every line is kept and, when a writer is given, echoed to it.</summary>
    public sealed class HostLog : ILog
    {
        private readonly TextWriter _echo;

        public HostLog(TextWriter echo) => _echo = echo;

        public List<string> Lines { get; } = new();

        public void Error(string message, Exception exception) => Write("ERROR", $"{message} ({exception.GetType().Name}: {exception.Message})");

        public void Error(string message) => Write("ERROR", message);

        public void Info(string message) => Write("INFO", message);

        public void Warn(string message) => Write("WARN", message);

        private void Write(string level, string message)
        {
            lock (Lines)
            {
                Lines.Add($"{level} {message}");
                _echo?.WriteLine($"[host] {level} {message}");
            }
        }
    }

    /// <summary>A named host object: terminal, terminals group, payment type, user, printer or point of sale.</summary>
    public sealed class HostEntity : ITerminal, ITerminalsGroup, IPaymentType, ICredentials, IReceiptPrinter, IPointOfSale, INavigatingToPaymentScreenOperationContext
    {
        public HostEntity(string name) => Name = name;

        public Guid Id { get; } = Guid.NewGuid();

        public string Name { get; }
    }

    public sealed class Restaurant : IRestaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
        public string CompanyName { get; set; }
        public Guid DepartmentId { get; set; } = Guid.NewGuid();
    }

    public sealed class OrderItem : IOrderItem
    {
        public OrderItem(string name, decimal amount, decimal price) => (Name, Amount, Price) = (name, amount, price);

        public string Name { get; }
        public decimal Amount { get; }
        public decimal Price { get; }
    }

    public sealed class PaymentItem : IPaymentItem
    {
        public decimal Sum { get; set; }
        public IPaymentType Type { get; set; }
    }

    public class Order : IOrder
    {
        public Order(int number, IEnumerable<OrderItem> items) => (Number, Items) = (number, items.ToList());

        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; }
        public IReadOnlyList<IOrderItem> Items { get; }
        public decimal ResultSum => Items.Sum(item => item.Amount * item.Price);
        public Dictionary<string, string> ExternalData { get; } = new();
        public List<PaymentItem> Payments { get; } = new();
        IReadOnlyDictionary<string, string> IOrder.ExternalData => ExternalData;
        IReadOnlyList<IPaymentItem> IOrder.Payments => Payments;
    }

    public sealed class DeliveryOrder : Order, IDeliveryOrder
    {
        public DeliveryOrder(int number, string comment, string originName) : base(number, Enumerable.Empty<OrderItem>()) =>
            (Comment, OriginName, Duration) = (comment, originName, TimeSpan.FromMinutes(60));

        public string Comment { get; set; }
        public string OriginName { get; }
        public TimeSpan Duration { get; set; }
        public string ProblemComment { get; set; }
        public bool HasProblem { get; set; }
    }

    public sealed class InMemoryHost : IOperationService, INotificationService, IViewManager
    {
        private readonly List<Order> _orders = new();
        private readonly List<IPaymentType> _paymentTypes = new();
        private readonly Dictionary<string, HostEntity> _usersByPin = new();
        private readonly Dictionary<string, Action<(IViewManager viewManager, IReceiptPrinter printer)>> _pluginButtons = new();
        private readonly Dictionary<Guid, EditSession> _heldBy = new();
        private readonly HostEntity _printer = new("Receipt printer");
        private readonly Subject<EntityChangedEventArgs<IOrder>> _orderChanged = new();
        private readonly Subject<(IReceiptPrinter printer, IViewManager viewManager)> _cafeSessionOpening = new();
        private readonly Subject<(IOrder order, IPointOfSale pos, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> _navigatingToPaymentScreen = new();

        /// <summary>Creates the host and sets it into <see cref="PluginContext"/>, as the host program does before it loads a plugin.</summary>
        public InMemoryHost(TextWriter echo = null)
        {
            Log = new HostLog(echo);
            PluginContext.Log = Log;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
        }

        public HostLog Log { get; }
        public HostEntity Terminal { get; set; }
        public HostEntity TerminalsGroup { get; set; }
        public Restaurant Restaurant { get; set; }
        public IReadOnlyCollection<string> PluginButtons => _pluginButtons.Keys;
        public IReadOnlyList<Order> Orders => _orders;

        /// <summary>Changes made while a change is handled are delivered after it, as the host does, not inside it.</summary>
        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => _orderChanged.ObserveOn(Scheduler.CurrentThread);
        public IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionOpening => _cafeSessionOpening;
        public IObservable<(IOrder order, IPointOfSale pos, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen => _navigatingToPaymentScreen;

        public void AddUser(string name, string pin) => _usersByPin[pin] = new HostEntity(name);

        public IPaymentType AddPaymentType(string name)
        {
            var paymentType = new HostEntity(name);
            _paymentTypes.Add(paymentType);
            return paymentType;
        }

        public Order AddOrder(params OrderItem[] items) => Added(new Order(_orders.Count + 1, items));

        public DeliveryOrder AddDeliveryOrder(string comment, string originName = "Call center") =>
            Added(new DeliveryOrder(_orders.Count + 1, comment, originName));

        /// <summary>Presses a plugins-menu button; false when no plugin added a button with that caption.</summary>
        public bool PressPluginButton(string caption)
        {
            if (!_pluginButtons.TryGetValue(caption, out var callback))
            {
                return false;
            }

            callback((this, _printer));
            return true;
        }

        public void OpenCafeSession()
        {
            Log.Info("Cafe session opening");
            _cafeSessionOpening.OnNext((_printer, this));
        }

        /// <summary>Moves the order to the payment screen; false when a plugin cancels the move.</summary>
        public bool NavigateToPaymentScreen(IOrder order)
        {
            try
            {
                var pointOfSale = new HostEntity(Terminal?.Name);
                _navigatingToPaymentScreen.OnNext((order, pointOfSale, this, this, pointOfSale));
                return true;
            }
            catch (OperationCanceledException)
            {
                Log.Info($"Payment screen for order {order.Number} cancelled by a plugin");
                return false;
            }
        }

        public ITerminal GetHostTerminal() => Terminal;

        public ITerminalsGroup GetHostTerminalsGroup() => TerminalsGroup;

        public IRestaurant GetHostRestaurant() => Restaurant;

        /// <summary>
        /// The includeDeleted argument is ignored and every order the host holds is returned,
        /// whatever its value; in Resto.Front.Api, true also returns deleted orders, but this host
        /// has no way to delete one, so both values give the same list here.
        /// </summary>
        public IEnumerable<IOrder> GetOrders(bool includeDeleted) => _orders.ToList();

        public IEnumerable<IPaymentType> GetPaymentTypes() => _paymentTypes.ToList();

        public ICredentials AuthenticateByPin(string pin) => _usersByPin.TryGetValue(pin, out var user) ? user : null;

        public void ChangeDeliveryDuration(TimeSpan duration, IDeliveryOrder order, ICredentials credentials) =>
            ChangeFree(order, held => held.Duration = duration);

        public void ChangeDeliveryComment(string comment, IDeliveryOrder order, ICredentials credentials) =>
            ChangeFree(order, held => held.Comment = comment);

        public IEditSession CreateEditSession() => new EditSession(this);

        public ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            var session = (EditSession) editSession;
            session.Changes.ForEach(change => change.Apply(change.Order));
            foreach (var order in session.Orders)
            {
                _heldBy.Remove(order.Id);
                _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
            }

            return session;
        }

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback)
        {
            _pluginButtons.Add(caption, callback);
            return Disposable.Create(() => _pluginButtons.Remove(caption));
        }

        public void AddErrorMessage(string message, string sender, TimeSpan? timeout) => Log.Info($"[error message from {sender}, {timeout}] {message}");

        public void AddNotificationMessage(string message, string sender, TimeSpan? timeout) => Log.Info($"[notification from {sender}, {timeout}] {message}");

        public void AddWarningMessage(string message, string sender, TimeSpan? timeout) => Log.Info($"[warning from {sender}, {timeout}] {message}");

        public void ShowErrorPopup(string message) => Log.Info($"[error popup] {message}");

        public IReceiptPrinter TryGetDocumentPrinter() => _printer;

        public void Print(IReceiptPrinter printer, Document document) => Log.Info($"[print on {printer.Name}] {document.Markup}");

        private T Added<T>(T order) where T : Order
        {
            _orders.Add(order);
            _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
            return order;
        }

        private Order Held(IOrderStub order) =>
            _orders.Single(held => held.Id == (order ?? throw new ArgumentNullException(nameof(order))).Id);

        /// <summary>Applies a change at once, unless an edit session holds the order.</summary>
        private void ChangeFree(IDeliveryOrder order, Action<DeliveryOrder> change)
        {
            var held = (DeliveryOrder) Held(order);
            if (_heldBy.ContainsKey(held.Id))
            {
                throw new EntityAlreadyInUseException($"Order {held.Number} is in use by another edit session");
            }

            change(held);
            _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(held));
        }

        private sealed class EditSession : IEditSession, ISubmittedEntities
        {
            private readonly InMemoryHost _host;

            public EditSession(InMemoryHost host) => _host = host;

            public List<(Order Order, Action<Order> Apply)> Changes { get; } = new();

            public IReadOnlyList<IOrder> Orders => Changes.Select(change => change.Order).Distinct().ToList();

            public void ChangeDeliveryProblemComment(string comment, IDeliveryOrderStub order) =>
                Hold(order, held => ((DeliveryOrder) held).ProblemComment = comment);

            public void ChangeDeliveryProblemStatus(bool hasProblem, IDeliveryOrderStub order) =>
                Hold(order, held => ((DeliveryOrder) held).HasProblem = hasProblem);

            public void AddOrderExternalData(string key, string value, IOrderStub order) =>
                Hold(order, held => held.ExternalData[key] = value);

            public void AddPaymentItem(decimal sum, IPaymentType paymentType, IOrderStub order) =>
                Hold(order, held => held.Payments.Add(new PaymentItem { Sum = sum, Type = paymentType }));

            /// <summary>Keeps the change until submit; the order stays held by this session until then.</summary>
            private void Hold(IOrderStub order, Action<Order> change)
            {
                var held = _host.Held(order);
                if (_host._heldBy.TryGetValue(held.Id, out var holder) && holder != this)
                {
                    throw new EntityAlreadyInUseException($"Order {held.Number} is in use by another edit session");
                }

                _host._heldBy[held.Id] = this;
                Changes.Add((held, change));
            }
        }
    }
}
