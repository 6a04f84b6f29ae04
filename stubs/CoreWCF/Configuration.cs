// Stand-in for the CoreWCF server library, which is not served here: registering services and
// endpoints on an ASP.NET Core application. It records what is registered and speaks no protocol.
using System;
using System.Collections.Generic;
using CoreWCF.Channels;
using CoreWCF.Configuration;
using CoreWCF.Description;
using Microsoft.AspNetCore.Builder;

namespace CoreWCF.Configuration
{
    /// <summary>
    /// Services and endpoints are recorded, not hosted: UseServiceModel hands a new ServiceBuilder
    /// to the configure callback and stores it in the static Registered, so each call replaces the
    /// last record; unlike CoreWCF, nothing listens for requests.
    /// </summary>
    public class ServiceOptions
    {
        public ICollection<Uri> BaseAddresses { get; } = new List<Uri>();
    }

    public class ServiceEndpoint
    {
        public ServiceEndpoint(Type service, Type contract, Binding binding, string address)
        {
            Service = service;
            Contract = contract;
            Binding = binding;
            Address = address;
        }

        public Type Service { get; }

        public Type Contract { get; }

        public Binding Binding { get; }

        public string Address { get; }
    }

    public interface IServiceBuilder
    {
        IServiceBuilder AddService<TService>(Action<ServiceOptions> options) where TService : class;

        IServiceBuilder AddServiceEndpoint<TService, TContract>(Binding binding, string address) where TService : class;
    }

    /// <summary>
    /// What an application registered: services with their options, and endpoints.
    /// </summary>
    public class ServiceBuilder : IServiceBuilder
    {
        public Dictionary<Type, ServiceOptions> Services { get; } = new Dictionary<Type, ServiceOptions>();

        public List<ServiceEndpoint> Endpoints { get; } = new List<ServiceEndpoint>();

        public IServiceBuilder AddService<TService>(Action<ServiceOptions> options) where TService : class
        {
            var serviceOptions = new ServiceOptions();
            options?.Invoke(serviceOptions);
            Services[typeof(TService)] = serviceOptions;
            return this;
        }

        public IServiceBuilder AddServiceEndpoint<TService, TContract>(Binding binding, string address) where TService : class
        {
            Endpoints.Add(new ServiceEndpoint(typeof(TService), typeof(TContract), binding, address));
            return this;
        }
    }

    public static class ServiceModelApplicationBuilderExtensions
    {
        /// <summary>
        /// The last application's registrations.
        /// </summary>
        public static ServiceBuilder Registered { get; private set; }

        public static IApplicationBuilder UseServiceModel(this IApplicationBuilder app, Action<IServiceBuilder> configureServices)
        {
            var builder = new ServiceBuilder();
            configureServices(builder);
            Registered = builder;
            return app;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceModelServiceCollectionExtensions
    {
        /// <summary>
        /// The collection is returned unchanged, whereas CoreWCF registers its hosting services
        /// here.
        /// </summary>
        public static IServiceCollection AddServiceModelServices(this IServiceCollection services) => services;

        public static IServiceCollection AddServiceModelMetadata(this IServiceCollection services) =>
            services.AddSingleton<ServiceMetadataBehavior>();
    }
}
