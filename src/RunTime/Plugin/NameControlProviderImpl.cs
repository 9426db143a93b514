using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.XNET.Plugin.Refnums;
using NixlvApi = NationalInstruments.XNET.Internal.NixlvApi;

namespace NationalInstruments.XNET.RunTime.Plugin
{
    /// <summary>
    /// Support for name controls, both UI and API.
    /// </summary>
    public class NameControlProviderImpl
    {
        /// <summary>
        /// Key under which the last selected database or cluster is cached in the instance data;
        /// ValueUpdated writes it and TryGetCluster reads it back.
        /// </summary>
        public const string DbCluster = "dbCluster";

        /// <summary>
        /// Stays null until set or first filled from instance data; once non-null, TryGetCluster
        /// never overwrites it, so later selections only reach the native queries through the
        /// setter.
        /// </summary>
        private string databaseSelection;
        public string DatabaseSelection
        {
            get
            {
                return databaseSelection;
            }
            set
            {
                databaseSelection = value;
            }
        }

        /// <summary>
        /// Gets and sets XNet DLL access.
        /// </summary>
        public IXnetApi XnetApi { private get; set; }

        /// <summary>
        /// The list of supported namespaces.
        /// </summary>
        public IEnumerable<string> SupportedUdrNamespaces
        {
            get
            {
                yield return XnetRefnumInformation.UdrNamespace;
            }
        }

        /// <summary>
        /// The list of supported classes.
        /// </summary>
        public IEnumerable<string> SupportedUdrClasses
        {
            // Each name here must match a case in GetResources, GetIcon and ValueUpdated exactly,
            // since all three switch on the class string.
            get
            {
                yield return "XNET Cluster";
                yield return "XNET Database";
                yield return "XNET Device";
                yield return "XNET ECU";
                yield return "XNET Frame";
                yield return "XNET Interface";
                yield return "XNET Internal";
                yield return "XNET LIN Schedule";
                yield return "XNET LIN Schedule Entry";
                yield return "XNET PDU";
                yield return "XNET Session";
                yield return "XNET Signal";
                yield return "XNET Subframe";
                yield return "XNET System";
                yield return "XNET Terminal";
            }
        }

