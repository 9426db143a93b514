using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.XNET.Plugin.Refnums;

namespace NationalInstruments.XNET.RunTime.Plugin
{
    /// <summary>
    /// Support for name controls, both UI and API.
    /// </summary>
    [ExportNameControlProvider(XnetRefnumInformation.UdrNamespace)]
    public class NameControlProvider : RuntimeNameControlProviderBase, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The list of supported namespaces.
        /// </summary>
        public override IEnumerable<string> SupportedUdrNamespaces
        {
            get
            {
                return impl.SupportedUdrNamespaces;
            }
        }

        /// <summary>
        /// The list of supported classes.
        /// </summary>
        public override IEnumerable<string> SupportedUdrClasses
        {
            get
            {
                return impl.SupportedUdrClasses;
            }
        }

        /// <summary>
        /// Gets and sets XNET DLL access.
        /// </summary>
        [Import(typeof(IXnetApi))]
        internal IXnetApi XnetApi { get; set; }

        /// <summary>
        /// Called when imports are all satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Forwards the imported API; without this the implementation's XnetApi stays unset and
            // resource queries fail when enumerated.
            impl.XnetApi = XnetApi;
        }

        /// <summary>
        /// Called by the runtime when a new value has been selected.
        /// </summary>
        /// <param name="instanceData">The instance data.</param>
        /// <param name="selectedResource">The selected resource.</param>
        /// <param name="target">The target.</param>
        public override void ValueUpdated(InstanceDataDictionary instanceData, string selectedResource, INameControlTarget target)
        {
            impl.ValueUpdated(instanceData, selectedResource, target);
        }

        /// <summary>
        /// Check if the resource list has changed.
        /// Currently this always forces a reload from the database. If we could listen to a database
        /// change event this would be more efficient. Now this method just adds overhead.
        /// </summary>
        /// <param name="instanceData">The instance data.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        public override bool HaveResourcesChanged(InstanceDataDictionary instanceData, INameControlTarget target)
        {
            return impl.HaveResourcesChanged(instanceData, target);
        }

        /// <summary>
        /// Gets the resource list asynchronously.
        /// </summary>
        /// <param name="instanceData">The instance data.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        public override Task<IEnumerable<IONameControlResource>> GetResourcesAsync(InstanceDataDictionary instanceData, INameControlTarget target)
        {
            // The base signature has no connection type, so the local connection is always used
            // here.
            return impl.GetResourcesAsync(instanceData, target, Internal.NixlvApi.XNETConnType.Local);
        }

        /// <summary>
        /// Gets the icon for the specified resource.
        /// </summary>
        /// <param name="instanceData">The instance data.</param>
        /// <param name="selectedResource">The selected resource.</param>
        /// <param name="iconSize">Size of the icon.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        public override Core.NineGridData GetIcon(InstanceDataDictionary instanceData, string selectedResource, NameControlIconSize iconSize, INameControlTarget target)
        {
            // Passes this type so icon resource URIs resolve against this assembly.
            return impl.GetIcon(instanceData, selectedResource, iconSize, target, typeof(NameControlProvider));
        }

        /// <summary>
        /// One implementation per provider instance, so the cached DatabaseSelection is shared by
        /// every call made through this provider.
        /// </summary>
        private NameControlProviderImpl impl = new NameControlProviderImpl();
    }
}
