/*
 * Lets a WebApplication run the IApplicationBuilder service-model setup and hand back itself as an
 * IHost, so host-style calls can follow.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace CoreWCF.Configuration
{
    internal static class WebApplicationExtensions
    {
        public static IHost UseServiceModel(this WebApplication app, Action<IServiceBuilder> configureServices)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            // The cast selects the IApplicationBuilder overload; app itself is then returned.
            ServiceModelApplicationBuilderExtensions.UseServiceModel((IApplicationBuilder)app, configureServices);
            return app;
        }
    }
}