        /// <summary>
        /// Gets the resources.
        /// </summary>
        /// <param name="instanceData">The instance data.</param>
        /// <param name="target">The target.</param>
        /// <returns>A list of IO name control resources.</returns>
        public IEnumerable<IONameControlResource> GetResources(InstanceDataDictionary instanceData, INameControlTarget target, NixlvApi.XNETConnType connectionType = NixlvApi.XNETConnType.Local)
        {
            // Filled by the native query and, for databases, the in-memory entry; its count
            // decides whether a single empty entry is yielded instead.
            List<string> resourceNames = new List<string>();
            // Runs before the switch so DatabaseSelection is filled from the cached instance data
            // before the native calls below use it.
            TryGetCluster(instanceData);
            NixlvApi.XNETRefClass refClass;

            // Map the class to the correct refnum type
            switch (instanceData.UdrClass)
            {
                // The system class has no native query: it always yields exactly one fixed name
                // and stops.
                case "XNET System":
                    yield return new IONameControlResource("XNET");
                    yield break;
                case "XNET Interface":
                    refClass = NixlvApi.XNETRefClass.Interface;
                    break;
                case "XNET Session":
                    refClass = NixlvApi.XNETRefClass.Session;
                    break;
                case "XNET Database":
                    refClass = NixlvApi.XNETRefClass.Database;
                    break;
                case "XNET Cluster":
                    refClass = NixlvApi.XNETRefClass.Cluster;
                    break;
                case "XNET Frame":
                    refClass = NixlvApi.XNETRefClass.Frame;
                    break;
                case "XNET Signal":
                    refClass = NixlvApi.XNETRefClass.Signal;
                    break;
                case "XNET PDU":
                    refClass = NixlvApi.XNETRefClass.PDU;
                    break;
                case "XNET ECU":
                    refClass = NixlvApi.XNETRefClass.ECU;
                    break;
                case "XNET LIN Schedule":
                    refClass = NixlvApi.XNETRefClass.LINSched;
                    break;
                case "XNET Terminal":
                    refClass = NixlvApi.XNETRefClass.Terminal;
                    break;
                case "XNET Subframe":
                    refClass = NixlvApi.XNETRefClass.Subframe;
                    break;
                case "XNET LIN Schedule Entry":
                    refClass = NixlvApi.XNETRefClass.LINSchedEntry;
                    break;
                case "XNET Device":
                    refClass = NixlvApi.XNETRefClass.Device;
                    break;
                // Unknown classes yield an empty sequence, not the single empty entry at the end.
                default:
                    yield break;
            }

            // Two-call pattern: ask the native side for the size, then allocate that capacity and
            // fetch the names into it.
            uint nameSize;

            // Find the buffer size to allocate
            int status = XnetApi.NixlvGetResourcesLength(connectionType, 0, refClass, DatabaseSelection, out nameSize);

            // A negative status is treated as failure and yields nothing, not even the in-memory
            // database entry.
            if (status < 0)
            {
                yield break;
            }

            // A zero size skips the fetch, so databases still get the in-memory entry and other
            // classes fall through to the single empty entry.
            if (nameSize > 0)
            {
                // The cast to int would wrap negative if nameSize ever exceeded int.MaxValue, and
                // the StringBuilder constructor would then throw.
                StringBuilder str = new StringBuilder((int)nameSize);

                // Find the resources
                status = XnetApi.NixlvGetResources(connectionType, 0, refClass, DatabaseSelection, str);

                if (status < 0)
                {
                    yield break;
                }

                // Add all resources to the list
                string[] names = str.ToString().Split(',');
                resourceNames.AddRange(names);
            }

            if (refClass == NixlvApi.XNETRefClass.Database)
            {
                // Always offered for databases, even when the native query returned no names.
                resourceNames.Add(":memory:");  // Add (In-Memory) as a resource.
            }

            // Check if we found any resources
            if (resourceNames.GetLength() > 0)
            {
                foreach (string name in resourceNames)
                {
                    yield return new IONameControlResource(name.Trim());
                }
            }
            else
            {
                // One empty entry is yielded so the control gets a non-empty list when nothing was
                // found.
                yield return new IONameControlResource(string.Empty);
            }
        }

        /// <summary>
        /// Check if the resource list has changed.
        /// Currently this always forces a reload from the database. If we could listen to a database
        /// change event this would be more efficient. Now this method just adds overhead.
        /// </summary>
        /// <param name="instanceData">The instance data.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        public bool HaveResourcesChanged(InstanceDataDictionary instanceData, INameControlTarget target)
        {
            // Always true, so every check leads to a full reload through GetResources.
            return true;
        }

        /// <summary>
        /// Gets the resource list asynchronously.
        /// </summary>
        /// <param name="instanceData">The instance data.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        public Task<IEnumerable<IONameControlResource>> GetResourcesAsync(InstanceDataDictionary instanceData, INameControlTarget target, NixlvApi.XNETConnType connectionType = NixlvApi.XNETConnType.Local)
        {
            // Not asynchronous: the lazy sequence is wrapped unevaluated, so the native calls run
            // later, on whichever thread enumerates it.
            return Task.FromResult(GetResources(instanceData, target, connectionType));
        }

