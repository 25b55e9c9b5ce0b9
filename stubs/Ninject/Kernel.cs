// Stand-in for Ninject, which no registry serves: a kernel that makes an instance at each Get from the method
// bound to the service type, as far as this plugin binds and resolves.
using System;
using System.Collections.Generic;

namespace Ninject
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }

    public interface IKernel : IDisposable
    {
        BindingBuilder<T> Bind<T>();
        object Get(Type service);
    }

    public sealed class BindingBuilder<T>
    {
        private readonly Dictionary<Type, Func<IContext, object>> _bindings;

        internal BindingBuilder(Dictionary<Type, Func<IContext, object>> bindings) => _bindings = bindings;

        public void ToMethod(Func<IContext, T> method) => _bindings[typeof(T)] = context => method(context);
    }

    public sealed class ActivationException : Exception
    {
        public ActivationException(string message) : base(message)
        {
        }
    }

    public sealed class StandardKernel : IKernel, IContext
    {
        private readonly Dictionary<Type, Func<IContext, object>> _bindings = new();

        public IKernel Kernel => this;

        public BindingBuilder<T> Bind<T>() => new(_bindings);

        public object Get(Type service) =>
            _bindings.TryGetValue(service, out var method) ? method(this) : throw new ActivationException($"No binding of {service}");

        public void Dispose() => _bindings.Clear();
    }

    public static class ResolutionExtensions
    {
        public static T Get<T>(this IKernel kernel) => (T) kernel.Get(typeof(T));
    }
}
