using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void BootOpensTheModeMenuAndLogsTheStore()
	{
		var screen = Boot();

		Assert.StartsWith("== LevelSelector ==", screen);
		Assert.Contains("Histoire", screen);
		Assert.Contains("Défis", screen);
		Assert.Contains("Démo", screen);
		Assert.Contains("Store initialized : 1 products", Log);
	}

	[Fact]
	public void BootWithTheIndexMissingLogsAnInitErrorAndOpensTheMenuAllTheSame()
	{
		// Naming a file that does not exist makes init fail. The finally restores the real name so
		// later tests read the real index.
		StreamData.indexFile = "missing.json";
		try
		{
			var screen = Boot();

			Assert.StartsWith("== LevelSelector ==", screen);
			Assert.Contains("Choisissez un mode", screen);
			Assert.Contains("Init error", Log);
		}
		finally
		{
			StreamData.indexFile = "index.json";
		}
	}
}
