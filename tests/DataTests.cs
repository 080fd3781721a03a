/*
 * Checks the data layer. DataManager fills its singleton, the localization dictionary and the unit
 * and event tables as soon as it is added as a component. CSVReader turns rows into dictionaries
 * keyed by the header, both from the bundled asset and from files written into the test folder.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
	[Fact]
	public void DataManagerLoadsTheThreeTables()
	{
		// Adding the component alone is enough to fill Inst, the dictionary and the 16 unit rows.
		DataManager dm = new GameObject("DataManager").AddComponent<DataManager>();

		Assert.Same(dm, DataManager.Inst());
		Assert.Equal("Start", Localization.dictionary["GameStart"][0]);
		Assert.Equal(16, DataManager.g_UnitData.Count);

		STRUCT_UNITDATA unit = new STRUCT_UNITDATA();
		Assert.True(dm.GetUnitData(16, ref unit));
		Assert.Equal("Unit16", unit.obj);
		Assert.Equal(1, unit.GameMode);
		Assert.Equal(160, unit.EatPoint);
		Assert.Equal(2.5f, unit.Speed, 3);
		Assert.Equal("Rules them all", unit.Msg);

		STRUCT_EVENTDATA ev = new STRUCT_EVENTDATA();
		Assert.True(dm.GetUnitEventData(10, ref ev));
		Assert.Equal(new[] { 2, 6, 0, 0, 0 }, ev.EventType);
		Assert.Equal(new[] { 1, 120, 0, 0, 0 }, ev.EventParm1);

		// A lookup of unit 17 fails, returns false and leaves the ref struct holding the values it
		// had.
		STRUCT_UNITDATA kept = unit;
		Assert.False(dm.GetUnitData(17, ref unit));
		Assert.Equal(kept.obj, unit.obj);
		// Unit 1 has no event row, so the event lookup returns false.
		Assert.False(dm.GetUnitEventData(1, ref ev));
	}

	[Fact]
	public void CsvRowsAreKeyedByTheHeaderWithQuotedCommasKept()
	{
		List<Dictionary<string, object>> units = CSVReader.ReadAsset("table/Unitdata");
		Assert.Equal(16, units.Count);
		Assert.Equal(1, units[0]["idx"]);
		Assert.Equal(1.5f, units[1]["linkpoint"]);
		Assert.Equal("Small, but brave", units[0]["msg"]);
		Assert.Equal("Baby Dragon", units[0]["Des"]);

		// A device whose language writes a decimal comma reads the tables' periods the same.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE writes a decimal comma; the period in "1.5" must still parse as 1.5, so parsing
		// does not follow the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { Assert.Equal(1.5f, CSVReader.ReadAsset("table/Unitdata")[1]["linkpoint"]); }
		finally { CultureInfo.CurrentCulture = culture; }

		string file = Path.Combine(m_Dir, "t.csv");
		// The text has CRLF endings, a quoted field with a comma, a row whose first field is
		// empty, and a literal backslash-n.
		File.WriteAllText(file, "a,b,c\r\n1,\"x, y\",2.5\r\n,skipped,0\r\n3,two\\nlines\n");
		List<Dictionary<string, object>> rows = CSVReader.ReadFile(file);
		// The row whose first field is empty is dropped, which leaves two rows.
		Assert.Equal(2, rows.Count);
		Assert.Equal("x, y", rows[0]["b"]);
		Assert.Equal(2.5f, rows[0]["c"]);
		// A backslash-n in a field becomes a real newline.
		Assert.Equal("two\nlines", rows[1]["b"]);
		// A short row has no key for its missing column.
		Assert.False(rows[1].ContainsKey("c"));

		File.WriteAllText(file, "a,b");
		// A file with only a header gives an empty list, while a file that does not exist gives
		// null.
		Assert.Empty(CSVReader.ReadFile(file));
		Assert.Null(CSVReader.ReadFile(Path.Combine(m_Dir, "missing.csv")));
	}
}
