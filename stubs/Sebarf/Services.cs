// Working replacement of the Sebarf framework's service locator and dependency solver, which no
// registry serves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Sebarf.Core.Interfaces;
using Sebarf.ProcessChains;

namespace Sebarf.Core.Interfaces
{
    public interface IServiceLocatorService
    {
        void RegisterService(object service);

        /// <summary>
        /// The first registered service assignable to T, else default.
        /// </summary>
        T GetRegisteredService<T>();

        IEnumerable<T> GetRegisteredServices<T>();
    }
}

namespace Sebarf.Services.Impl
{
    public class ServiceRegistrationLocatorService : IServiceLocatorService
    {
        #region Fields

        private readonly List<object> m_services = new List<object>();

        #endregion Fields

        #region Public methods

        public void RegisterService(object service)
        {
            m_services.Add(service);
        }

        public T GetRegisteredService<T>()
        {
            return m_services.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The services assignable to T, in registration order.
        /// </summary>
        public IEnumerable<T> GetRegisteredServices<T>()
        {
            return m_services.OfType<T>().ToList();
        }

        public IEnumerable<T> GetAllRegisteredServices<T>()
        {
            return GetRegisteredServices<T>();
        }

        #endregion Public methods
    }

    public static class ServiceDependencySolver
    {
        /// <summary>
        /// Sets each public writable property of the item that is still null to the first
        /// registered service of its type (never object); a process step's next steps follow.
        /// </summary>
        public static void ResolveDependencies(object item, IServiceLocatorService serviceLocator)
        {
            foreach (var property in item.GetType().GetProperties())
            {
                if (property.GetSetMethod() == null || property.PropertyType == typeof(object) ||
                    property.GetIndexParameters().Length > 0 || property.GetValue(item, null) != null)
                {
                    continue;
                }

                var service = serviceLocator.GetRegisteredServices<object>().FirstOrDefault(property.PropertyType.IsInstanceOfType);
                if (service != null)
                {
                    property.SetValue(item, service, null);
                }
            }

            var step = item as IProcessStep;
            if (step != null && step.GetNextStep() != null)
            {
                ResolveDependencies(step.GetNextStep(), serviceLocator);
            }
        }
    }

    public class ResolveDependenciesRequest
    {
        public object ResolveMyReferences { get; set; }
    }

    public class ResolveDependenciesRequestHandler
    {
        public void ProcessRequest(ResolveDependenciesRequest request, IServiceLocatorService serviceLocator)
        {
            ServiceDependencySolver.ResolveDependencies(request.ResolveMyReferences, serviceLocator);
        }
    }

    public class RootPathProviderService
    {
        public RootPathProviderService(string rootPath)
        {
            RootPath = rootPath;
        }

        public string RootPath { get; private set; }
    }

    public class ObjectHierarchyFlattenerService
    {
    }

    /// <summary>
    /// Runs actions on the thread of the dispatcher that it was given.
    /// </summary>
    public class DispatcherLocatorService
    {
        #region Fields

        private readonly Dispatcher m_dispatcher;

        #endregion Fields

        #region Constructor

        public DispatcherLocatorService(Dispatcher dispatcher)
        {
            m_dispatcher = dispatcher;
        }

        #endregion Constructor

        #region Public methods

        public void Invoke(Action action)
        {
            if (m_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // The Delegate overload, which every WindowsBase has.
                m_dispatcher.Invoke((Delegate)action);
            }
        }

        #endregion Public methods
    }
}
