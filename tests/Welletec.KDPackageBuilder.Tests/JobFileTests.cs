using System;
using System.IO;
using Welletec.KDPackageBuilder;
using Xunit;

namespace Welletec.KDPackageBuilder.Tests
{
	public class JobFileTests : IDisposable
	{
		private readonly string _folder = Directory.CreateTempSubdirectory("kdpbjob").FullName;

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		[Fact]
		public void SavedJobLoadsBack()
		{
			var document = Path.Combine(_folder, "a.m3d");
			File.WriteAllText(document, "x");
			var job = new KDPackageBuildParameters { EnableArchiving = true };
			job.MainKDocsPathnamesSet.Add(document);
			job.FoldersForSearchSet.Add(_folder);
			job.KDPackageSettings.PackageFolderPathname = _folder;
			job.KDPackageSettings.KDocFilenameStructure = "Title # Identifier";
			job.KDPackageSettings.EnableKeep_DirectoryStructureInPackage = false;
			job.KDPackageSettings.CharForReplacementIllegalCharsInFilenames = "_";
			var pathname = Path.Combine(_folder, "job.xml");
			job.ToXml().Save(pathname);

			var loaded = new KDPackageBuildParameters(pathname);

			Assert.Equal(new[] { document }, loaded.MainKDocsPathnamesSet);
			Assert.Equal(1, loaded.FoldersForSearchSet.Count);
			Assert.True(loaded.EnableArchiving);
			Assert.Equal(_folder, loaded.KDPackageSettings.PackageFolderPathname);
			Assert.Equal(KDocFilenameStructure.TypeId.Title_Identifier, loaded.KDPackageSettings.KDocFilenameStructureType);
			Assert.Equal(" # ", loaded.KDPackageSettings.KDocFilenameStructureDelimiter);
			Assert.False(loaded.KDPackageSettings.EnableKeep_DirectoryStructureInPackage);
			Assert.Equal("_", loaded.KDPackageSettings.CharForReplacementIllegalCharsInFilenames);
		}

		[Theory]
		[InlineData("<KDPackageBuilder><list_MainKDocsFullFilename>", "Error - Failure of reading file of source data")]
		[InlineData("<Unknown />", "Error - Incorrect source data")]
		[InlineData("<KDPackageBuilder><list_MainKDocsFullFilename><item>/no/such/file.m3d</item></list_MainKDocsFullFilename></KDPackageBuilder>", "Error - The empty list of the main documents...")]
		public void BadJobFileIsRejected(string content, string error)
		{
			var pathname = Path.Combine(_folder, "job.xml");
			File.WriteAllText(pathname, content);

			var e = Assert.Throws<Exception>(() => new KDPackageBuildParameters(pathname));
			Assert.Equal(error, e.Message);
		}

		[Theory]
		[InlineData("XIdentifier - Title", KDocFilenameStructure.TypeId.Identifier_Title, " - ")]
		[InlineData("Title _ Identifier", KDocFilenameStructure.TypeId.Title_Identifier, " _ ")]
		[InlineData("Identifier", KDocFilenameStructure.TypeId.Identifier, " ")]
		public void NamingMaskIsParsed(string mask, KDocFilenameStructure.TypeId type, string delimiter)
		{
			var structure = new KDocFilenameStructure { String = mask };

			Assert.Equal(type, structure.Type);
			Assert.Equal(delimiter, structure.Delimiter);
		}
	}
}
