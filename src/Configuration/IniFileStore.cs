/*
 * Stores settings in an INI file through the Win32 private-profile functions, passing the path
 * given at construction to each call. A whole section is read into a 4096-byte buffer of
 * null-separated key=value strings, which ParseSection splits into entries. Deleting one key
 * rereads the section, empties it, then writes back every entry whose name differs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Configuration
{
  interface ITextCodec
  {
    String Encode(String text);
    String Decode(String text);
  }
  partial class IniFileStore : SettingsStore
  {
    private String filePath;
    /// <summary>
    /// filePath holds the INI file path that is given to every profile API call.
    /// </summary>
    public IniFileStore(String path) { filePath = path; }
    private List<SettingEntry> ParseSection(Byte[] buffer, String section)
    {
      List<SettingEntry> entries = new List<SettingEntry>();
      Int32 start = 0;
      // Walks the whole buffer. Empty runs between nulls, such as the unused tail, add nothing.
      while (start < 4096)
      {
        Int32 end = start;
        while (buffer[end] != 0)
        {
          if (end == 4096) { break; }
          end++;
        }
        if (start != end)
        {
          // Entries are decoded as Shift-JIS. A line without '=' holds no key and is passed over.
          String line = Encoding.GetEncoding("sjis").GetString(buffer, start, end - start);
          // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c".
          if (0 <= line.IndexOf('=')) entries.Add(new SettingEntry(line.Substring(0, line.IndexOf('=')), line.Substring(line.IndexOf('=') + 1), section));
        }
        start = end + 1;
      }
      return entries;
    }
    protected override String GetValue(String key, String defaultValue, String section)
    {
      StringBuilder result = new StringBuilder(4096);
      IniFileStore.GetPrivateProfileString(section, key, defaultValue, result, 4096, filePath);
      return result.ToString();
    }
    protected override List<SettingEntry> GetEntries(String section)
    {
      Byte[] buffer = new Byte[4096];
      IniFileStore.GetPrivateProfileSection(section, buffer, 4096, filePath);
      return ParseSection(buffer, section);
    }
    protected override void DeleteValue(String key, String section)
    {
      if (key == null)
      {
        // A null key drops the whole section.
        IniFileStore.WritePrivateProfileSection(section, null, filePath);
        return;
      }

      List<SettingEntry> entries = this.GetEntries(section);

      IniFileStore.WritePrivateProfileSection(section, null, filePath);

      foreach (SettingEntry entry in entries)
      {
        // Key matching is case-insensitive, and the remaining entries are rewritten in the order
        // they were read.
        if (!entry.Name.ToLower().Equals(key.ToLower()))
        {
          this.SetValue(entry.Name, entry.Value, section);
        }
      }
    }
    protected override void SetValue(String key, String value, String section)
    {
      IniFileStore.WritePrivateProfileString(section, key, value, filePath);
    }
  }
}
