using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Xunit;

public class HavokLibraryTests
{
	// The bridge's natives are mixed-mode imports the runtime cannot bind, so its types are read
	// from the built library's metadata.
	[Fact]
	public void BridgeBuildsAsALibraryHoldingItsModule()
	{
		using (var pe = new PEReader(File.OpenRead(Path.Combine(System.AppContext.BaseDirectory, "Havok.dll"))))
		{
			MetadataReader md = pe.GetMetadataReader();
			Assert.Contains(md.TypeDefinitions, t => md.GetString(md.GetTypeDefinition(t).Name) == "Module1");
			Assert.True(md.MethodDefinitions.Count() > 100);
		}
	}
}
