using System.Collections.Generic;
using System.IO;
using Xunit;

public class SaveDatabaseTests
{
	// Names and values are stored AES-encrypted; a name of 16 bytes or more spans two blocks.
	[Fact]
	public void MasterValueWithLongNameReadsBackFromTheFile()
	{
		GameHost.Boot();
		LocalDataBaseHandle.HandleMasterItem("TotalEnterWeekBattleTimes", "17");

		Dictionary<string, string> stored = LocalDataBaseHandle.LoadMasterPropertiesFromDB();

		Assert.True(File.Exists("Database/galrinixClient.db"));
		Assert.Equal("17", stored["TotalEnterWeekBattleTimes"]);
	}
}
