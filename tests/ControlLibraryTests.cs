/*
 * Checks the byte-unit conversion behind the quota boxes. It also checks that each XAML dictionary
 * named by a component pack URI in the repository's sources is compiled into the assembly that URI
 * names.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using TALRORO.ControlLibrary.Controls;
using Xunit;

namespace Tests
{
    public class ControlLibraryTests
    {
        [Fact]
        public void QuotaBoxesConvertBetweenBytesAndTheirUnit()
        {
            long bytes;
            // Unit 0 is GB and unit 1 is MB, as the numbers show: 2.5 × 1073741824 = 2684354560,
            // shown as 2560 in unit 1, and 512 in unit 1 is 536870912 bytes, or 0.5 GB.
            Assert.True(ByteUnits.TryParse("2.5", 0, out bytes));
            Assert.Equal(2684354560L, bytes);
            Assert.Equal("2.5", ByteUnits.ToText(bytes, 0));
            Assert.Equal("2560", ByteUnits.ToText(bytes, 1));
            Assert.True(ByteUnits.TryParse("512", 1, out bytes));
            Assert.Equal(536870912L, bytes);
            Assert.Equal("0.5", ByteUnits.ToText(bytes, 0));
            // Negative and non-numeric text are refused.
            Assert.False(ByteUnits.TryParse("-1", 0, out bytes));
            Assert.False(ByteUnits.TryParse("ten", 1, out bytes));
        }

        [Fact]
        public void EveryDictionaryLoadedByAComponentUriIsBuiltIntoItsAssembly()
        {
            string root = CloudFixture.RepositoryRoot;
            // Scans .cs and .xaml files outside bin, obj and tests folders for
            // '/Assembly;component/path.xaml' strings, capturing the assembly name and the path.
            var uris = Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                .Where(f => (f.EndsWith(".cs") || f.EndsWith(".xaml")) && !Regex.IsMatch(f.Substring(root.Length), @"[/\\](bin|obj|tests)[/\\]"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"/(\w+);component/([\w/]+)\.xaml").Cast<Match>()).ToList();
            // Makes sure the scan found something, so the loop below cannot pass with nothing to
            // check.
            Assert.Contains(uris, u => u.Value == "/CustomControlLibrary;component/Themes/Generic.xaml");
            foreach (Match uri in uris)
            {
                string assembly = uri.Groups[1].Value;
                // WPF compiles each XAML page into the assembly's 'Name.g.resources' stream as a
                // lower-cased .baml entry, so the path is lower-cased before the lookup.
                using (ResourceReader reader = new ResourceReader(Assembly.Load(assembly).GetManifestResourceStream(assembly + ".g.resources")))
                {
                    Assert.Contains(uri.Groups[2].Value.ToLowerInvariant() + ".baml", reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
                }
            }
        }
    }
}
