/*
 * Checks the composed provider's namespace, its class list and which icon it gives for each class
 * and size. Each test gets its provider from a container of its own.
 */
using System.Linq;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.XNET.Plugin.Refnums;
using Xunit;

namespace NationalInstruments.XNET.Plugin.Tests
{
    public class NameControlProviderTests
    {
        /// <summary>
        /// Builds fresh instance data with only the class set and asks for an icon with no
        /// selection. It returns the URI's absolute path, so the tests can match its resource path
        /// with EndsWith.
        /// </summary>
        private static string IconPath(RuntimeNameControlProviderBase provider, string udrClass, NameControlIconSize size)
        {
            var instanceData = new InstanceDataDictionary { UdrClass = udrClass };
            return provider.GetIcon(instanceData, string.Empty, size, null).Uri.AbsolutePath;
        }

        [Fact]
        public void ReportsTheXnetNamespaceAndItsClasses()
        {
            var provider = ComposedPlugin.Provider();

            Assert.Equal(new[] { XnetRefnumInformation.UdrNamespace }, provider.SupportedUdrNamespaces);
            // Counts distinct names, so the check holds even if a class were listed twice.
            Assert.Equal(15, provider.SupportedUdrClasses.Distinct().Count());
            Assert.Contains("XNET LIN Schedule Entry", provider.SupportedUdrClasses);
        }

        [Fact]
        public void GivesTheConstantGlyphWhenSmallAndTheControlGlyphOtherwise()
        {
            var provider = ComposedPlugin.Provider();

            // For a class with its own glyphs, Small gives the 16x16 constant glyph and Large the
            // 24x24 control glyph.
            Assert.EndsWith("/Resources/XNETFrameConstantGlyph_16x16.xml", IconPath(provider, "XNET Frame", NameControlIconSize.Small));
            Assert.EndsWith("/Resources/XNETFrameControlGlyph_24x24.xml", IconPath(provider, "XNET Frame", NameControlIconSize.Large));
            // "XNET System" and an unknown class both fall back to the shared refnums icon at
            // either size.
            Assert.EndsWith("/Resources/XNETRefnumsConstantIcon.xml", IconPath(provider, "XNET System", NameControlIconSize.Large));
            Assert.EndsWith("/Resources/XNETRefnumsConstantIcon.xml", IconPath(provider, "XNET Unknown", NameControlIconSize.Small));
        }

        [Fact]
        public void LoadsEverySupportedClassIconAtBothSizes()
        {
            var provider = ComposedPlugin.Provider();
            // Asks for two sizes for every supported class.
            var paths = provider.SupportedUdrClasses
                .SelectMany(udrClass => new[] { NameControlIconSize.Small, NameControlIconSize.Large }.Select(size => IconPath(provider, udrClass, size)))
                .ToList();

            // 15 classes times 2 sizes gives 30 paths.
            Assert.Equal(30, paths.Count);
            // Only 27 are distinct, so three of the class and size pairs share an icon with an
            // earlier pair.
            Assert.Equal(27, paths.Distinct().Count());
        }
    }
}
