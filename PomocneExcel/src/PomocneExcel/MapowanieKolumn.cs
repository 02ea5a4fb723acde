/*
 * A grid control where the user picks one target column per source column from a drop-down.
 * lPozostaleKolumny feeds that drop-down with "(brak)" plus the targets no row uses yet.
 * ZasilGrida binds the caller's table and fills the list, the edit handlers move values in and out
 * of it, and UsunMapowanie clears every choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using Telerik.WinControls.UI;

namespace PomocneExcel
{
  public partial class MapowanieKolumn : UserControl
  {
    private string wartoscPrzedEdycja = "";
    private List<string> lPozostaleKolumny = new List<string>();
    private List<string> lKolumnyWzorcowe = new List<string>();
    DataTable dtTabelaMapowania = null;

    public MapowanieKolumn()
    {
      InitializeComponent();
    }
    /// <summary>
    /// With targets A, B, C and one row mapped to B, the list becomes (brak), A, C. The caller's
    /// target list is kept by reference, not copied.
    /// </summary>
    public void ZasilGrida(DataTable dtTabela, List<string> lKolumnyWzorcowe)
    {

      lPozostaleKolumny.Clear();

      this.lKolumnyWzorcowe = lKolumnyWzorcowe;
      dtTabelaMapowania = dtTabela;
      radGridViewKolumny.DataSource = dtTabelaMapowania;

      if (!lPozostaleKolumny.Contains("(brak)"))
      {
        lPozostaleKolumny.Add("(brak)");
      }
      for (int i = 0; i < lKolumnyWzorcowe.Count(); i++)
      {
        lPozostaleKolumny.Add(lKolumnyWzorcowe[i]);
      }

      if (dtTabela != null)
      {
        for (int i = 0; i < dtTabela.Rows.Count; i++)
        {
          string wartosc = dtTabela.Rows[i]["Destination"].ToString();
          if (lPozostaleKolumny.Contains(wartosc))
          {
            lPozostaleKolumny.Remove(wartosc);
          }
        }
      }
      // The designer defines only Source, so the combo column is added on the first call only.
      if (radGridViewKolumny.Columns.Count == 1)
      {
        GridViewComboBoxColumn cbColumn = new GridViewComboBoxColumn();

        cbColumn.FieldName = "Destination";
        cbColumn.Name = "Destination";
        cbColumn.HeaderText = "Docelowa";
        cbColumn.DataSource = lPozostaleKolumny;
        cbColumn.Width = 160;
        cbColumn.IsVisible = true;
        radGridViewKolumny.Columns.Add(cbColumn);
      }
    }

    public DataTable DajTabeleMapowania()
    {
      return (DataTable)radGridViewKolumny.DataSource;
    }

    /// <summary>
    /// Needs ZasilGrida first, since dtTabelaMapowania starts null; targets are added only when
    /// absent.
    /// </summary>
    public void UsunMapowanie()
    {
      for (int i = 0; i < dtTabelaMapowania.Rows.Count; i++)
      {
        dtTabelaMapowania.Rows[i]["Destination"] = "";
      }

      if (!lPozostaleKolumny.Contains("(brak)"))
      {
        lPozostaleKolumny.Add("(brak)");
      }
      for (int i = 0; i < lKolumnyWzorcowe.Count(); i++)
      {
        if (!lPozostaleKolumny.Contains(lKolumnyWzorcowe[i]))
        {
          lPozostaleKolumny.Add(lKolumnyWzorcowe[i]);
        }
      }

    }

    private void radGridViewKolumny_CellClick(object sender, GridViewCellEventArgs e)
    {
    }

    private void radGridViewKolumny_CellEndEdit(object sender, GridViewCellEventArgs e)
    {
      string wartosc = radGridViewKolumny.CurrentCell.Value.ToString();

      if (e.Column.Name == "Destination")
      {
        lPozostaleKolumny.Remove(wartosc);

        string sbr = "(brak)";
        if (!lPozostaleKolumny.Contains(sbr))
        {
          lPozostaleKolumny.Insert(0, sbr);
        }

        // A changed value returns the previous target to the pool, unless it was "(brak)" or empty.
        if (wartosc != this.wartoscPrzedEdycja && this.wartoscPrzedEdycja != "n")
        {
          if (this.wartoscPrzedEdycja != sbr && this.wartoscPrzedEdycja != "")
            lPozostaleKolumny.Add(this.wartoscPrzedEdycja);
        }
      }

      // Takes back the copy CellBeginEdit added. Changing A to B with list (brak), B: begin gives
      // (brak), B, A; removing B and returning A gives (brak), A, A; this drops one A.
      for (int i = 0; i < lPozostaleKolumny.Count(); i++)
      {
        if (lPozostaleKolumny[i] == this.wartoscPrzedEdycja)
        {
          lPozostaleKolumny.Remove(this.wartoscPrzedEdycja);
        }
      }
    }
    private void radGridViewKolumny_CellBeginEdit(object sender, GridViewCellCancelEventArgs e)
    {
      string sbr = "(brak)";
      if (!lPozostaleKolumny.Contains(sbr))
      {
        lPozostaleKolumny.Insert(0, sbr);
      }

      wartoscPrzedEdycja = radGridViewKolumny.CurrentCell.Value.ToString();
      // Lets the drop-down offer the cell's current value while editing.
      lPozostaleKolumny.Add(wartoscPrzedEdycja);

    }
  }
}
