/*
 * Configures the OWIN pipeline in this order: optional virtual-path stripping, embedded static
 * assets, an optional maintenance gate, then Web API. An Autofac container holds the services,
 * repositories and controllers and serves as Web API's dependency resolver. Routing uses attribute
 * routes only. The order matters: path stripping runs first so that the asset and API stages match
 * paths without the prefix. The maintenance gate is added just before Web API, so it only
 * intercepts requests the file server did not handle.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection;
using System.Web.Http;
using Autofac;
using Autofac.Integration.WebApi;
using Microsoft.Owin;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using Owin;
using Provision.Providers.MemoryCache;
using telbezo.besa.BesaCareImport;
using telbezo.besa.BesaImport;
using telbezo.besa.BesaResource;
using telbezo.besa.Controller;
using telbezo.besa.Services;
using telbezo.besa.bravizo;

namespace telbezo.besa
{
    public class Startup
    {
        /// <summary>
        /// Used when the host calls Configuration with only an app builder; it applies
        /// ServiceConfiguration.Default, which sets the prefix "/besa" and turns maintenance off.
        /// </summary>
        public void Configuration(IAppBuilder app)
        {
            Configuration(app, ServiceConfiguration.Default);
        }

        public void Configuration(IAppBuilder app, ServiceConfiguration configuration)
        {
            // A null or empty VirtualPath skips prefix stripping, so requests must then arrive
            // without any prefix.
            if (!String.IsNullOrEmpty(configuration.VirtualPath))
            {
                app.Use<BasePathMiddleware>(new PathString(configuration.VirtualPath));
            }

            // Serves "/assets/..." from resources embedded under the "telbezo.besa.Assets"
            // namespace. It sits before the maintenance check, so assets stay reachable during
            // maintenance.
            app.UseFileServer(new FileServerOptions
            {
                RequestPath = new PathString("/assets"),
                FileSystem = new EmbeddedResourceFileSystem(this.GetType().Assembly, "telbezo.besa.Assets")
            });

            var builder = new ContainerBuilder();
            // Registering the configuration instance lets resolved components take
            // ServiceConfiguration as a constructor dependency.
            builder.RegisterInstance(configuration);
            builder.RegisterType<HtmlActionResultProvider>();

            //cache
            var cache = new MemoryCacheHandler();
            // One cache instance is shared by every component that resolves ICacheHandler.
            builder.RegisterInstance(cache).As<Provision.Interfaces.ICacheHandler>();

            builder.RegisterType<TelbezoBesaSettingsProvider>().As<ITelbezoBesaSettingsProvider>();
            builder.RegisterType<SettingsController>().AsSelf();
            // ResidentIdProvider is the only registered type marked SingleInstance. The other
            // RegisterType entries use Autofac's default, which creates a new instance per
            // resolve.
            builder.RegisterType<ResidentIdProvider>().SingleInstance();

            builder.RegisterType<CareReasonController>().AsSelf();
            builder.RegisterType<BesaImportWebServiceProvider>().As<IBesaImportWebServiceProvider>();
            builder.RegisterType<ResourceWebServiceProvider>().AsSelf();
            builder.RegisterType<BrAnalysisWsVo2CareReasonConverter>().AsSelf();
            builder.RegisterType<SqlConnectionProvider>().As<ISqlConnectionProvider>();
            builder.RegisterType<DataInterfaceInformationProvider>().As<IDataInterfaceInformationProvider>();
            builder.RegisterType<PatientRepository>().As<IPatientRepository>();
            builder.RegisterType<CareReasonRepository>().As<ICareReasonRepository>();
            builder.RegisterType<PatientImportStrategy>().As<IPatientImportStrategy>();
            builder.RegisterType<BesaCareReasonsProvider>().AsSelf();
            builder.RegisterType<CareReasonUpdater>().AsSelf();
            builder.RegisterType<CareReasonCompareStrategy>().AsSelf();
            builder.RegisterType<CareReasonComparer>().As<ICareReasonComparer>();
            builder.RegisterType<CareReasonDiffFormatter>().As<ICareReasonDiffFormatter>();
            builder.RegisterType<AdminController>().AsSelf();
            builder.RegisterType<CareImportWebServiceProvider>().As<ICareImportWebServiceProvider>(); 
            builder.RegisterType<CareImportStrategy>().As<ICareImportStrategy>();
            builder.RegisterType<CareImportRepository>().As<ICareImportRepository>();
            builder.RegisterType<CareImportController>().AsSelf();

            var container = builder.Build();
            var config = new System.Web.Http.HttpConfiguration
            {
                DependencyResolver = new AutofacWebApiDependencyResolver(container)
            };

            // Only attribute routes are mapped, so a controller action is reachable only through
            // its route attribute.
            config.MapHttpAttributeRoutes();
            if (configuration.IsMaintanceMode)
            {
                // When maintenance mode is on, only requests for "/settings" continue to Web API.
                app.Use(typeof(MaintenanceMiddleware));
            }
            app.UseWebApi(config);
        }
    }
}
