/*
 * Takes a UDR class name and an optional selection from the command line, composes the plug-in's
 * assembly with MEF and picks the single provider exported for the XNET namespace. It prints that
 * class's resources and both icon URIs. When a selection is given, it passes the selection to
 * ValueUpdated and prints the resources again only if HaveResourcesChanged reports a change. The
 * same instance data object goes to every call, so whatever ValueUpdated stores in it is what the
 * later calls see.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.XNET.Plugin.Refnums;
using NationalInstruments.XNET.RunTime.Plugin;

namespace NationalInstruments.XNET.Examples
{
    /// <summary>
    /// Does the host's part for one name control: composes the plug-in, lists a class's resources and its
    /// icons, and hands on a selection.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Without a class there is nothing to list, so it prints the usage and returns exit
            // code 1.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: NameControlHost <UDR class, such as \"XNET Frame\"> [selection, such as $'EngineStatus\\nDemo.Powertrain']");
                return 1;
            }

            using (var container = new CompositionContainer(new AssemblyCatalog(typeof(NameControlProvider).Assembly)))
            {
                // Single throws if no export, or more than one, carries the XNET namespace under
                // the "UdrNamespace" metadata key, which is the property name on the export
                // attribute.
                RuntimeNameControlProviderBase provider = container.GetExports<RuntimeNameControlProviderBase, IDictionary<string, object>>()
                    .Single(export => (string)export.Metadata["UdrNamespace"] == XnetRefnumInformation.UdrNamespace).Value;
                var instanceData = new InstanceDataDictionary { UdrClass = args[0] };

                PrintResources(provider, instanceData);
                // The empty string means no resource is selected, so the icon is chosen by the
                // class and the size alone.
                Console.WriteLine("small icon: " + provider.GetIcon(instanceData, string.Empty, NameControlIconSize.Small, null).Uri);
                Console.WriteLine("large icon: " + provider.GetIcon(instanceData, string.Empty, NameControlIconSize.Large, null).Uri);

                if (args.Length > 1)
                {
                    // Newlines become a literal backslash-n, so a name such as
                    // "EngineStatus\nDemo.Powertrain" prints on one line.
                    Console.WriteLine("selected: " + args[1].Replace("\n", "\\n"));
                    provider.ValueUpdated(instanceData, args[1], null);
                    if (provider.HaveResourcesChanged(instanceData, null))
                    {
                        PrintResources(provider, instanceData);
                    }
                }
            }
            // Reaching here means success, so it returns 0.
            return 0;
        }

        private static void PrintResources(RuntimeNameControlProviderBase provider, InstanceDataDictionary instanceData)
        {
            Console.WriteLine("resources of " + instanceData.UdrClass + ":");
            // Result blocks until the task finishes and rethrows any failure wrapped in an
            // AggregateException.
            foreach (IONameControlResource resource in provider.GetResourcesAsync(instanceData, null).Result)
            {
                Console.WriteLine("  " + resource.Name.Replace("\n", "\\n"));
            }
        }
    }
}
