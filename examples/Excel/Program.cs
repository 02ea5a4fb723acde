/*
 * Shows a window in which the columns of an Excel file are matched to four target columns, and
 * lists the rows read through that match. DlaExcel holds the file, the target columns and the
 * mapping table. MapowanieKolumn shows and edits that table: it is filled from excel.TabelaMapingu
 * after a file is chosen, and its table is copied back into excel before CzytajExcel reads.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using Pomocne;
using PomocneExcel;

namespace Przyklad
{
    /// <summary>
    /// Maps the columns of an Excel file onto the target columns and shows the rows read through the mapping.
    /// A file path given as the argument is used instead of the file dialog.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            var excel = new DlaExcel();
            var cele = excel.getList(new StringCollection { "Nazwa", "Cena", "Ilosc", "Uwagi" });
            excel.KolumnyWzorcowe = cele;

            var mapowanie = new MapowanieKolumn { Dock = DockStyle.Left };
            var wiersze = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            var przyciski = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            var wybierz = new Button { Text = "Wybierz plik", AutoSize = true };
            var czytaj = new Button { Text = "Czytaj", AutoSize = true };
            var usun = new Button { Text = "Usuń mapowanie", AutoSize = true };
            przyciski.Controls.AddRange(new Control[] { wybierz, czytaj, usun });

            wybierz.Click += (s, e) =>
            {
                excel.WybierzPlik();
                mapowanie.ZasilGrida(excel.TabelaMapingu, cele);
            };
            czytaj.Click += (s, e) =>
            {
                // The editor is read on each click, so edits made in the grid since the file was
                // chosen take effect; only the first table of the result is bound to the grid.
                excel.TabelaMapingu = mapowanie.DajTabeleMapowania();
                wiersze.DataSource = excel.CzytajExcel().Tables[0];
            };
            usun.Click += (s, e) => mapowanie.UsunMapowanie();

            var okno = new Form { Text = "Mapowanie kolumn Excela", Width = 800, Height = 400 };
            // The Fill grid is added first because docking is laid out from the last control back,
            // so it gets only the space that the left and top panels leave.
            okno.Controls.AddRange(new Control[] { wiersze, mapowanie, przyciski });
            if (args.Length > 0)
            {
                excel.PlikExcel = args[0];
                excel.ZbudujTabeleMapingu();
                mapowanie.ZasilGrida(excel.TabelaMapingu, cele);
            }
            Application.Run(okno);
        }
    }
}
