/*
 * Hosts a CoreWCF service inside the process on local port 5000 and relays text both ways with a
 * connected browser client. The first read of Instance builds and starts the host, with the
 * endpoint path made from a fresh GUID. A client calls Connect to register its callback channel.
 * Service.SendMessage then pushes text through that channel, and text the client sends goes to
 * EventHandler.Instance.Handle.
 */
using System;
using CoreWCF;
using CoreWCF.Description;
using ZalroZa.CoreWCFCommonLib.WCFInterfaces;
using CoreWCF.Configuration;
using System.Windows;
using CoreWCF.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ZalroZa.CloudService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Service
    {
        protected static Service _Instance;
        protected string _GUID;
        public static Service Instance
        {
            get
            {
                // The host starts on the first read of Instance.
                if ( _Instance == null)
                {
                    _Instance = new Service();
                }
                return _Instance;
            }
        }
        public string GUID
        {
            get
            {
                return _GUID;
            }
        }
        protected Service()
        {
            // The endpoint becomes the base address plus "/" and this GUID, so a client needs the
            // value to connect.
            _GUID = System.Guid.NewGuid().ToString();
            var builder = WebApplication.CreateBuilder();
            builder.Services.AddServiceModelServices().AddServiceModelMetadata();
            // Metadata addresses are then taken from the headers of the incoming request.
            builder.Services.AddSingleton<IServiceBehavior, UseRequestHeadersForMetadataAddressBehavior>();
            var app = builder.Build();
            var binding = new NetHttpBinding(CoreWCF.Channels.BasicHttpSecurityMode.None);
            // Raising the limits to int.MaxValue and the timeout to the maximum lets large
            // messages through and keeps idle sessions open.
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            app.UseServiceModel(builder =>
            {
                builder.AddService<ServiceImplementation>(serviceOptions =>
                {
                    serviceOptions.BaseAddresses.Add(new Uri("http://localhost:5000"));
                }).AddServiceEndpoint<ServiceImplementation, IService>(
                    binding,
                    $"/{_GUID}");
            });

            var serviceMetadataBehavior = app.Services.GetRequiredService<ServiceMetadataBehavior>();
            serviceMetadataBehavior.HttpGetEnabled = true;
            serviceMetadataBehavior.HttpsGetEnabled = true;
            // Start returns once the host is running, so the constructor completes while the
            // service keeps serving.
            app.Start();

            Serilog.Log.Information("Plugin CoreWCF browser service started. Guid: {Guid}", _GUID);
        }
        public void SendMessage(string message)
        {
            Serilog.Log.Information("Plugin service sending callback message to browser: {Message}", message);
            // Uses the callback stored by the latest Connect, so Connect must have run first.
            ServiceImplementation.Callback.SendCallbackMessage(message);
        }
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession )]
        public class ServiceImplementation : IService
        {
            public void Connect()
            {
                // The property is static, so a later Connect replaces the callback of an earlier
                // client.
                Callback = OperationContext.Current.GetCallbackChannel<IClient>();
                Serilog.Log.Information("Browser callback channel connected to plugin service.");
            }
            public static IClient Callback { get; set; }

            public void SendMessage(string message)
            {
                Serilog.Log.Information("Plugin service received browser message: {Message}", message);
                ZalroZa.CloudService.EventHandler.Instance.Handle(message);
            }
        }
    }
}
