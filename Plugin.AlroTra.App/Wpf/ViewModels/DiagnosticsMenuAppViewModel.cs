/*
 * Runs a fixed set of MenuApp health checks and exposes the results for a diagnostics window. The
 * constructor wires DiagnosticCommand to the DiagnosticsItems property and starts it once, so the
 * checks run as soon as the view model is built. Diagnostic works off the UI thread through
 * Observable.Start and makes a blocking authentication request with the configured client
 * credentials. Close returns to the view's dispatcher to shut the window. Exceptions from either
 * command are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Clients.MenuApp.Interfaces;
using Clients.MenuApp.Models;
using Plugin.AlroTra.App.Enums;
using Plugin.AlroTra.App.Extensions.MenuApp;
using Plugin.AlroTra.App.Wpf.Views;
using ReactiveUI;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.AlroTra.App.Wpf.ViewModels
{
    public sealed class DiagnosticsMenuAppViewModel: ReactiveObject, IValidatableViewModel
    {
        private string UserForPluginsString => "User for plugins";
        private string SettingPaymentTypesString => "Setting up payment types";
        private string HostAvailabilityMenuAppString => "Host Availability MENU APP";
        private string CheckInternetConnectionString => "Check your internet connection";
        private string CorrectnessOfParametersString => "Correctness of parameters: 'client_id', 'client_secret'";
        /// <summary>
        /// Backed by the output of DiagnosticCommand, so it stays empty until the first run
        /// completes and is replaced by each later run.
        /// </summary>
        public IEnumerable<Models.DiagnosticsItem> DiagnosticsItems => _diagnosticsItems.Value;
        private readonly ICredentials _credentials;
        private readonly IOperationService _operations;
        private readonly IAuthenticationClient _authenticationClient;
        private readonly CompositeDisposable _disposables;
        private readonly DiagnosticsMenuAppView _view;
        private readonly IMenuAppConfig _menuAppConfig;
        private readonly ObservableAsPropertyHelper<IEnumerable<Models.DiagnosticsItem>> _diagnosticsItems;
        public ReactiveCommand<Unit, Unit> CloseCommand { get; }
        public ReactiveCommand<Unit, IEnumerable<Models.DiagnosticsItem>> DiagnosticCommand { get; }
        public ValidationContext ValidationContext { get; } = new ValidationContext();

        /// <summary>
        /// Leaves every dependency and command unset.
        /// </summary>
        public DiagnosticsMenuAppViewModel(){}
        public DiagnosticsMenuAppViewModel(DiagnosticsMenuAppView view, IAuthenticationClient authenticationClient, IMenuAppConfig menuAppConfig, IOperationService operations, ICredentials credentials)
        {
            try
            {
                _view = view;
                _operations = operations;
                _credentials = credentials;
                _authenticationClient = authenticationClient;
                _menuAppConfig = menuAppConfig;
                DiagnosticCommand = ReactiveCommand.CreateFromObservable(Diagnostic);
                CloseCommand = ReactiveCommand.CreateFromObservable(Close);
                // The property helper must be subscribed before the command is executed below, or
                // the first result would not reach DiagnosticsItems.
                _diagnosticsItems = DiagnosticCommand.ToProperty(this, x => x.DiagnosticsItems);
                // Starts the first diagnostic run right away without awaiting it; the constructor
                // returns while the checks run in the background.
                DiagnosticCommand.Execute().RunAsync(System.Threading.CancellationToken.None);

                // These subscriptions keep command failures from surfacing as unhandled errors;
                // each exception is written to the log.
                _disposables = new CompositeDisposable
                {
                    CloseCommand.ThrownExceptions.Subscribe(ex => { Log.Error(ex, ex.Message); }),
                    DiagnosticCommand.ThrownExceptions.Subscribe(ex => { Log.Error(ex, ex.Message); })
                };
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                // Any failure while wiring up the view model ends the whole view session instead
                // of showing a partly built window.
                PluginContext.ViewSession.Close();
            }
        }

        public IObservable<Unit> Close()
        {
            return Observable.Start(() =>
            {
                // Observable.Start runs this on a scheduler thread, but a WPF window may only be
                // closed on its own thread, so the call goes through the view's Dispatcher.
                _view.Dispatcher.Invoke(_view.Close);
            });
        }
        
        public IObservable<IEnumerable<Models.DiagnosticsItem>> Diagnostic()
        {
            // The checks run on a scheduler thread, so the synchronous authentication call below
            // does not freeze the window.
            return Observable.Start(() =>
            {
                // The list always ends up with four rows in this order: payment type, plugin user,
                // host availability, parameter correctness.
                var diagnosticsItems = new List<Models.DiagnosticsItem>();

                if (_operations.GetMenuAppDiscountPaymentType() is null)
                {
                    diagnosticsItems.Add(new Models.DiagnosticsItem
                    {
                        Name = SettingPaymentTypesString, Status = DiagnosticsStatus.Error, Information = "Не найден тип оплаты для скидки MenuApp"
                    });
                }
                else
                {
                    diagnosticsItems.Add(new Models.DiagnosticsItem
                    {
                        Name = SettingPaymentTypesString, Status = DiagnosticsStatus.Success, Information = string.Empty
                    });
                    
                }

                if (_credentials is null)
                {
                    diagnosticsItems.Add(new Models.DiagnosticsItem
                    {
                        Name = UserForPluginsString, Status = DiagnosticsStatus.Error, Information = "Не найден пользователь для работы плагина"
                    });
                }
                else
                {
                    diagnosticsItems.Add(new Models.DiagnosticsItem
                    {
                        Name = UserForPluginsString, Status = DiagnosticsStatus.Success, Information = string.Empty
                    });
                    
                }
                
                var body = new AuthBody
                {
                    ClientId = _menuAppConfig.ClientId,
                    ClientSecret = _menuAppConfig.ClientSecret
                };

                // The same response feeds both of the last two checks, so only one network request
                // is made per run.
                var responseAuth =  _authenticationClient.GetAuthToken(body);

                // A status code left at its default value is read as no reply from the host, so
                // the row suggests checking the internet connection.
                if (responseAuth.StatusCode == default)
                {
                    diagnosticsItems.Add(new Models.DiagnosticsItem
                    {
                        Name = HostAvailabilityMenuAppString, Status = DiagnosticsStatus.Error, Information = CheckInternetConnectionString
                    });
                }
                else
                {
                    diagnosticsItems.Add(new Models.DiagnosticsItem
                    {
                        Name = HostAvailabilityMenuAppString, Status = DiagnosticsStatus.Success, Information = string.Empty
                    });
                }

                // Checked separately from the status code, so an unreachable host usually marks
                // both the host row and the parameters row as errors.
                if (!responseAuth.IsSuccessful)
                {
                    diagnosticsItems.Add(new Models.DiagnosticsItem
                    {
                        Name = CorrectnessOfParametersString, Status = DiagnosticsStatus.Error, Information = string.Empty
                    });
                }
                else
                {
                    diagnosticsItems.Add(new Models.DiagnosticsItem
                    {
                        Name = CorrectnessOfParametersString, Status = DiagnosticsStatus.Success, Information = string.Empty
                    });
                }

                return diagnosticsItems;
            });
        }
    }
}
