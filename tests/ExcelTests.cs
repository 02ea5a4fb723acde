using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pomocne;
using PomocneExcel;
using Telerik.WinControls.UI;
using Xunit;

namespace Testy
{
    public class ExcelTests
    {
        private static readonly StringCollection Cele = new StringCollection { "Nazwa", "Cena", "CenaNetto", "Ilosc", "Uwagi" };

        // towary.xlsx: sheet Towary with the headers " Nazwa ", Cena, ilosc and Uwagi, and a named range Ceny listed before it.
        private static DlaExcel Excel()
        {
            var excel = new DlaExcel { PlikExcel = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dane", "towary.xlsx") };
            excel.KolumnyWzorcowe = excel.getList(Cele);
            excel.ZbudujTabeleMapingu();
            return excel;
        }

        private static string[] Wiersze(DataTable tabela, string kolumna1, string kolumna2) =>
            tabela.Rows.Cast<DataRow>().Select(w => w[kolumna1] + "|" + w[kolumna2]).ToArray();

        [Fact]
        public void TabelaMapowaniaLaczyTylkoIdentyczneNazwy()
        {
            Assert.Equal(new[] { " Nazwa |Nazwa", "Cena|Cena", "ilosc|", "Uwagi|Uwagi" }, Wiersze(Excel().TabelaMapingu, "Source", "Destination"));
        }

        [Fact]
        public void CzytajExcelCzytaArkuszPrzezMapowanie()
        {
            var excel = Excel();
            excel.TabelaMapingu.Rows[1]["Destination"] = "(brak)";
            excel.TabelaMapingu.Rows[2]["Destination"] = "Ilosc";
            excel.TabelaMapingu.Rows[3]["Destination"] = "";

            var arkusz = excel.CzytajExcel().Tables[0];

            Assert.Equal(new[] { "Nazwa", "Ilosc" }, arkusz.Columns.Cast<DataColumn>().Select(k => k.ColumnName));
            Assert.Equal(new[] { "Kawa|10", "Herbata|3" }, Wiersze(arkusz, "Nazwa", "Ilosc"));
            Assert.Equal(new object[] { 60.5, 12.0 }, excel.CzytajExcel("[Cena] AS [CenaNetto]").Tables[0].Rows.Cast<DataRow>().Select(w => w["CenaNetto"]));
        }

        private static object[] Oferta(RadGridView siatka, int wiersz, string wybor = null)
        {
            siatka.CurrentCell = siatka.Rows[wiersz].Cells["Destination"];
            siatka.BeginEdit(true);
            var lista = (ComboBox)siatka.EditingControl;
            var oferta = lista.Items.Cast<object>().ToArray();
            if (wybor != null)
                lista.SelectedItem = wybor;
            siatka.EndEdit();
            return oferta;
        }

        [Fact]
        public void MapowanieKolumnOferujeKazdyCelJednemuWierszowi()
        {
            var excel = Excel();
            var cele = excel.getList(Cele);
            using (var okno = new Form())
            {
                var mapowanie = new MapowanieKolumn();
                okno.Controls.Add(mapowanie);
                okno.Show();
                mapowanie.ZasilGrida(excel.TabelaMapingu, cele);
                mapowanie.ZasilGrida(excel.TabelaMapingu, cele);
                var siatka = (RadGridView)mapowanie.Controls[0];
                Assert.Equal(2, siatka.Columns.Count);

                Assert.Equal(new[] { "(brak)", "CenaNetto", "Ilosc", "" }, Oferta(siatka, 2, "Ilosc"));
                Assert.Equal("Ilosc", excel.TabelaMapingu.Rows[2]["Destination"]);
                Assert.Equal(new[] { "(brak)", "CenaNetto", "Nazwa" }, Oferta(siatka, 0, "(brak)"));
                // Cena goes back to the pool, though CenaNetto holds its name.
                Assert.Equal(new[] { "(brak)", "CenaNetto", "Nazwa", "Cena" }, Oferta(siatka, 1, "Nazwa"));
                Assert.Equal(new[] { "(brak)", "CenaNetto", "Cena", "Ilosc" }, Oferta(siatka, 2));

                mapowanie.UsunMapowanie();
                Assert.Same(excel.TabelaMapingu, mapowanie.DajTabeleMapowania());
                Assert.All(excel.TabelaMapingu.Rows.Cast<DataRow>(), w => Assert.Equal("", w["Destination"]));
                Assert.Equal(new[] { "(brak)", "CenaNetto", "Cena", "Nazwa", "Ilosc", "Uwagi", "" }, Oferta(siatka, 1));
            }
        }
    }
}
