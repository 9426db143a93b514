/*
 * Defines the namespace string that the name control provider exports and supports.
 */
namespace NationalInstruments.XNET.Plugin.Refnums
{
    public static class XnetRefnumInformation
    {
        public const string UdrNamespace = "xnet";
    }
}
