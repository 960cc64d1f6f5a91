/*
 * Builds a standalone OWIN application delegate by running Startup's configuration on a fresh
 * AppBuilder. ServiceConfiguration supplies the virtual path prefix and the maintenance flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Builder;

namespace telbezo.besa
{
    public static class Middleware
    {
        public static Func<IDictionary<string, object>, Task> GetAppFunc(ServiceConfiguration configuration)
        {
            var builder = new AppBuilder();
            var startUp = new Startup();
            startUp.Configuration(builder, configuration);

            return builder.Build();
        }

    }

    public class ServiceConfiguration
    {
        public bool IsMaintanceMode { get; set; }

        public string VirtualPath { get; set; }

        /// <summary>
        /// This is a public static mutable instance that the parameterless Startup.Configuration
        /// passes on. Changing its properties affects every pipeline built from it afterwards.
        /// </summary>
        public static ServiceConfiguration Default = new ServiceConfiguration
        {
            IsMaintanceMode = false ,
            VirtualPath = "/besa"
        };
    }
}
