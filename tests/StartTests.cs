/*
 * Finds the solution root from the test output folder, reads the start page named in the GUI's
 * App.xaml, and checks that the built GUI assembly's WPF resource bundle holds that page's
 * compiled BAML, reading the PE metadata directly.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace Torbedex.GlassConfigurator.Tests
{
    public class StartTests
    {
        // WPF resolves App.xaml's StartupUri against the program's root and loads that page's BAML
        // from the built ZentaLor.g.resources; read without loading WPF.
        [Fact]
        public void TheStartPageIsInTheBuiltProgram()
        {
            string output = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
            // For an output folder of bin/Release/net10.0, the parent's name is Release, which
            // picks the matching GUI build folder below.
            string configuration = Path.GetFileName(Path.GetDirectoryName(output));
            DirectoryInfo root = new DirectoryInfo(output);
            // Walks up until the solution file appears. If there is none, Parent ends as null and
            // the next FullName throws.
            while (!File.Exists(Path.Combine(root.FullName, "GlassConfigurator.sln")))
                root = root.Parent;
            string gui = Path.Combine(root.FullName, "GUI");
            string startPage = XDocument.Load(Path.Combine(gui, "src", "App.xaml")).Root.Attribute("StartupUri").Value;

            using PEReader pe = new PEReader(File.OpenRead(Path.Combine(gui, "bin", configuration, "net10.0-windows", "ZentaLor.dll")));
            MetadataReader metadata = pe.GetMetadataReader();
            ManifestResource resources = metadata.ManifestResources.Select(metadata.GetManifestResource)
                .Single(r => metadata.GetString(r.Name) == "ZentaLor.g.resources");
            // Manifest resource offsets count from the start of the CLI resources directory, so
            // the section data is taken at that RVA and the offset is applied inside it.
            PEMemoryBlock block = pe.GetSectionData(pe.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress);
            // Under ECMA-335 each embedded resource starts with a 4-byte length, which is read
            // first so exactly that many bytes are taken.
            BlobReader blob = block.GetReader((int)resources.Offset, block.Length - (int)resources.Offset);
            using ResourceReader reader = new ResourceReader(new MemoryStream(blob.ReadBytes(blob.ReadInt32())));

            // Keys in the bundle are lower-case paths ending in .baml, so a StartupUri of
            // Views/Start.xaml is looked for as views/start.baml.
            Assert.Contains(Path.ChangeExtension(startPage, ".baml").ToLowerInvariant(),
                reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
        }
    }
}
