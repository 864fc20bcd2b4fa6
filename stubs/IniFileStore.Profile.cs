// Stand-in for the Windows profile API of kernel32 (GetPrivateProfileString,
// GetPrivateProfileSection, WritePrivateProfileSection, WritePrivateProfileString), which Mono on
// Linux lacks. It works on a plain INI file in Shift-JIS: "[section]" lines, each followed by its
// "key=value" lines; sections and keys are matched without regard to case.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Configuration
{
  partial class IniFileStore
  {
    private static readonly Encoding ProfileEncoding = Encoding.GetEncoding("sjis");

    private static void GetPrivateProfileString(String section, String key, String defaultValue, StringBuilder result, Int32 size, String path)
    {
      List<String> lines = ReadProfile(path);
      Int32 end;
      Int32 index = FindKey(lines, FindSection(lines, section, out end), end, key);
      String value = index < 0 ? (defaultValue ?? String.Empty) : lines[index].Substring(key.Length + 1);
      result.Append(value.Length < size ? value : value.Substring(0, size - 1));
    }

    /// <summary>
    /// Fills buffer with the section's lines, each ended by a zero byte, then one more zero; lines
    /// that would not leave room for the last zero within size are left out.
    /// </summary>
    private static void GetPrivateProfileSection(String section, Byte[] buffer, Int32 size, String path)
    {
      List<String> lines = ReadProfile(path);
      Int32 end;
      Int32 length = 0;
      for (Int32 i = FindSection(lines, section, out end) + 1; 0 < i && i < end; i++)
      {
        Byte[] line = ProfileEncoding.GetBytes(lines[i]);
        if (line.Length == 0 || size - 1 < length + line.Length + 1) { continue; }
        line.CopyTo(buffer, length);
        length += line.Length;
        buffer[length++] = 0;
      }
      buffer[length] = 0;
    }

    /// <summary>
    /// Replaces the section with the zero-separated "key=value" lines of text; a null text deletes
    /// the section.
    /// </summary>
    private static void WritePrivateProfileSection(String section, String text, String path)
    {
      List<String> lines = ReadProfile(path);
      Int32 end;
      Int32 start = FindSection(lines, section, out end);
      if (0 <= start) { lines.RemoveRange(start, end - start); }
      if (text != null)
      {
        lines.Add("[" + section + "]");
        lines.AddRange(text.Split(new Char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries));
      }
      File.WriteAllLines(path, lines.ToArray(), ProfileEncoding);
    }

    /// <summary>
    /// Writes the key's value, adding the section at the end of the file and the key at the end of
    /// its section when they are not there yet.
    /// </summary>
    private static void WritePrivateProfileString(String section, String key, String value, String path)
    {
      List<String> lines = ReadProfile(path);
      Int32 end;
      Int32 start = FindSection(lines, section, out end);
      if (start < 0)
      {
        lines.Add("[" + section + "]");
        start = lines.Count - 1;
        end = lines.Count;
      }
      Int32 index = FindKey(lines, start, end, key);
      if (index < 0) { lines.Insert(end, key + "=" + value); } else { lines[index] = key + "=" + value; }
      File.WriteAllLines(path, lines.ToArray(), ProfileEncoding);
    }

    private static List<String> ReadProfile(String path)
    {
      return File.Exists(path) ? new List<String>(File.ReadAllLines(path, ProfileEncoding)) : new List<String>();
    }

    /// <summary>
    /// Returns the index of the section's "[section]" line, or -1; end is the index after its last
    /// line.
    /// </summary>
    private static Int32 FindSection(List<String> lines, String section, out Int32 end)
    {
      Int32 start = lines.FindIndex(line => line.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
      end = start + 1;
      while (0 < end && end < lines.Count && !lines[end].TrimStart().StartsWith("[")) { end++; }
      return start;
    }

    /// <summary>
    /// Returns the index of the key's line between the section line at start and end, or -1.
    /// </summary>
    private static Int32 FindKey(List<String> lines, Int32 start, Int32 end, String key)
    {
      for (Int32 i = start + 1; 0 < i && i < end; i++)
      {
        if (lines[i].StartsWith(key + "=", StringComparison.OrdinalIgnoreCase)) { return i; }
      }
      return -1;
    }
  }
}
