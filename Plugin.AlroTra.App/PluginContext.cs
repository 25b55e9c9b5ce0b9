namespace Plugin.AlroTra
{
    using System.IO;

    using Awesome.Iiko.ViewSession;

    using Clients.MenuApp.Clients;
    using Clients.MenuApp.Interfaces;
    using Clients.MenuApp.Models;

    using LazyCache;

    using Newtonsoft.Json;

    using Ninject;

    using Plugin.AlroTra.App.Extensions;
    using Plugin.AlroTra.App.Wpf.Converters;
    using Plugin.Extension;

    using ReactiveUI;

    using Resto.Front.Api;
    using Resto.Front.Api.Data.Security;

    using Serilog;

    using Splat;

    /// <summary>
    /// Контекст модуля: сервисы хоста, пользователь плагина, настройки MenuApp и ядро зависимостей
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Файл настроек MenuApp, рядом со сборкой плагина
        /// </summary>
        public static string MenuAppConfigPath => Path.Combine(Path.GetDirectoryName(typeof(PluginContext).Assembly.Location), "MenuAppConfig.json");

        public static IOperationService Operations { get; private set; }

        public static INotificationService Notifications { get; private set; }

        /// <summary>
        /// Настройки MenuApp: одни на весь плагин, их правит конфигуратор
        /// </summary>
        public static MenuAppConfig MenuAppConfig { get; private set; }

        public static IKernel Kernel { get; private set; }

        public static WindowSession ViewSession { get; private set; }

        /// <summary>
        /// Пользователь хоста с PIN плагина; null, если такого нет
        /// </summary>
        public static ICredentials Credentials => Operations.AuthenticateByPin(Consts.IikoUserPin);

        public static IPosLoyaltyClient PosLoyaltyClient => Kernel.Get<IPosLoyaltyClient>();

        public static void Initialize()
        {
            Operations = Resto.Front.Api.PluginContext.Operations;
            Notifications = Resto.Front.Api.PluginContext.Notifications;
            ViewSession = new WindowSession();
            MenuAppConfig = File.Exists(MenuAppConfigPath)
                                ? JsonConvert.DeserializeObject<MenuAppConfig>(File.ReadAllText(MenuAppConfigPath))
                                : MenuAppConfig.Default;

            // The clients are made at each Get, so a Server changed by the configurator applies at once;
            // they share one cache, which keeps the token.
            var appCache = new CachingService();
            Kernel = new StandardKernel();
            Kernel.Bind<IOperationService>().ToMethod(_ => Operations);
            Kernel.Bind<ICredentials>().ToMethod(_ => Credentials);
            Kernel.Bind<IMenuAppConfig>().ToMethod(_ => MenuAppConfig);
            Kernel.Bind<IAppCache>().ToMethod(_ => appCache);
            Kernel.Bind<IAuthenticationClient>().ToMethod(_ => new AuthenticationClient(appCache, Log.Logger, MenuAppConfig));
            Kernel.Bind<IPosLoyaltyClient>().ToMethod(context => new PosLoyaltyClient(context.Kernel.Get<IAuthenticationClient>(), Log.Logger, appCache, MenuAppConfig));

            Locator.CurrentMutable.RegisterConstant(new AccessStatusConverter(), typeof(IBindingTypeConverter));
            Locator.CurrentMutable.RegisterConstant(new BooleanToVisibilityConverter(), typeof(IBindingTypeConverter));
        }

        /// <summary>
        /// Сохраняет настройки MenuApp в файл
        /// </summary>
        public static void SaveMenuAppConfig()
        {
            File.WriteAllText(MenuAppConfigPath, MenuAppConfig.ToJson());
        }
    }
}
