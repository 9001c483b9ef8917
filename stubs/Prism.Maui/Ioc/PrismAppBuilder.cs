// Stand-in for Prism.Maui: Prism.Ioc registrations on Microsoft.Extensions.DependencyInjection, and the app builder that creates the window.
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using Prism.Events;
using Prism.Navigation;

namespace Prism.Ioc;

public interface IContainerRegistry
{
    void Register<TFrom, TTo>() where TTo : TFrom;

    void RegisterForNavigation<TView>() where TView : Page;

    void RegisterForNavigation<TView, TViewModel>() where TView : Page;
}

/// <summary>Services are transient; pages are registered by their type name and built at navigation time.</summary>
internal class ContainerRegistry : IContainerRegistry
{
    private readonly IServiceCollection _services;

    public ContainerRegistry(IServiceCollection services) => _services = services;

    public Dictionary<string, (Type Page, Type ViewModel)> Pages { get; } = new();

    public string StartUri { get; set; }

    public void Register<TFrom, TTo>() where TTo : TFrom => _services.AddTransient(typeof(TFrom), typeof(TTo));

    public void RegisterForNavigation<TView>() where TView : Page => Pages[typeof(TView).Name] = (typeof(TView), null);

    public void RegisterForNavigation<TView, TViewModel>() where TView : Page => Pages[typeof(TView).Name] = (typeof(TView), typeof(TViewModel));
}

public class PrismAppBuilder
{
    private readonly ContainerRegistry _registry;

    /// <summary>
    /// Adds the event aggregator (one for the app) and a window creator to the MAUI services: when the
    /// Application creates its window, the window navigates to the URI given to CreateWindow.
    /// </summary>
    public PrismAppBuilder(MauiAppBuilder builder)
    {
        _registry = new ContainerRegistry(builder.Services);
        builder.Services.AddSingleton<IEventAggregator, EventAggregator>();
        builder.Services.AddSingleton<IWindowCreator>(services => new WindowCreator(services, _registry));
    }

    /// <summary>What the platform registers after the app's own types, as Prism's platform initializer does; the last registration wins.</summary>
    public static Action<IContainerRegistry> PlatformTypes { get; set; }

    public PrismAppBuilder RegisterTypes(Action<IContainerRegistry> registerTypes)
    {
        registerTypes(_registry);
        PlatformTypes?.Invoke(_registry);
        return this;
    }

    public PrismAppBuilder CreateWindow(string uri)
    {
        _registry.StartUri = uri;
        return this;
    }

    private class WindowCreator(IServiceProvider services, ContainerRegistry registry) : IWindowCreator
    {
        public Window CreateWindow(Application app, IActivationState activationState)
        {
            var window = new Window();
            var result = new PageNavigationService(services, registry, window, null).NavigateAsync(registry.StartUri).GetAwaiter().GetResult();
            if (!result.Success) ExceptionDispatchInfo.Throw(result.Exception);
            return window;
        }
    }
}
