/*
 * Lists resources per class through a freshly composed provider and the sample objects. It checks
 * how a selection stored by ValueUpdated narrows later lists, and what empty, unknown and unmapped
 * classes give. It also calls the exported IXnetApi directly for aliases, databases, ports and the
 * data path. Frame and signal names join the object name and its cluster with "\n", as in
 * "DoorStatus\nDemo.Body".
 */
using System.Linq;
using System.Text;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.XNET.RunTime.Plugin;
using Xunit;
using NixlvApi = NationalInstruments.XNET.Internal.NixlvApi;

namespace NationalInstruments.XNET.Plugin.Tests
{
    /// <summary>
    /// Lists resources through the native library's stand-in and its sample objects; one class, so that
    /// the tests that change the stand-in's aliases never run beside the others.
    /// </summary>
    public class ResourceTests
    {
        /// <summary>
        /// Blocks on the task and keeps only the names, in the provider's order.
        /// </summary>
        private static string[] List(RuntimeNameControlProviderBase provider, InstanceDataDictionary instanceData)
        {
            return provider.GetResourcesAsync(instanceData, null).Result.Select(resource => resource.Name).ToArray();
        }

        /// <summary>
        /// Starts from a new provider and new instance data, so no earlier selection carries over.
        /// </summary>
        private static string[] List(string udrClass)
        {
            return List(ComposedPlugin.Provider(), new InstanceDataDictionary { UdrClass = udrClass });
        }

        [Fact]
        public void ListsTheInterfaces()
        {
            Assert.Equal(new[] { "CAN1", "CAN2" }, List("XNET Interface"));
        }

        [Fact]
        public void ListsTheDatabaseAliasesAndTheInMemoryDatabase()
        {
            // Aliases come in order, with ":memory:" last.
            Assert.Equal(new[] { "Demo", ":memory:" }, List("XNET Database"));
        }

        [Fact]
        public void ListsOnlyTheClusterOfASelectedFrame()
        {
            var provider = ComposedPlugin.Provider();
            var instanceData = new InstanceDataDictionary { UdrClass = "XNET Frame" };
            Assert.Equal(new[] { "EngineStatus\nDemo.Powertrain", "GearStatus\nDemo.Powertrain", "DoorStatus\nDemo.Body" }, List(provider, instanceData));

            // A three-part name does not fit the name-and-cluster form, so no cluster is stored.
            provider.ValueUpdated(instanceData, "Frame\nDemo.Body\nExtra", null);
            Assert.False(instanceData.ContainsKey(NameControlProviderImpl.DbCluster));

            // A two-part selection stores its cluster. After that the list holds only that
            // cluster's frame, and the provider reports a change.
            provider.ValueUpdated(instanceData, "DoorStatus\nDemo.Body", null);
            Assert.Equal(new[] { "DoorStatus\nDemo.Body" }, List(provider, instanceData));
            Assert.True(provider.HaveResourcesChanged(instanceData, null));
        }

        [Fact]
        public void ListsTheSignalsOfASelectedCluster()
        {
            var provider = ComposedPlugin.Provider();
            var instanceData = new InstanceDataDictionary { UdrClass = "XNET Cluster" };
            string[] clusters = List(provider, instanceData);
            Assert.Equal(new[] { "Demo.Powertrain", "Demo.Body" }, clusters);

            // Selecting "Demo.Body" and then switching the same instance data to signals keeps the
            // stored cluster, so only that cluster's signal is listed.
            provider.ValueUpdated(instanceData, clusters[1], null);
            instanceData.UdrClass = "XNET Signal";

            Assert.Equal(new[] { "DoorOpen\nDemo.Body" }, List(provider, instanceData));
        }

        [Fact]
        public void GivesOneEmptyEntryForAClassWithNoObjects()
        {
            // A class with no objects gives one empty name, not an empty list.
            Assert.Equal(new[] { string.Empty }, List("XNET Terminal"));
        }