        /// <summary>
        /// Gets the icon for the specified resource.
        /// </summary>
        /// <param name="instanceData">The instance data.</param>
        /// <param name="selectedResource">The selected resource.</param>
        /// <param name="iconSize">Size of the icon.</param>
        /// <param name="target">The target.</param>
        /// <param name="resourceType">The resource type.</param>
        /// <returns></returns>
        public Core.NineGridData GetIcon(InstanceDataDictionary instanceData,  string selectedResource, NameControlIconSize iconSize, INameControlTarget target, Type resourceType)
        {
            // Small size gets the 16x16 constant glyph and every other size the 24x24 control
            // glyph; the system class and unknown classes share one icon regardless of size.
            switch (instanceData.UdrClass)
            {
                case "XNET System":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, "Resources/XNETRefnumsConstantIcon.xml"));
                case "XNET Interface":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETInterfaceConstantGlyph_16x16.xml" : "Resources/XNETInterfaceControlGlyph_24x24.xml"));
                case "XNET Session":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETSessionConstantGlyph_16x16.xml" : "Resources/XNETSessionControlGlyph_24x24.xml"));
                case "XNET Database":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETDatabaseConstantGlyph_16x16.xml" : "Resources/XNETDatabaseControlGlyph_24x24.xml"));
                case "XNET Device":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETDeviceConstantGlyph_16x16.xml" : "Resources/XNETDeviceControlGlyph_24x24.xml"));
                case "XNET Cluster":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETClusterConstantGlyph_16x16.xml" : "Resources/XNETClusterControlGlyph_24x24.xml"));
                case "XNET Frame":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETFrameConstantGlyph_16x16.xml" : "Resources/XNETFrameControlGlyph_24x24.xml"));
                case "XNET Subframe":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETSubframeConstantGlyph_16x16.xml" : "Resources/XNETSubframeControlGlyph_24x24.xml"));
                case "XNET Signal":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETSignalConstantGlyph_16x16.xml" : "Resources/XNETSignalControlGlyph_24x24.xml"));
                case "XNET PDU":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETPDUConstantGlyph_16x16.xml" : "Resources/XNETPDUControlGlyph_24x24.xml"));
                case "XNET ECU":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETECUConstantGlyph_16x16.xml" : "Resources/XNETECUControlGlyph_24x24.xml"));
                case "XNET LIN Schedule":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETScheduleConstantGlyph_16x16.xml" : "Resources/XNETScheduleControlGlyph_24x24.xml"));
                case "XNET LIN Schedule Entry":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETScheduleEntryConstantGlyph_16x16.xml" : "Resources/XNETScheduleEntryControlGlyph_24x24.xml"));
                case "XNET Terminal":
                    return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, iconSize == NameControlIconSize.Small ? "Resources/XNETTerminalConstantGlyph_16x16.xml" : "Resources/XNETTerminalControlGlyph_24x24.xml"));
            default:
                return Core.NineGridData.FromUri(ResourceHelpers.MakeResourceUri(resourceType, "Resources/XNETRefnumsConstantIcon.xml"));
            }
        }

        /// <summary>
        /// Called by the runtime when a new value has been selected.
        /// </summary>
        /// <param name="instanceData">The instance data.</param>
        /// <param name="selectedResource">The selected resource.</param>
        /// <param name="target">The target.</param>
        public void ValueUpdated(InstanceDataDictionary instanceData, string selectedResource, INameControlTarget target)
        {
            // Null or empty selections leave the cached database or cluster unchanged.
            if (selectedResource == null || selectedResource == string.Empty)
                return;

            switch (instanceData.UdrClass)
            {
                // Clusters and Frames have a combination of database followed by a cluster or frame name.
                // We don't care about the selected database selected from the controlguage but use the 
                // instance variable.
                case "XNET Cluster":
                    // A cluster selection is cached as a whole string.
                    instanceData[DbCluster] = selectedResource;
                    break;
                case "XNET Frame":
                case "XNET Signal":
                case "XNET PDU":
                case "XNET ECU":
                case "XNET LIN Schedule":
                    // These selections are expected as exactly two newline-separated parts; only
                    // the second part is cached, and any other part count leaves the cache
                    // untouched, e.g. "Frame1\nDb.Cluster" stores "Db.Cluster".
                    String[] split = selectedResource.Split('\n');
                    if (split.Length == 2)
                    {
                        instanceData[DbCluster] = split[1];
                    }
                    break;
                // These classes cache nothing; classes not listed at all fall out of the switch
                // the same way.
                case "XNET Device":
                case "XNET Database":
                case "XNET Interface":
                case "XNET Session":
                case "XNET System":
                    break;
            }
        }

        private void TryGetCluster(InstanceDataDictionary instanceData)
        {
            try
            {
                // Only fills an unset selection, so the value cached in instance data is read at
                // most once per instance until DatabaseSelection is reset to null.
                if (DatabaseSelection == null)
                {
                    DatabaseSelection = instanceData[DbCluster] as string;
                }
            }
            catch (Exception)
            {
                // Catching all exceptions possible, because instanceData might throw an exception if it doesn't have the key referenced.

                // The reason, we're using a try/catch instead of checking if the key is
                // already in the instanceData dictionary, is because we're using the instanceData as a cache and want to make this as fast as possible.
            }
        }
    }
}
