using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Plugin.Extension;
using Resto.Front.Api.InMemory;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>The in-memory host with the plugin's user, and the AlroTra module started on it as EntryPoint starts it.</summary>
    public sealed class HostedModule : IDisposable
    {
        private readonly Stack<IDisposable> _subscriptions = new();

        public HostedModule(Action<InMemoryHost> beforeStart = null)
        {
            Host.AddUser("Plugin user", Consts.IikoUserPin);
            beforeStart?.Invoke(Host);
            AlroTra.PluginContext.Initialize();
            AlroTra.Main.Run(_subscriptions);
        }

        public InMemoryHost Host { get; } = new();

        /// <summary>A loopback address on a port that is free now.</summary>
        public static string FreeLoopbackPrefix()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        public void Dispose()
        {
            AlroTra.Main.Stop();
            while (_subscriptions.Count > 0)
            {
                _subscriptions.Pop().Dispose();
            }
        }
    }
}
