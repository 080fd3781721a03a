/*
 * Parses comma-separated tables into a list of rows, each a dictionary from header name to a boxed
 * int, float or string. ReadAsset reads a TextAsset through Resources.Load and ReadFile reads a
 * UTF-8 file from disk. Both take the first line as the header and build one dictionary per later
 * line, so the two must be changed together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

public class CSVReader : MonoBehaviour {

    /// <summary>
    /// Splits on commas outside quotes, so a quoted field keeps its commas.
    /// </summary>
    static string SPLIT_RE = @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
    static string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
    static char[] TRIM_CHARS = { '\"' };

    public static List<Dictionary<string, object>> ReadAsset(string file)
    {
        List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
        // file is a Resources path, and the asset must load as a TextAsset for data.text to be
        // read.
        TextAsset data = Resources.Load(file) as TextAsset;

        var lines = System.Text.RegularExpressions.Regex.Split(data.text, LINE_SPLIT_RE);

        // A file holding only a header line, or no line break at all, yields an empty list.
        if (lines.Length <= 1) return list;

        var header = System.Text.RegularExpressions.Regex.Split(lines[0], SPLIT_RE);
        for (var i = 1; i < lines.Length; i++)
        {

            var values = System.Text.RegularExpressions.Regex.Split(lines[i], SPLIT_RE);
            // Rows whose first cell is empty are skipped, which also drops the blank line left by
            // a trailing newline.
            if (values.Length == 0 || values[0] == "") continue;

            var entry = new Dictionary<string, object>();
            // Cells pair with headers by position: with header id,name,hp and row 3,bob the entry
            // is {id:3, name:"bob"}, and cells past the last header are dropped.
            for (var j = 0; j < header.Length && j < values.Length; j++)
            {
                string value = values[j];
                // Only quote marks at the ends are stripped and a written \n becomes a real
                // newline, so "a,b" becomes a,b, kept as one cell by SPLIT_RE.
                value = value.TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\n", "\n");
                object finalvalue = value;
                int n;
                float f;
                // Numeric cells are boxed as int when possible, then float (the tables write a
                // period, whatever the device's language), otherwise kept as string, so callers
                // must cast to match.
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                {
                    finalvalue = n;
                }
                else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                {
                    finalvalue = f;
                }
                // A header name that appears twice keeps the value of its last column.
                entry[header[j]] = finalvalue;
            }
            list.Add(entry);
        }
        return list;
    }

    /// <summary>
    /// 파일 따로
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static List<Dictionary<string, object>> ReadFile(string file)
    {
        // Unlike ReadAsset, a missing path gives null rather than an empty list, so callers must
        // handle both.
        if (File.Exists(file) == false) return null;
        var contentBytes = File.ReadAllBytes(file);

        string AllText = System.Text.Encoding.UTF8.GetString(contentBytes);
        List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();

        var lines = System.Text.RegularExpressions.Regex.Split(AllText, LINE_SPLIT_RE);

        if (lines.Length <= 1) return list;

        var header = System.Text.RegularExpressions.Regex.Split(lines[0], SPLIT_RE);

        for (var i = 1; i < lines.Length; i++)
        {

            var values = System.Text.RegularExpressions.Regex.Split(lines[i], SPLIT_RE);
            if (values.Length == 0 || values[0] == "") continue;

            var entry = new Dictionary<string, object>();
            for (var j = 0; j < header.Length && j < values.Length; j++)
            {
                string value = values[j];
                value = value.TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\n", "\n");
                object finalvalue = value;
                int n;
                float f;
                // Cells are typed as in ReadAsset: int first, then float in the invariant culture,
                // else string.
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                {
                    finalvalue = n;
                }
                else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                {
                    finalvalue = f;
                }
                entry[header[j]] = finalvalue;
            }
            list.Add(entry);
        }        
        return list;
    }
}
