/*
 * Each test gets its own temporary INI file, written by the constructor and deleted by Dispose.
 * The tests check DispIniFile through string and integer reads with defaults, through section, key
 * and dictionary listings, and through writes that are then read back from a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OBJECT_EDITOR;
using TELOPON;
using Xunit;

public class DispIniFileTests : IDisposable
{
    /// <summary>
    /// The Guid name gives every test instance a separate file, so one test's writes never reach
    /// another.
    /// </summary>
    private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");

    public DispIniFileTests()
    {
        // The fixture puts spaces around '=' in "DispSet = 1". It hides Memo in a ';' comment line
        // and gives "5sec" to test leading-digit parsing.
        File.WriteAllText(path, "[DispSet]\nDispSet = 1\nBackColor=255,0,0\n; Memo=x\n[SelectionImage1]\nImageNo=3\nSeconds=5sec\n");
    }

    public void Dispose()
    {
        File.Delete(path);
    }

    [Fact]
    public void ReadsStringsAndIntsWithDefaults()
    {
        var ini = new DispIniFile(path);
        Assert.Equal("255,0,0", ini.GetPrivateProfileString("DispSet", "BackColor"));
        Assert.Equal(1u, ini.GetPrivateProfileInt("DispSet", "DispSet"));
        // Mixed-case names test case-insensitive lookup, and "5sec" is expected to read as 5.
        Assert.Equal(5u, ini.GetPrivateProfileInt("selectionimage1", "SECONDS"));

        // After these setters the missing keys are expected to return the new defaults. Memo
        // counts as missing because it exists only in a comment.
        ini.DefaultString = "none";
        ini.DefaultInt = 7;
        Assert.Equal("none", ini.GetPrivateProfileString("DispSet", "Memo"));
        Assert.Equal(7u, ini.GetPrivateProfileInt("TimeSet", "TimeSet"));
        // Both a missing section (TimeSet) and a missing key in an existing section (FontSize) are
        // expected to fall back to DefaultInt.
        Assert.Equal(7u, ini.GetPrivateProfileInt("SelectionImage1", "FontSize"));

        // A path that does not exist is expected to read as "" and 0 with untouched defaults, and
        // to list no sections.
        var missing = new DispIniFile(path + ".none");
        Assert.Equal("", missing.GetPrivateProfileString("DispSet", "BackColor"));
        Assert.Equal(0u, missing.GetPrivateProfileInt("DispSet", "DispSet"));
        Assert.Empty(missing.GetPrivateProfileSections());
    }

    [Fact]
    public void ListsSectionsKeysAndDictionary()
    {
        var ini = new DispIniFile(path);
        Assert.Equal(new[] { "DispSet", "SelectionImage1" }, ini.GetPrivateProfileSections());
        Assert.Equal(new[] { "DispSet", "BackColor" }, ini.GetPrivateProfileKeys("DispSet"));
        Assert.Empty(ini.GetPrivateProfileKeys("TimeSet"));

        // GetDictionary is expected to map section to key to raw text, so "5sec" stays a string.
        Dictionary<string, Dictionary<string, string>> dic = ini.GetDictionary();
        Assert.Equal(2, dic.Count);
        Assert.Equal("3", dic["SelectionImage1"]["ImageNo"]);
        Assert.Equal("5sec", dic["SelectionImage1"]["Seconds"]);
    }

    [Fact]
    public void WritesValuesAndKeepsTheRest()
    {
        var ini = new DispIniFile(path);
        // These three writes cover replacing an existing key, inserting a new key into an existing
        // section, and appending a new section.
        ini.WritePrivateProfileString("DispSet", "DispSet", "0");
        ini.WritePrivateProfileString("DispSet", "Memo", "テロップ");
        ini.WritePrivateProfileString("TimeZoon", "StartTime", "09:00:00");

        var reread = new DispIniFile(path);
        Assert.Equal(0u, reread.GetPrivateProfileInt("DispSet", "DispSet"));
        Assert.Equal("テロップ", reread.GetPrivateProfileString("DispSet", "Memo"));
        Assert.Equal("09:00:00", reread.GetPrivateProfileString("TimeZoon", "StartTime"));
        Assert.Equal("255,0,0", reread.GetPrivateProfileString("DispSet", "BackColor"));
        // The appended section is expected to come last, after the sections already in the file.
        Assert.Equal(new[] { "DispSet", "SelectionImage1", "TimeZoon" }, reread.GetPrivateProfileSections());

        var created = new DispIniFile(path + ".new");
        created.WritePrivateProfileString("AutoReboot", "RebootTime", "03:00:00");
        Assert.Equal("03:00:00", created.GetPrivateProfileString("AutoReboot", "RebootTime"));
        File.Delete(path + ".new");
    }

    [Fact]
    public void DefaultInifilePathFindsTheShippedIni()
    {
        // TELOPON.ini must sit beside the test assembly, with ObjInfoFilePath set to "ObjData".
        string found = TeloponForm.DefaultInifilePath;
        Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELOPON.ini"), found);
        Assert.Equal("ObjData", new DispIniFile(found).GetPrivateProfileString("ObjInfoFile", "ObjInfoFilePath"));
    }
}
