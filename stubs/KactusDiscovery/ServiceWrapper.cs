// Stand-in for the maker's channel library: builds a WCF channel from a client endpoint of a
// configuration file, as KNmCcxcbBD.KNmCcxcb.Set_Appserver asks of it.
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Opens configFile, finds the client endpoint named endpointName, and creates a channel to
        /// its address with its binding and binding configuration.
        /// </summary>
        public ServiceWrapper(string configFile, string endpointName)
        {
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = configFile }, ConfigurationUserLevel.None);
            ServiceModelSectionGroup serviceModel = ServiceModelSectionGroup.GetSectionGroup(config);

            ChannelEndpointElement endpoint = null;
            foreach (ChannelEndpointElement element in serviceModel.Client.Endpoints)
                if (element.Name == endpointName)
                    endpoint = element;
            if (endpoint == null)
                throw new ArgumentException("No client endpoint named '" + endpointName + "' in " + configFile);

            BindingCollectionElement bindings = serviceModel.Bindings[endpoint.Binding];
            Binding binding = (Binding)Activator.CreateInstance(bindings.BindingType);
            foreach (IBindingConfigurationElement element in bindings.ConfiguredBindings)
                if (element.Name == endpoint.BindingConfiguration)
                    element.ApplyConfiguration(binding);

            Channel = new ChannelFactory<T>(binding, new EndpointAddress(endpoint.Address)).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
