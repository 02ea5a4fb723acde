// Stand-in for the Excel OLE DB providers (ACE, Jet), which Mono's System.Data.OleDb does not implement:
// compiled into PomocneExcel off Windows in place of System.Data's types. It reads the workbook with
// ExcelDataReader and runs the two statement forms that DlaExcel builds; its Tables schema lists the sheets and a
// .xlsx file's named ranges in alphabetical order. Not the providers' code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ExcelDataReader;

namespace System.Data.OleDb
{
    internal static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    internal sealed class OleDbConnection : IDisposable
    {
        private readonly string plik;
        private DataSet arkusze;
        private readonly List<string> nazwy = new List<string>();

        public OleDbConnection(string connectionString)
        {
            var cs = new DbConnectionStringBuilder { ConnectionString = connectionString };
            plik = (string)cs["Data Source"];
        }

        /// <summary>
        /// Reads every sheet and the named ranges; the first row holds the column names, an empty one is named F1, F2, ...
        /// </summary>
        public void Open()
        {
            arkusze = new DataSet();
            using (var strumien = File.OpenRead(plik))
            using (var czytnik = ExcelReaderFactory.CreateReader(strumien))
            {
                do
                {
                    var arkusz = arkusze.Tables.Add(czytnik.Name + "$");
                    var wiersze = new List<object[]>();
                    while (czytnik.Read())
                    {
                        wiersze.Add(Enumerable.Range(0, czytnik.FieldCount).Select(czytnik.GetValue).ToArray());
                    }
                    var szerokosc = wiersze.Count == 0 ? 0 : wiersze.Max(w => w.Length);
                    for (int i = 0; i < szerokosc; i++)
                    {
                        var naglowek = i < wiersze[0].Length ? Convert.ToString(wiersze[0][i]) : "";
                        var wartosci = wiersze.Skip(1).Select(w => i < w.Length ? w[i] : null).Where(w => w != null).ToList();
                        var typy = wartosci.Select(w => w.GetType()).Distinct().ToList();
                        arkusz.Columns.Add(naglowek.Trim() == "" ? "F" + (i + 1) : naglowek, typy.Count == 1 ? typy[0] : typeof(string));
                    }
                    foreach (var w in wiersze.Skip(1).Where(w => w.Any(k => k != null)))
                        arkusz.Rows.Add(Enumerable.Range(0, szerokosc).Select(i => i < w.Length && w[i] != null ? w[i] : DBNull.Value).ToArray());
                }
                while (czytnik.NextResult());
            }
            nazwy.Clear();
            if (plik.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
                using (var zip = ZipFile.OpenRead(plik))
                    nazwy.AddRange(XDocument.Load(zip.GetEntry("xl/workbook.xml").Open()).Descendants().Where(e => e.Name.LocalName == "definedName").Select(e => (string)e.Attribute("name")));
        }

        public void Close() => arkusze = null;
        public void Dispose() => Close();

        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            var tabele = new DataTable();
            tabele.Columns.Add("TABLE_NAME");
            foreach (var nazwa in arkusze.Tables.Cast<DataTable>().Select(a => a.TableName).Concat(nazwy).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
                tabele.Rows.Add(nazwa);
            return tabele;
        }

        internal DataTable Arkusz(string nazwa) => arkusze.Tables[nazwa] ?? throw new InvalidOperationException($"Nie ma arkusza '{nazwa}'.");
    }

    internal sealed class OleDbCommand : IDisposable
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }
        public void Dispose() { }
    }

    internal sealed class OleDbDataAdapter
    {
        private static readonly Regex Zapytanie = new Regex(@"^\s*SELECT\s+(?<kolumny>.+?)\s+FROM\s+\[(?<arkusz>[^\]]+)\]\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Kolumna = new Regex(@"^\s*\[(?<zrodlo>[^\]]+)\](\s+AS\s+\[(?<nazwa>[^\]]+)\])?\s*$", RegexOptions.IgnoreCase);
        private readonly OleDbCommand polecenie;

        public OleDbDataAdapter(OleDbCommand polecenie) { this.polecenie = polecenie; }

        /// <summary>
        /// Runs SELECT * FROM [Sheet$] or SELECT [a] AS [b], [c] ... FROM [Sheet$] and adds the rows to the table.
        /// </summary>
        public int Fill(DataTable tabela)
        {
            var zapytanie = Zapytanie.Match(polecenie.CommandText);
            if (!zapytanie.Success)
                throw new InvalidOperationException("Nieobsługiwane zapytanie: " + polecenie.CommandText);
            var arkusz = polecenie.Connection.Arkusz(zapytanie.Groups["arkusz"].Value);
            var kolumny = new List<KeyValuePair<DataColumn, string>>();
            if (zapytanie.Groups["kolumny"].Value.Trim() == "*")
                kolumny.AddRange(arkusz.Columns.Cast<DataColumn>().Select(k => new KeyValuePair<DataColumn, string>(k, k.ColumnName)));
            else
                foreach (var opis in zapytanie.Groups["kolumny"].Value.Split(','))
                {
                    var kolumna = Kolumna.Match(opis);
                    var zrodlo = kolumna.Success ? arkusz.Columns[kolumna.Groups["zrodlo"].Value] : null;
                    if (zrodlo == null)
                        throw new InvalidOperationException("Nieznana kolumna: " + opis.Trim());
                    kolumny.Add(new KeyValuePair<DataColumn, string>(zrodlo, kolumna.Groups["nazwa"].Success ? kolumna.Groups["nazwa"].Value : zrodlo.ColumnName));
                }
            foreach (var k in kolumny)
                tabela.Columns.Add(k.Value, k.Key.DataType);
            foreach (DataRow wiersz in arkusz.Rows)
                tabela.Rows.Add(kolumny.Select(k => wiersz[k.Key]).ToArray());
            return arkusz.Rows.Count;
        }
    }
}
