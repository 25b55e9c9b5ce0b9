// Stand-in for Resto.Front.Api, the SDK of the restaurant POS host program, which no registry serves.
// It holds only the types and members this plugin calls; InMemoryHost.cs plays the host behind them.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Error(string message, Exception exception);
        void Error(string message);
        void Info(string message);
        void Warn(string message);
    }

    /// <summary>The host's services, set by whoever plays the host before the plugin starts.</summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
    }

    public interface IOperationService
    {
        ITerminal GetHostTerminal();
        ITerminalsGroup GetHostTerminalsGroup();
        IRestaurant GetHostRestaurant();
        IEnumerable<IOrder> GetOrders(bool includeDeleted);
        IEnumerable<IPaymentType> GetPaymentTypes();
        /// <summary>The user with this PIN, or null when the host has none.</summary>
        ICredentials AuthenticateByPin(string pin);
        void ChangeDeliveryDuration(TimeSpan duration, IDeliveryOrder order, ICredentials credentials);
        void ChangeDeliveryComment(string comment, IDeliveryOrder order, ICredentials credentials);
        IEditSession CreateEditSession();
        ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession);
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback);
        void AddErrorMessage(string message, string sender, TimeSpan? timeout);
        void AddNotificationMessage(string message, string sender, TimeSpan? timeout);
        void AddWarningMessage(string message, string sender, TimeSpan? timeout);
        IReceiptPrinter TryGetDocumentPrinter();
        void Print(IReceiptPrinter printer, Document document);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionOpening { get; }
        IObservable<(IOrder order, IPointOfSale pos, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen { get; }
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public sealed class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity) => Entity = entity;

        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder : IOrderStub
    {
        int Number { get; }
        IReadOnlyList<IOrderItem> Items { get; }
        decimal ResultSum { get; }
        IReadOnlyDictionary<string, string> ExternalData { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public interface IDeliveryOrder : IOrder, IDeliveryOrderStub
    {
        string Comment { get; }
        string OriginName { get; }
        TimeSpan Duration { get; }
    }

    public interface IOrderItem
    {
        string Name { get; }
        decimal Amount { get; }
        decimal Price { get; }
    }

    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IPaymentItem
    {
        decimal Sum { get; }
        IPaymentType Type { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminal
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface ITerminalsGroup
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IRestaurant
    {
        string Name { get; }
        string DepartmentCode { get; }
        string CompanyName { get; }
        Guid DepartmentId { get; }
    }

    public interface IPointOfSale
    {
    }
}

namespace Resto.Front.Api.Data.Print
{
    public sealed class Document
    {
        public XElement Markup { get; set; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Editors
{
    /// <summary>Changes that the host applies together when the session is submitted.</summary>
    public interface IEditSession
    {
        void ChangeDeliveryProblemComment(string comment, IDeliveryOrderStub order);
        void ChangeDeliveryProblemStatus(bool hasProblem, IDeliveryOrderStub order);
        void AddOrderExternalData(string key, string value, IOrderStub order);
        void AddPaymentItem(decimal sum, IPaymentType paymentType, IOrderStub order);
    }

    public interface ISubmittedEntities
    {
        IReadOnlyList<IOrder> Orders { get; }
    }
}

namespace Resto.Front.Api.Editors.Stubs
{
    public interface IOrderStub
    {
        Guid Id { get; }
    }

    public interface IDeliveryOrderStub : IOrderStub
    {
    }
}

namespace Resto.Front.Api.Exceptions
{
    /// <summary>Thrown when an entity is held by another edit session.</summary>
    public sealed class EntityAlreadyInUseException : Exception
    {
        public EntityAlreadyInUseException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.Extensions
{
    using System.Linq;

    public static class OperationServiceOrderExtensions
    {
        public static IDeliveryOrder GetDeliveryOrderById(this IOperationService operationService, Guid orderId) =>
            operationService.GetOrders(false).OfType<IDeliveryOrder>().Single(order => order.Id == orderId);
    }
}

namespace Resto.Front.Api.OperationContexts
{
    public interface INavigatingToPaymentScreenOperationContext
    {
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ShowErrorPopup(string message);
    }

    public interface IReceiptPrinter
    {
        string Name { get; }
    }
}