        [Fact]
        public void GivesNothingForASelectionOfAnUnknownDatabase()
        {
            var provider = ComposedPlugin.Provider();
            var instanceData = new InstanceDataDictionary { UdrClass = "XNET Signal" };
            // The selection names the database "Missing", which has no alias, so the list is empty
            // rather than one empty entry.
            provider.ValueUpdated(instanceData, "Speed\nMissing.Cluster", null);

            Assert.Empty(List(provider, instanceData));
        }

        [Fact]
        public void GivesTheFixedSystemAndNothingForAnUnmappedClass()
        {
            Assert.Equal(new[] { "XNET" }, List("XNET System"));
            Assert.Empty(List("XNET Internal"));
        }

        [Fact]
        public void NixlvApiImplServesAliasesDatabasesPortsAndThePath()
        {
            // Takes the IXnetApi export from a fresh container. This test changes the aliases, and
            // it removes "Extra" again before it ends.
            var api = ComposedPlugin.Compose().GetExportedValue<IXnetApi>();
            // The new alias is listed before ":memory:".
            Assert.Equal(0, api.NxdbAddAlias64("Extra", "extra.dbc", 250000));
            Assert.Equal(new[] { "Demo", "Extra", ":memory:" }, List("XNET Database"));

            Assert.Equal(0, api.NxdbOpenDatabase("Demo", out uint database));
            Assert.Equal(0, api.NxdbFindObject(database, NixlvApi.XNETRefClass.Cluster, "Body", out uint cluster));
            // Property 0 of the "Body" cluster reads back as 125000.
            Assert.Equal(0, api.NxdbGetProperty(cluster, 0, sizeof(uint), out uint baudRate));
            Assert.Equal(125000u, baudRate);
            Assert.True(api.NxdbFindObject(database, NixlvApi.XNETRefClass.Cluster, "Chassis", out _) < 0);
            Assert.Equal(0, api.NxdbCloseDatabase(database, 0));
            // Once the database is closed, its reference no longer finds objects.
            Assert.True(api.NxdbFindObject(database, NixlvApi.XNETRefClass.Cluster, "Body", out _) < 0);

            Assert.Equal(0, api.NxdbOpenDatabase("Extra", out uint extra));
            Assert.Equal(0, api.NxdbGetProperty(extra, 0, sizeof(uint), out uint extraBaudRate));
            // The baud rate given to NxdbAddAlias64 is what property 0 returns.
            Assert.Equal(250000u, extraBaudRate);
            // A reference of 0 with closeAll set to 1 closes every open database.
            Assert.Equal(0, api.NxdbCloseDatabase(0, 1));
            Assert.Equal(0, api.NxdbRemoveAlias("Extra"));
            // Removing the alias a second time fails, and opening it fails too.
            Assert.True(api.NxdbRemoveAlias("Extra") < 0);
            Assert.True(api.NxdbOpenDatabase("Extra", out _) < 0);

            Assert.Equal(0, api.NixlvHandlePort(NixlvApi.XNETConnType.Local, 0, "CAN1", NixlvApi.XNETPortFunction.Open));
            // "CAN9" is not one of the interfaces, so opening it fails.
            Assert.True(api.NixlvHandlePort(NixlvApi.XNETConnType.Local, 0, "CAN9", NixlvApi.XNETPortFunction.Open) < 0);

            var path = new StringBuilder(1024);
            Assert.Equal(0, api.XnetGetPath(NixlvApi.XNETPathType.Data, NixlvApi.XNETPathSubType.None, path, (uint)path.Capacity));
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(path.ToString(), "objects.txt")));
            // A size of 2 cannot hold the path, so the call returns a negative status.
            Assert.True(api.XnetGetPath(NixlvApi.XNETPathType.Data, NixlvApi.XNETPathSubType.None, path, 2) < 0);
        }
    }
}
