// Stand-in for the Daikon Forge GUI library's localization (dfLanguageManager, dfLanguageCode), as
// the game's modified copy uses it: LoadLanguage(code, text) fills the table from a language file
// and makes it current; the static GetValue(key) reads the current table.
//
// Language file format (plain CSV, UTF-8, LF or CRLF line ends):
//   KEY,EN,RU,...          header: first cell names the key column, the others are language codes
//   LOGIN_OK,OK,"ОК"       one row per key: the key, then one value per language column
// A value may be double-quoted to hold commas or line breaks; "" inside quotes is one quote.
// The column of the requested code is read; when the file has no such column, or the cell is
// empty, the EN column is read. Blank lines are skipped; a key that appears twice keeps the last row.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public enum dfLanguageCode
{
    None = 0,
    AF, AR, BE, BG, CA, CS, DA, DE, EL, EN, ES, ET, EU, FI, FO, FR, HE, HI, HR, HU, ID, IS, IT, JA,
    KO, LT, LV, MS, NL, NO, PL, PT, RO, RU, SH, SK, SL, SR, SV, TH, TR, UK, VI, ZH
}

public delegate void dfLanguageLoadedHandler(dfLanguageCode code, dfLanguageManager manager);

public class dfLanguageManager : MonoBehaviour
{
    // UnityEngine.SystemLanguage names and their codes (matched by name; EN for any other).
    private const string SystemLanguages =
        "Afrikaans=AF Arabic=AR Basque=EU Belarusian=BE Bulgarian=BG Catalan=CA Chinese=ZH ChineseSimplified=ZH " +
        "ChineseTraditional=ZH Czech=CS Danish=DA Dutch=NL English=EN Estonian=ET Faroese=FO Finnish=FI French=FR " +
        "German=DE Greek=EL Hebrew=HE Hungarian=HU Hugarian=HU Icelandic=IS Indonesian=ID Italian=IT Japanese=JA " +
        "Korean=KO Latvian=LV Lithuanian=LT Norwegian=NO Polish=PL Portuguese=PT Romanian=RO Russian=RU " +
        "SerboCroatian=SH Slovak=SK Slovenian=SL Spanish=ES Swedish=SV Thai=TH Turkish=TR Ukrainian=UK Vietnamese=VI";

    private static dfLanguageManager _current;
    private Dictionary<string, string> _table = new Dictionary<string, string>();
    private dfLanguageCode _currentLanguage = dfLanguageCode.None;

    public event dfLanguageLoadedHandler OnLanguageLoaded;

    public dfLanguageCode CurrentLanguage
    {
        get { return _currentLanguage; }
    }

    // The value of the key in the language loaded last (by a live manager); null when absent.
    public static string GetValue(string key)
    {
        string value;
        if (_current == null || key == null || !_current._table.TryGetValue(key, out value))
        {
            return null;
        }
        return value;
    }

    public static dfLanguageCode SystemLanguageToLanguageCode(SystemLanguage language)
    {
        string name = language.ToString();
        foreach (string pair in SystemLanguages.Split(' '))
        {
            int eq = pair.IndexOf('=');
            if (pair.Substring(0, eq) == name)
            {
                return (dfLanguageCode)Enum.Parse(typeof(dfLanguageCode), pair.Substring(eq + 1));
            }
        }
        return dfLanguageCode.EN;
    }

    public void LoadLanguage(dfLanguageCode code, string csvText)
    {
        Dictionary<string, string> table = new Dictionary<string, string>();
        List<List<string>> rows = ParseCsv(csvText ?? "");
        if (rows.Count > 0)
        {
            int column = ColumnOf(rows[0], code.ToString());
            int english = ColumnOf(rows[0], "EN");
            for (int i = 1; i < rows.Count; i++)
            {
                List<string> row = rows[i];
                string key = row[0].Trim();
                if (key.Length == 0)
                {
                    continue;
                }
                string value = column > 0 && column < row.Count ? row[column] : "";
                if (value.Length == 0 && english > 0 && english < row.Count)
                {
                    value = row[english];
                }
                table[key] = value;
            }
        }
        _table = table;
        _currentLanguage = code;
        _current = this;
        foreach (dfLabel label in FindObjectsOfType<dfLabel>())
        {
            label.Localize();
        }
        OnLanguageLoaded?.Invoke(code, this);
    }

    private static int ColumnOf(List<string> header, string code)
    {
        for (int i = 1; i < header.Count; i++)
        {
            if (string.Equals(header[i].Trim(), code, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }
        return -1;
    }

    private static List<List<string>> ParseCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
        for (; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"')
                {
                    cell.Append(c);
                }
                else if (i + 1 < text.Length && text[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else
                {
                    quoted = false;
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(cell.ToString());
                cell.Clear();
            }
            else if (c == '\n')
            {
                EndRow(rows, row, cell);
                row = new List<string>();
            }
            else if (c != '\r')
            {
                cell.Append(c);
            }
        }
        EndRow(rows, row, cell);
        return rows;
    }

    private static void EndRow(List<List<string>> rows, List<string> row, StringBuilder cell)
    {
        row.Add(cell.ToString());
        cell.Clear();
        if (row.Count > 1 || row[0].Length > 0)
        {
            rows.Add(row);
        }
    }
}
