/*
 * Lets the user pick an Excel workbook, pairs each column of its first sheet with an equal target
 * name in a Source/Destination table, then imports that sheet through OLE DB with mapped columns
 * renamed. The file name, target names and mapping table are static fields, so all instances share
 * them. WybierzPlik stores the path and builds the mapping through CzytajKolumnyExcel. CzytajExcel
 * without an argument turns the edited mapping into a column list through BudujMapingSQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;
using System.Collections.Specialized;
using System.Text;

namespace Pomocne
{
  public class DlaExcel
  {
    /// <summary>
    /// Static, like the other backing fields: setting PlikExcel on one instance changes the file
    /// every other instance reads.
    /// </summary>
    static string sFileName;
    public string PlikExcel { get { return sFileName; } set { sFileName = value; } }

    static List<string> aKolumnyWzorcowe;
    public List<string> KolumnyWzorcowe { set { aKolumnyWzorcowe = value; } }

    static DataTable dtTabelaMapingu = null;
    public DataTable TabelaMapingu { get { return dtTabelaMapingu; } set { dtTabelaMapingu = value; } }

    public void WybierzPlik()
    {
      OpenFileDialog dialog = new OpenFileDialog();
      dialog.Filter = "Plik excel (*.xlsx)|*.xlsx|Plik excel 97 (*.xls)|*.xls|Wszystkie pliki (*.*)|*.*";


      // On cancel the previous path and mapping table stay as they were.
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        sFileName = Path.GetFullPath(dialog.FileName);
        ZbudujTabeleMapingu();
      }

    }

    /// <summary>
    /// KolumnyWzorcowe must be set before this runs on a sheet with columns, or the Contains call
    /// throws. Matching is exact and case-sensitive after trimming, so header " Nazwa " pairs with
    /// target "Nazwa", while "nazwa" gets an empty Destination. Source keeps the header as the sheet
    /// has it, since the SELECT names it.
    /// </summary>
    public void ZbudujTabeleMapingu()
    {

      if (!string.IsNullOrEmpty(sFileName))
      {
        // Each run creates a new table object, so a reference taken earlier from TabelaMapingu
        // keeps pointing at the old mapping.
        dtTabelaMapingu = new DataTable("TabelaMapowania");

        DataColumn dtColum = new DataColumn();
        dtColum.DataType = Type.GetType("System.String");
        dtColum.ColumnName = "Source";
        dtTabelaMapingu.Columns.Add(dtColum);

        dtColum = new DataColumn();
        dtColum.DataType = Type.GetType("System.String");
        dtColum.ColumnName = "Destination";
        dtTabelaMapingu.Columns.Add(dtColum);


        DataSet dsKolumny = CzytajKolumnyExcel();
        DataTable dtKolumny = dsKolumny.Tables[0];

        int iCount = 0;
        foreach (DataColumn dc in dtKolumny.Columns)
        {
          string kolumna = dtKolumny.Columns[iCount].ColumnName.Trim();
          DataRow row = dtTabelaMapingu.NewRow();
          row["Source"] = dtKolumny.Columns[iCount].ColumnName;

          if (aKolumnyWzorcowe.Contains(kolumna))
          {
            row["Destination"] = kolumna;
          }
          else
          {
            row["Destination"] = "";
          }
          dtTabelaMapingu.Rows.Add(row);

          iCount++;
        }

      }

    }

    /// <summary>
    /// An empty argument takes the column list from the current mapping; a caller may pass its own
    /// SELECT list, such as "*", instead.
    /// </summary>
    public DataSet CzytajExcel(string sKolumny = "")
    {

      if (sKolumny.Length == 0)
      {
        sKolumny = BudujMapingSQL();
      }

      DataSet ds = new DataSet();
      string excelConnectionString = GetConnectionString();

      using (OleDbConnection cn = new OleDbConnection(excelConnectionString))
      {

        cn.Open();

        using (OleDbCommand cmd = new OleDbCommand())
        {
          cmd.Connection = cn;

          DataTable dtEx = new DataTable();
          string[] sheets = GetSheetNames(excelConnectionString);

          // Both this and CzytajKolumnyExcel take the first sheet name from the Tables schema, so
          // the mapping and the import read the same sheet.
          cmd.CommandText = "SELECT " + sKolumny + "  FROM [" + sheets[0] + "]";
          // The filled table is named after the sheet, e.g. "Arkusz1$", and is the only table in
          // the returned DataSet.
          dtEx.TableName = sheets[0];

          OleDbDataAdapter odda = new OleDbDataAdapter(cmd);
          odda.Fill(dtEx);
          ds.Tables.Add(dtEx);

        }
        return ds;
      }
    }
    /// <summary>
    /// Returns null for an empty connection string. The array has one slot per schema row, but only
    /// sheet names fill it from index 0, so with named ranges present the trailing slots stay null.
    /// </summary>
    string[] GetSheetNames(string cs)
    {
      string[] result = null;
      if (cs.Length > 0)
      {
        using (OleDbConnection cn = new OleDbConnection(cs))
        {
          cn.Open();
          DataTable dtInfo = cn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
          result = new string[dtInfo.Rows.Count];
          int i = 0;

          foreach (DataRow dr in dtInfo.Rows)
          {
            // The schema lists named ranges beside the sheets; only a sheet's name ends with '$'.
            if (!dr["TABLE_NAME"].ToString().Trim().TrimEnd('\'').EndsWith("$")) continue;
            // A quoted name such as 'Dane A$' passes the check above once its closing quote is
            // trimmed, and is stored with its quotes.
            result[i] = dr["TABLE_NAME"].ToString().Trim();
            i++;
          }
        }
      }
      return result;
    }
    string GetConnectionString()
    {
      Dictionary<string, string> props = new Dictionary<string, string>();
      StringBuilder sb = new StringBuilder();

      if (!string.IsNullOrEmpty(sFileName))
      {
        // Any path containing ".xlsx", in any case, uses ACE, and every other file goes to Jet. An
        // empty file name gives an empty string, so GetSheetNames returns null.
        if (sFileName.ToLowerInvariant().Contains(".xlsx"))
        {
          props["Provider"] = "Microsoft.ACE.OLEDB.12.0;";
          props["Extended Properties"] = "Excel 12.0 XML";
          props["Data Source"] = sFileName;
        }
        else
        {
          props["Provider"] = "Microsoft.Jet.OLEDB.4.0";
          props["Extended Properties"] = "Excel 8.0";
          props["Data Source"] = sFileName;
        }

        // Each entry becomes "Key=Value;", so an .xls path yields Provider, Extended Properties
        // and Data Source pairs joined into one string.
        foreach (KeyValuePair<string, string> prop in props)
        {
          sb.Append(prop.Key);
          sb.Append('=');
          sb.Append(prop.Value);
          sb.Append(';');
        }
      }
      return sb.ToString();
    }
    /// <summary>
    /// Copies a StringCollection into a new list in the same order.
    /// </summary>
    public List<string> getList(StringCollection lista)
    {
      List<string> list = new List<string>();

      for (int i = 0; i < lista.Count; i++)
      {
        list.Add(lista[i]);
      }

      return list;
    }

    /// <summary>
    /// Rows with Destination empty or "(brak)" are left out. With rows (" Nazwa ", "Nazwa"),
    /// ("Cena", "") and ("Ilosc", "Ilosc") the loop yields "[ Nazwa ] AS [Nazwa], [Ilosc] AS
    /// [Ilosc], " before the last comma and space are cut.
    /// </summary>
    private string BudujMapingSQL()
    {
      StringBuilder sbMapping = new StringBuilder();

      for (int i = 0; i < dtTabelaMapingu.Rows.Count; i++)
      {
        if (dtTabelaMapingu.Rows[i]["Destination"].ToString() != "" && dtTabelaMapingu.Rows[i]["Destination"].ToString() != "(brak)")
          sbMapping.Append(string.Format("[{0}] AS [{1}], ", dtTabelaMapingu.Rows[i]["Source"], dtTabelaMapingu.Rows[i]["Destination"]));
      }

      // With no mapped row the builder is empty and Remove throws ArgumentOutOfRangeException, so
      // at least one target must be chosen before CzytajExcel runs without columns.
      sbMapping.Remove(sbMapping.Length - 2, 2);

      return sbMapping.ToString();
    }
    /// <summary>
    /// Loads every row of the first sheet, though ZbudujTabeleMapingu uses only its column names.
    /// </summary>
    private DataSet CzytajKolumnyExcel()
    {
      DataSet ds = new DataSet();
      string excelConnectionString = GetConnectionString();
      string[] sheets = GetSheetNames(excelConnectionString);

      using (OleDbConnection cn = new OleDbConnection(excelConnectionString))
      {

        cn.Open();

        OleDbCommand cmd = new OleDbCommand();
        cmd.Connection = cn;

        DataTable dtEx = new DataTable();

        cmd.CommandText = "SELECT * FROM [" + sheets[0] + "]";
        dtEx.TableName = sheets[0];

        OleDbDataAdapter odda = new OleDbDataAdapter(cmd);
        odda.Fill(dtEx);
        ds.Tables.Add(dtEx);

        cn.Close();

        return ds;
      }
    }
  }
}
