// Stand-in for the host runtime's framework (NationalInstruments.ExecutionFramework), which can't be had
// here: the name control types that the plug-in uses, with only the members that it calls or a host reads.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using NationalInstruments.Core;

namespace NationalInstruments.ExecutionFramework
{
    /// <summary>
    /// Exports a name control provider to the host, with the namespace it serves as metadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportNameControlProviderAttribute : ExportAttribute
    {
        /// <summary>
        /// Exports the class as a RuntimeNameControlProviderBase for the given namespace.
        /// </summary>
        public ExportNameControlProviderAttribute(string udrNamespace)
            : base(typeof(RuntimeNameControlProviderBase))
        {
            UdrNamespace = udrNamespace;
        }

        /// <summary>
        /// The namespace the provider serves.
        /// </summary>
        public string UdrNamespace { get; }
    }

    /// <summary>
    /// What the host asks of a name control provider.
    /// </summary>
    public abstract class RuntimeNameControlProviderBase
    {
        /// <summary>
        /// The list of supported namespaces.
        /// </summary>
        public abstract IEnumerable<string> SupportedUdrNamespaces { get; }

        /// <summary>
        /// The list of supported classes.
        /// </summary>
        public abstract IEnumerable<string> SupportedUdrClasses { get; }

        /// <summary>
        /// Called by the host when a new value has been selected.
        /// </summary>
        public abstract void ValueUpdated(InstanceDataDictionary instanceData, string selectedResource, INameControlTarget target);

        /// <summary>
        /// Tells the host whether it should load the resources again.
        /// </summary>
        public abstract bool HaveResourcesChanged(InstanceDataDictionary instanceData, INameControlTarget target);

        /// <summary>
        /// Gets the resource list asynchronously.
        /// </summary>
        public abstract Task<IEnumerable<IONameControlResource>> GetResourcesAsync(InstanceDataDictionary instanceData, INameControlTarget target);

        /// <summary>
        /// Gets the icon for the specified resource.
        /// </summary>
        public abstract NineGridData GetIcon(InstanceDataDictionary instanceData, string selectedResource, NameControlIconSize iconSize, INameControlTarget target);
    }

    /// <summary>
    /// The data a name control keeps; its indexer throws KeyNotFoundException for a missing key.
    /// </summary>
    public class InstanceDataDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// The class of resources the control shows.
        /// </summary>
        public string UdrClass { get; set; }
    }

    /// <summary>
    /// The target a name control runs on.
    /// </summary>
    public interface INameControlTarget
    {
    }

    /// <summary>
    /// One resource offered by a name control.
    /// </summary>
    public class IONameControlResource
    {
        /// <summary>
        /// Makes a resource from its name.
        /// </summary>
        public IONameControlResource(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The resource's name.
        /// </summary>
        public string Name { get; }
    }

    /// <summary>
    /// The sizes a name control draws icons in.
    /// </summary>
    public enum NameControlIconSize
    {
        Small,
        Large
    }

    /// <summary>
    /// Helpers for resources embedded in an assembly.
    /// </summary>
    public static class ResourceHelpers
    {
        /// <summary>
        /// Makes a URI naming the type's assembly and the resource path, such as "resource:Assembly/Resources/Icon.xml".
        /// </summary>
        public static Uri MakeResourceUri(Type type, string path)
        {
            return new Uri("resource:" + type.Assembly.GetName().Name + "/" + path);
        }
    }
}
