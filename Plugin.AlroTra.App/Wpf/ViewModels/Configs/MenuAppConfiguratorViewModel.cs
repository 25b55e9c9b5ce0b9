/*
 * Edits MenuApp settings. The constructor copies the plugin's one MenuAppConfig into editable
 * fields, so typing changes nothing shared until Apply runs. Verification builds a throwaway
 * config from the entered values and asks for a token, and its AccessStatus result feeds the
 * Access property. Apply parses client_id, writes the values into the shared config object and
 * saves that object to the file. Each command runs through Observable.Start, away from the calling
 * thread, so closing the window has to go through the view's dispatcher.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Clients.MenuApp.Clients;
using Clients.MenuApp.Models;
using LazyCache;
using Ninject;
using Plugin.AlroTra.App.Enums;
using Plugin.AlroTra.App.Wpf.Views.Configs;
using ReactiveUI;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.AlroTra.App.Wpf.ViewModels.Configs
{
    /// <summary>
    /// Edits the saved MenuApp settings: starts from them, checks the values as entered and saves them on Apply.
    /// </summary>
    public sealed class MenuAppConfiguratorViewModel : ReactiveObject
    {
        private readonly IViewManager _viewManager;
        private readonly MenuAppConfiguratorView _view;
        /// <summary>
        /// Holds the last value from VerificationCommand. Before any check it holds
        /// default(AccessStatus), the first member NotChecked, so the converter shows no message
        /// and black text.
        /// </summary>
        private readonly ObservableAsPropertyHelper<AccessStatus> _access;
        /// <summary>
        /// Holds the ThrownExceptions subscriptions for the lifetime of the view model.
        /// </summary>
        private readonly CompositeDisposable _disposables;
        private string _clientId;
        private string _clientSecret;
        private string _server;
        private bool? _openDiagnostic;

        public MenuAppConfiguratorViewModel(IViewManager viewManager, MenuAppConfiguratorView view)
        {
            _viewManager = viewManager;
            _view = view;
            var config = PluginContext.MenuAppConfig;
            // The numeric id is shown as text, for example 123 becomes "123". It is parsed back
            // only in Verify and Apply.
            _clientId = config.ClientId.ToString();
            _clientSecret = config.ClientSecret;
            _server = config.Server;
            _openDiagnostic = config.OpenDiagnostic;

            ClientIdClearCommand = ReactiveCommand.Create(() => { ClientId = string.Empty; });
            ClientSecretClearCommand = ReactiveCommand.Create(() => { ClientSecret = string.Empty; });
            ServerClearCommand = ReactiveCommand.Create(() => { Server = string.Empty; });
            // Verify runs on a scheduler thread, and its AccessStatus return value becomes the
            // command's output.
            VerificationCommand = ReactiveCommand.CreateFromObservable(() => Observable.Start(Verify));
            ApplyCommand = ReactiveCommand.CreateFromObservable(() => Observable.Start(Apply));
            // The window may only be closed on its own dispatcher thread, and this command runs
            // elsewhere.
            CloseCommand = ReactiveCommand.CreateFromObservable(() => Observable.Start(() => _view.Dispatcher.Invoke(_view.Close)));
            // Each value the command produces raises a change notification for Access.
            _access = VerificationCommand.ToProperty(this, x => x.Access);

            // Exceptions from the commands are only logged, so they do not bring down the host.
            _disposables = new CompositeDisposable
            {
                VerificationCommand.ThrownExceptions.Subscribe(ex => { Log.Error(ex, ex.Message); }),
                ApplyCommand.ThrownExceptions.Subscribe(ex => { Log.Error(ex, ex.Message); }),
                CloseCommand.ThrownExceptions.Subscribe(ex => { Log.Error(ex, ex.Message); })
            };
        }

        public string ClientId
        {
            get => _clientId;
            set => this.RaiseAndSetIfChanged(ref _clientId, value);
        }

        public string ClientSecret
        {
            get => _clientSecret;
            set => this.RaiseAndSetIfChanged(ref _clientSecret, value);
        }

        public string Server
        {
            get => _server;
            set => this.RaiseAndSetIfChanged(ref _server, value);
        }

        public bool? OpenDiagnostic
        {
            get => _openDiagnostic;
            set => this.RaiseAndSetIfChanged(ref _openDiagnostic, value);
        }

        /// <summary>
        /// If Verify throws anything but UriFormatException, the error goes to ThrownExceptions and
        /// Access keeps its previous value.
        /// </summary>
        public AccessStatus Access => _access.Value;

        public ReactiveCommand<Unit, Unit> ClientIdClearCommand { get; }

        public ReactiveCommand<Unit, Unit> ClientSecretClearCommand { get; }

        public ReactiveCommand<Unit, Unit> ServerClearCommand { get; }

        public ReactiveCommand<Unit, AccessStatus> VerificationCommand { get; }

        public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

        public ReactiveCommand<Unit, Unit> CloseCommand { get; }

        /// <summary>
        /// Asks the token endpoint with the values as entered, not the saved ones.
        /// </summary>
        private AccessStatus Verify()
        {
            try
            {
                // A failed parse leaves clientId at 0. Text that is not a number is therefore
                // checked as client id 0 rather than rejected, unlike in Apply.
                int.TryParse(ClientId, out var clientId);
                var config = new MenuAppConfig { ClientId = clientId, ClientSecret = ClientSecret, Server = Server };
                // A fresh client built from the entered config tests the typed server and
                // credentials, not the saved ones. It shares the application cache with the
                // clients bound in the kernel.
                var response = new AuthenticationClient(PluginContext.Kernel.Get<IAppCache>(), Log.Logger, config)
                    .GetAuthToken(new AuthBody { ClientId = config.ClientId, ClientSecret = config.ClientSecret });
                // As in the diagnostics, no status code means that no HTTP response came at all.
                if (response.StatusCode == default)
                {
                    // default(HttpStatusCode) is 0, which is what a response with no HTTP reply
                    // carries.
                    return AccessStatus.HostUnreachable;
                }

                return response.IsSuccessful ? AccessStatus.Allowed : AccessStatus.Refused;
            }
            catch (UriFormatException ex)
            {
                Log.Error(ex, ex.Message);
                // A Server value that cannot form a URI throws while the request address is built,
                // and that case is reported as unreachable.
                return AccessStatus.HostUnreachable;
            }
        }

        /// <summary>
        /// Writes the values into the plugin's one MenuApp configuration and saves it; clients and diagnostics use it from then on.
        /// </summary>
        private void Apply()
        {
            if (!int.TryParse(ClientId, out var clientId))
            {
                // A non-numeric client_id stops Apply before any field of the shared config
                // changes, so nothing is half-written.
                _viewManager.ShowErrorPopup("client_id must be a number");
                return;
            }

            // Changes the shared object in place. Anything that reads PluginContext.MenuAppConfig,
            // including clients created later by the kernel bindings, sees the new values at once.
            var config = PluginContext.MenuAppConfig;
            config.ClientId = clientId;
            config.ClientSecret = ClientSecret;
            config.Server = Server;
            // An unchecked or null checkbox is saved as false.
            config.OpenDiagnostic = OpenDiagnostic == true;
            // Saved only after all four fields are set, so the file holds one consistent set of
            // values.
            PluginContext.SaveMenuAppConfig();
            Log.Information("MenuApp settings saved to {Path}", PluginContext.MenuAppConfigPath);
        }
    }
}
