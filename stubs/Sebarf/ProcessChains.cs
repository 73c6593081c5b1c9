// Working replacement of the Sebarf framework's process chains and profile loading, which no
// registry serves.
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using Sebarf.Core.Interfaces;
using Sebarf.Diagnostics.Interfaces;
using Sebarf.ProcessChains;

namespace Sebarf.ProcessChains
{
    public interface IProcessStep
    {
        void ProcessItem(object item);

        IProcessStep GetNextStep();
    }

    /// <summary>
    /// A step of a chain; in XAML its content is the next step.
    /// </summary>
    [ContentProperty("NextStep")]
    public abstract class ProcessStep : IProcessStep
    {
        public IProcessStep NextStep { get; set; }

        public abstract void ProcessItem(object item);

        public IProcessStep GetNextStep()
        {
            return NextStep;
        }
    }

    public class ProcessChainManagerService
    {
        #region Fields

        private readonly List<IProcessStep> m_processChains = new List<IProcessStep>();

        #endregion Fields

        #region Public methods

        /// <summary>
        /// The root step of each chain.
        /// </summary>
        public List<IProcessStep> GetProcessChains()
        {
            return m_processChains;
        }

        #endregion Public methods
    }
}

namespace Sebarf.Profiles
{
    /// <summary>
    /// What a configuration holds under one key: its services and its chains.
    /// </summary>
    public class Profile
    {
        #region Fields

        private readonly List<object> m_services = new List<object>();

        private readonly List<IProcessStep> m_processChains = new List<IProcessStep>();

        #endregion Fields

        #region Properties

        public List<object> Services
        {
            get { return m_services; }
        }

        public List<IProcessStep> ProcessChains
        {
            get { return m_processChains; }
        }

        #endregion Properties
    }
}

namespace Sebarf.Profiles.WPF
{
    public class WpfBasedProfileLoadRequest
    {
        public WpfBasedProfileLoadRequest(string profileId, string fileName)
        {
            ProfileId = profileId;
            FileName = fileName;
        }

        public string ProfileId { get; private set; }

        public string FileName { get; private set; }
    }

    public class WpfProfileLoadRequestHandler
    {
        /// <summary>
        /// Reads the file as a ResourceDictionary, registers the services of the asked profile and
        /// hands its chains to the ProcessChainManagerService.
        /// </summary>
        public void ProcessRequest(WpfBasedProfileLoadRequest request, IServiceLocatorService serviceLocator)
        {
            ResourceDictionary dictionary;
            using (var stream = File.OpenRead(request.FileName))
            {
                dictionary = (ResourceDictionary)XamlReader.Load(stream);
            }

            Check.AssertException(dictionary.Contains(request.ProfileId), "profile " + request.ProfileId + " not found in " + request.FileName);

            var profile = (Profile)dictionary[request.ProfileId];
            profile.Services.ForEach(serviceLocator.RegisterService);
            serviceLocator.GetRegisteredService<ProcessChainManagerService>().GetProcessChains().AddRange(profile.ProcessChains);
        }
    }
}
