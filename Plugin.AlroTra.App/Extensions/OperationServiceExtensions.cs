/*
 * Wraps the point-of-sale operation service with helpers for on-screen messages, receipt printing
 * and flagging delivery problems. The three message helpers share one pattern: fill in a default
 * display time, quietly skip a null service or a blank message, show the message under the plugin
 * name, log it, and send any exception to the log. The print helpers build a markup document, and
 * print failures become an on-screen error through the error-message helper. The delivery-problem
 * helper makes both order edits in one edit session and submits them together.
 */
namespace Plugin.AlroTra.App.Extensions
{
    using System;
    using System.Xml.Linq;

    using Plugin.Extension;

    using Resto.Front.Api;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Print;

    using Serilog;

    using PluginContext = Plugin.AlroTra.PluginContext;

    /// <summary>
    /// Расширения для <see cref="IOperationService"/>
    /// </summary>
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// Печать ошибки на экран
        /// </summary>
        /// <param name="operationService">
        /// Операция
        /// </param>
        /// <param name="message">
        /// Текст ошибки
        /// </param>
        /// <param name="timeout">
        /// Timeout
        /// </param>
        public static void AddErrorMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
        {
            try
            {
                // Errors default to 8 seconds on screen, warnings to 4 and notifications to 2, so
                // errors stay longest; an explicit value such as 15 seconds is kept as given.
                timeout ??= TimeSpan.FromSeconds(8);
                // A null service or an empty or whitespace message ends the call quietly: nothing
                // is shown and nothing is logged.
                if (operationService == null)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(message))
                {
                    return;
                }
                
                // The message is logged only after it has been shown, so a failure here skips the
                // log line and goes to the catch instead.
                operationService.AddErrorMessage(message, Consts.PluginName, timeout);
                Log.Information("Notification [ERROR] {Sender} {Timeout}: {Message}", Consts.PluginName, timeout, message);
            }
            catch (Exception ex)
            {
                // Display failures never reach the caller; they are only written to the log.
                Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
            }            
        }

        /// <summary>
        /// Печать на экран
        /// </summary>
        /// <param name="operationService">
        /// Операция
        /// </param>
        /// <param name="message">
        /// Текст ошибки
        /// </param>
        /// <param name="timeout">
        /// Timeout
        /// </param>
        public static void AddNotificationMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
        {
            try
            {
                // Notifications default to 2 seconds, the shortest of the three helpers.
                timeout ??= TimeSpan.FromSeconds(2);
                if (operationService == null)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                // Same order as the error helper: show first, then log, so only messages that
                // reached the screen are logged as shown.
                operationService.AddNotificationMessage(message, Consts.PluginName, timeout);
                Log.Information("Notification [INFO] {Sender} {Timeout}: {Message}", Consts.PluginName, timeout, message);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown.
                Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
            }
        }

        /// <summary>
        /// Печать на экран
        /// </summary>
        /// <param name="operationService">
        /// Операция
        /// </param>
        /// <param name="message">
        /// Текст ошибки
        /// </param>
        /// <param name="timeout">
        /// Timeout
        /// </param>
        public static void AddWarningMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
        {
            try
            {
                // Warnings default to 4 seconds, between notifications (2) and errors (8).
                timeout ??= TimeSpan.FromSeconds(4);
                if (operationService == null)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                operationService.AddWarningMessage(message, Consts.PluginName, timeout);
                Log.Information("Notification [WARN] {Sender} {Timeout}: {Message}", Consts.PluginName, timeout, message);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown.
                Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
            }
        }

        /// <summary>
        /// Печатает xml-документ
        /// </summary>
        /// <param name="operationService">
        /// Операция
        /// </param>
        /// <param name="element">
        /// Элемент
        /// </param>
        public static void Print(this IOperationService operationService, XElement element)
        {
            // Unlike the message helpers, the print helpers reject a null service with an
            // exception instead of returning quietly.
            if (operationService == null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            // The printer lookup sits outside the try, so a failure while getting the printer
            // reaches the caller rather than the on-screen error below.
            var printer = operationService.TryGetDocumentPrinter();
            try
            {
                // The element is used as the document markup as it is; nothing here checks or
                // wraps it.
                var document = new Document { Markup = element };
                operationService.Print(printer, document);
                // Logged after the print call, so the markup appears in the log only for prints
                // that did not throw.
                Log.Information("Document print: {Document}", document.Markup);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                // Print errors are shown to the cashier for 10 seconds, longer than the 8-second
                // default, and are not rethrown.
                operationService.AddErrorMessage($"Печать чека не доступна из-за ошибки: {ex.Message}", TimeSpan.FromSeconds(10));
            }            
        }

        /// <summary>
        /// Печатает текст
        /// </summary>
        /// <param name="operationService">
        /// Операция
        /// </param>
        /// <param name="text">
        /// Текст
        /// </param>
        public static void Print(this IOperationService operationService, string text)
        {
            if (operationService == null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            // Plain text is wrapped in two nested left elements, e.g. "Total" becomes
            // <left><left>Total</left></left>, and then goes through the XML overload, so it
            // shares that overload's error handling.
            var element = new XElement("left", new XElement("left", text));
            Print(operationService, element);
        }

        /// <summary>
        /// Установка проблемы доставки
        /// </summary>
        /// <param name="operationService">
        /// Операция
        /// </param>
        /// <param name="comment">
        /// Комментарий
        /// </param>
        /// <param name="order">
        /// Заказ        
        /// </param>
        public static void SetDeliveryProblem(this IOperationService operationService, string comment, IOrder order)
        {
            if (operationService == null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            // Both changes go into one edit session so they are submitted together by the single
            // call below.
            var editSession = operationService.CreateEditSession();
            // The as-cast yields null when the order does not implement the delivery order stub
            // interface, and that null is passed on as is.
            editSession.ChangeDeliveryProblemComment(comment, order as Resto.Front.Api.Editors.Stubs.IDeliveryOrderStub);
            // The problem flag is set to true after the comment; this method never clears it.
            editSession.ChangeDeliveryProblemStatus(true, order as Resto.Front.Api.Editors.Stubs.IDeliveryOrderStub);
            // Submits with the plugin's shared credentials; exceptions from the submit are not
            // caught here and reach the caller.
            operationService.SubmitChanges(PluginContext.Credentials, editSession);
        }
    }
}
