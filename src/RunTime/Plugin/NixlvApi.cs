/*
 * Puts the XNET native calls behind an interface so that callers can be given another
 * implementation. NixlvApiImpl is exported through MEF as IXnetApi, and each of its methods
 * forwards its arguments unchanged to the matching static NixlvApi member and returns that
 * member's int status. The name control provider imports this object and passes it to
 * NameControlProviderImpl. That class calls the two resource-listing methods as a pair and treats
 * a negative status as failure.
 */
using System;
using System.Text;
using System.ComponentModel.Composition;
using Internal = NationalInstruments.XNET.Internal;
using NixlvApi = NationalInstruments.XNET.Internal.NixlvApi;

namespace NationalInstruments.XNET.RunTime.Plugin
{
    /// <summary>
    /// An abstraction of the XNET API.
    /// </summary>
    public interface IXnetApi
    {
        /// <summary>
        /// Puts into namesLength the size of the comma-separated name list for refType.
        /// NameControlProviderImpl.GetResources calls this with connRef 0 and its cached database
        /// selection. It reads namesLength only when the status is not negative.
        /// </summary>
        int NixlvGetResourcesLength(NixlvApi.XNETConnType connType, uint connRef, NixlvApi.XNETRefClass refType, string database, out uint namesLength);
        /// <summary>
        /// Fills names with the comma-separated list. The caller first sets the builder's capacity
        /// from NixlvGetResourcesLength, so both calls must use the same connection, class and
        /// database.
        /// </summary>
        int NixlvGetResources(NixlvApi.XNETConnType connType, uint connRef, NixlvApi.XNETRefClass refType, string database, StringBuilder names);

        int NixlvHandlePort(NixlvApi.XNETConnType connType, uint connRef, string portName, NixlvApi.XNETPortFunction function);

        int XnetGetPath(NixlvApi.XNETPathType pathType, NixlvApi.XNETPathSubType pathSubType, StringBuilder path, uint size);

        int NxdbAddAlias64(string alias, string filePath, UInt64 baudRate);
        int NxdbRemoveAlias(string alias);
        int NxdbOpenDatabase(string name, out uint reference);
        int NxdbCloseDatabase(uint reference, uint closeAll);
        int NxdbFindObject(uint parentObjectRef, NixlvApi.XNETRefClass objectClass, string objectName, out uint reference);
        int NxdbGetProperty(uint objectRef, uint propertyID, uint propertySize, out uint propertyValue);
    }

    /// <summary>
    /// The production version of IXnetApi.
    /// </summary>
    [Export(typeof(IXnetApi))]
    public class NixlvApiImpl : IXnetApi
    {
        /// <summary>
        /// The status passes through unchanged. GetResources stops listing on any negative value
        /// and skips the fill call when the length is zero.
        /// </summary>
        public int NixlvGetResourcesLength(NixlvApi.XNETConnType connType, uint connRef, NixlvApi.XNETRefClass refType, string database, out uint namesLength)
        {
            return NixlvApi.NixlvGetResourcesLength(connType, connRef, refType, database, out namesLength);
        }
        public int NixlvGetResources(NixlvApi.XNETConnType connType, uint connRef, NixlvApi.XNETRefClass refType, string database, StringBuilder names)
        {
            return NixlvApi.NixlvGetResources(connType, connRef, refType, database, names);
        }
        
        public int NixlvHandlePort(NixlvApi.XNETConnType connType, uint connRef, string portName, NixlvApi.XNETPortFunction function)
        {
            return NixlvApi.NixlvHandlePort(connType, connRef, portName, function);
        }

        public int XnetGetPath(NixlvApi.XNETPathType pathType, NixlvApi.XNETPathSubType pathSubType, StringBuilder path, uint size)
        {
            return NixlvApi.XnetGetPath(pathType, pathSubType, path, size);
        }

        public int NxdbAddAlias64(string alias, string filePath, UInt64 baudRate)
        {
            return NixlvApi.NxdbAddAlias64(alias, filePath, baudRate);
        }

        public int NxdbRemoveAlias(string alias)
        {
            return NixlvApi.NxdbRemoveAlias(alias);
        }

        public int NxdbOpenDatabase(string name, out uint reference)
        {
            return NixlvApi.NxdbOpenDatabase(name, out reference);
        }

        public int NxdbCloseDatabase(uint reference, uint closeAll)
        {
            return NixlvApi.NxdbCloseDatabase(reference, closeAll);
        }

        public int NxdbFindObject(uint parentObjectRef, NixlvApi.XNETRefClass objectClass, string objectName, out uint reference)
        {
            return NixlvApi.NxdbFindObject(parentObjectRef, objectClass, objectName, out reference);
        }

        public int NxdbGetProperty(uint objectRef, uint propertyID, uint propertySize, out uint propertyValue)
        {
            return NixlvApi.NxdbGetProperty(objectRef, propertyID, propertySize, out propertyValue);
        }
    }
}
