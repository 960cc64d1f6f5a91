// Stand-in for Autofac.WebApi2 (not served here): Web API's dependency resolver over an Autofac
// container, with a lifetime scope for each request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Dependencies;

namespace Autofac.Integration.WebApi
{
    public class AutofacWebApiDependencyResolver : IDependencyResolver
    {
        private readonly ILifetimeScope _scope;

        public AutofacWebApiDependencyResolver(ILifetimeScope container)
        {
            _scope = container;
        }

        public object GetService(Type serviceType)
        {
            return _scope.ResolveOptional(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            var all = (IEnumerable<object>)_scope.ResolveOptional(typeof(IEnumerable<>).MakeGenericType(serviceType));
            return all ?? Enumerable.Empty<object>();
        }

        /// <summary>
        /// Web API disposes the scope when the request ends, and with it what the scope created.
        /// </summary>
        public IDependencyScope BeginScope()
        {
            return new AutofacWebApiDependencyResolver(_scope.BeginLifetimeScope());
        }

        public void Dispose()
        {
            _scope.Dispose();
        }
    }
}
