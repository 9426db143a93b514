using System.Linq;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.XNET.Plugin.Refnums;
using Xunit;

namespace NationalInstruments.XNET.Plugin.Tests
{
    public class NameControlProviderTests
    {
        private static string IconPath(string udrClass, NameControlIconSize size)
        {
            var instanceData = new InstanceDataDictionary { UdrClass = udrClass };
            return ComposedPlugin.Provider().GetIcon(instanceData, string.Empty, size, null).Uri.AbsolutePath;
        }

        [Fact]
        public void ReportsTheXnetNamespaceAndItsClasses()
        {
            var provider = ComposedPlugin.Provider();

            Assert.Equal(new[] { XnetRefnumInformation.UdrNamespace }, provider.SupportedUdrNamespaces);
            Assert.Equal(15, provider.SupportedUdrClasses.Distinct().Count());
            Assert.Contains("XNET LIN Schedule Entry", provider.SupportedUdrClasses);
        }

        [Fact]
        public void GivesTheConstantGlyphWhenSmallAndTheControlGlyphOtherwise()
        {
            Assert.EndsWith("/Resources/XNETFrameConstantGlyph_16x16.xml", IconPath("XNET Frame", NameControlIconSize.Small));
            Assert.EndsWith("/Resources/XNETFrameControlGlyph_24x24.xml", IconPath("XNET Frame", NameControlIconSize.Large));
            Assert.EndsWith("/Resources/XNETRefnumsConstantIcon.xml", IconPath("XNET System", NameControlIconSize.Large));
            Assert.EndsWith("/Resources/XNETRefnumsConstantIcon.xml", IconPath("XNET Unknown", NameControlIconSize.Small));
        }

        [Fact]
        public void LoadsEverySupportedClassIconAtBothSizes()
        {
            var provider = ComposedPlugin.Provider();
            var paths = provider.SupportedUdrClasses
                .SelectMany(udrClass => new[] { NameControlIconSize.Small, NameControlIconSize.Large }.Select(size => IconPath(udrClass, size)))
                .ToList();

            Assert.Equal(30, paths.Count);
            Assert.Equal(27, paths.Distinct().Count());
        }
    }
}
