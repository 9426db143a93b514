using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.XNET.RunTime.Plugin;

namespace NationalInstruments.XNET.Plugin.Tests
{
    /// <summary>
    /// Composes the plug-in's assembly with MEF, as the host does.
    /// </summary>
    internal static class ComposedPlugin
    {
        public static CompositionContainer Compose()
        {
            return new CompositionContainer(new AssemblyCatalog(typeof(NameControlProvider).Assembly));
        }

        /// <summary>
        /// The provider exported for "xnet", from a container of its own.
        /// </summary>
        public static RuntimeNameControlProviderBase Provider()
        {
            return Compose().GetExports<RuntimeNameControlProviderBase, IDictionary<string, object>>()
                .Single(export => (string)export.Metadata["UdrNamespace"] == "xnet").Value;
        }
    }
}
