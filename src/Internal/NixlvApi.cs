using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NationalInstruments.XNET.Internal
{
    /// <summary>
    /// Declarations of the native XNET library (nixlvapi). Negative statuses mean failure.
    /// </summary>
    public static class NixlvApi
    {
        /// <summary>
        /// How the native library reaches the XNET hardware.
        /// </summary>
        public enum XNETConnType
        {
            Local = 0
        }

        /// <summary>
        /// The classes of XNET objects the native library lists.
        /// </summary>
        public enum XNETRefClass
        {
            Interface = 0,
            Session = 1,
            Database = 2,
            Cluster = 3,
            Frame = 4,
            Signal = 5,
            PDU = 6,
            ECU = 7,
            LINSched = 8,
            Terminal = 9,
            Subframe = 10,
            LINSchedEntry = 11,
            Device = 12
        }

        /// <summary>
        /// What NixlvHandlePort does with a port.
        /// </summary>
        public enum XNETPortFunction
        {
            Open = 0,
            Close = 1
        }

        /// <summary>
        /// Which XNET path XnetGetPath gives.
        /// </summary>
        public enum XNETPathType
        {
            Data = 0
        }

        /// <summary>
        /// Which part of an XNET path XnetGetPath gives.
        /// </summary>
        public enum XNETPathSubType
        {
            None = 0
        }

        [DllImport("nixlvapi")]
        internal static extern int NixlvGetResourcesLength(XNETConnType connType, uint connRef, XNETRefClass refType, string database, out uint namesLength);

        [DllImport("nixlvapi")]
        internal static extern int NixlvGetResources(XNETConnType connType, uint connRef, XNETRefClass refType, string database, StringBuilder names);

        [DllImport("nixlvapi")]
        internal static extern int NixlvHandlePort(XNETConnType connType, uint connRef, string portName, XNETPortFunction function);

        [DllImport("nixlvapi")]
        internal static extern int XnetGetPath(XNETPathType pathType, XNETPathSubType pathSubType, StringBuilder path, uint size);

        [DllImport("nixlvapi")]
        internal static extern int NxdbAddAlias64(string alias, string filePath, UInt64 baudRate);

        [DllImport("nixlvapi")]
        internal static extern int NxdbRemoveAlias(string alias);

        [DllImport("nixlvapi")]
        internal static extern int NxdbOpenDatabase(string name, out uint reference);

        [DllImport("nixlvapi")]
        internal static extern int NxdbCloseDatabase(uint reference, uint closeAll);

        [DllImport("nixlvapi")]
        internal static extern int NxdbFindObject(uint parentObjectRef, XNETRefClass objectClass, string objectName, out uint reference);

        [DllImport("nixlvapi")]
        internal static extern int NxdbGetProperty(uint objectRef, uint propertyID, uint propertySize, out uint propertyValue);
    }
}
