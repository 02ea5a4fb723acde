using System;
using System.Collections.Generic;
using System.Linq;
using i_ImpDok;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Dokumenty;
using InsERT.Moria.Dokumenty.Logistyka;
using InsERT.Moria.Klienci;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.ModelOrganizacyjny;
using InsERT.Moria.Sfera;
using InsERT.Moria.Slowniki;
using InsERT.Moria.Waluty;
using NexoHelperClass.Core;
using SubObjects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Testy
{
    public class ImportTests
    {
        private readonly Uchwyt sfera = new Uchwyt();

        public ImportTests()
        {
            NexoHelperClass.Core.NexoHelperClass.Sfera = sfera;
        }

        private IEnumerable<Dokument> Dokumenty => sfera.PodajObiektTypu<IDokumenty>().Dane.Wszystkie();
        private IEnumerable<Podmiot> Podmioty => sfera.PodajObiektTypu<IPodmioty>().Dane.Wszystkie();
        private IEnumerable<Asortyment> Towary => sfera.PodajObiektTypu<IAsortymenty>().Dane.Wszystkie();

        private static ParametryImportu Parametry(string typ = "FS") => new ParametryImportu
        {
            SzukanieKlienta = NexoRozpoznajKontrahentaPo.NIP, DodawanieK = true,
            SzukanieProduktu = NexoRozpoznajTowarPo.Symbolu, DodawanieP = true,
            TypDokumentu = typ, Magazyn = "MAG",
        };

        private static SubKontrahent Klient(string ulica = "Rynek 5") => new SubKontrahent
        {
            NIP = "6750002222", Nazwa = "Kawiarnia Rynek", Ulica = ulica, KodPocztowy = "31-001", Miejscowosc = "Kraków", Telefon = "123456789",
        };

        private static SubPozycja Kawa(int lp = 1, string jednostka = "szt.", decimal ilosc = 2, decimal vat = 41.4m) => new SubPozycja
        {
            Lp = lp, KodTowaru = "KAWA", Nazwa = "Kawa", KodKreskowy = "5900000000017", Jednostka = jednostka,
            Ilosc = ilosc, CenaNettoPrzedRabatem = 100m, RabatProcent = 10, StawkaVAT = 23, WartoscPozycjiVAT = vat,
        };

        private static SubDokument Dokument(string numer, params SubPozycja[] pozycje) => new SubDokument
        {
            NumerDokumentu = numer, DataWystawienia = new DateTime(2024, 3, 10), Nabywca = Klient(), Sprzedawca = Klient(), Pozycje = pozycje.ToList(),
        };

        private static List<string> Sprzedaz(ParametryImportu p, SubDokument d, out string numer) => new Nexo().ZapiszDokumentSprzedazyWNexo(new[] { d }, p, out numer);
        private static List<string> Zakup(ParametryImportu p, SubDokument d, out string numer) => new Nexo().ZapiszDokumentZakupuWNexo(new[] { d }, p, out numer);

        private void Towar(string symbol, string nazwa)
        {
            var towar = sfera.PodajObiektTypu<IAsortymenty>().Utworz();
            towar.Dane.Symbol = symbol;
            towar.Dane.Nazwa = nazwa;
            towar.JednostkiMiary.DodajPodstawowaJednostkeMiary(sfera.PodajObiektTypu<IJednostkiMiar>().Dane.Wszystkie().First(j => j.Symbol == "szt."));
            Assert.True(towar.Zapisz());
        }

        [Fact]
        public void ImportSprzedazyZapisujeDokumentZNowymKontrahentemITowarem()
        {
            var p = Parametry();
            p.CzyDataOrg = p.CzyWystawiajacyOrg = true;
            var d = Dokument("ZAM/1", Kawa(), Kawa(2, "kg", 1, 20.7m));
            d.Dostawca = new SubKontrahent { OsobaKontaktowa = "Jan Kowalski" };

            Assert.Empty(Sprzedaz(p, d, out var numer));

            Assert.Equal("FS/1", numer);
            var fs = (DokumentSprzedazy)Dokumenty.Single();
            Assert.Equal("FS/1", fs.NumerWewnetrzny.PelnaSygnatura);
            Assert.Equal(new DateTime(2024, 3, 10), fs.DataWprowadzenia);
            Assert.Equal("Kowalski", fs.WystawilaOsoba.Nazwisko);
            Assert.Equal("Kawiarnia Rynek", fs.Podmiot.Firma.Nazwa);
            Assert.Equal("Rynek 5", fs.Podmiot.AdresPodstawowy.Linia1);
            Assert.Equal("123456789", fs.Podmiot.Kontakty.Single().Wartosc);
            var kawa = Towary.Single();
            Assert.Equal(new[] { "szt.", "kg" }, kawa.JednostkiMiar.Select(j => j.JednostkaMiary.Symbol));
            Assert.Equal("5900000000017", kawa.PodstawowaJednostkaMiaryAsortymentu.PodstawowyKodKreskowy.Kod);
            Assert.All(fs.Pozycje, poz => Assert.Same(kawa, poz.Asortyment));
            // 2 × 100 less 10 % = 180 net with the source's VAT of 41.40, and 90 + 20.70 for the second line.
            Assert.Equal(new[] { 221.4m, 110.7m }, fs.Pozycje.Select(poz => poz.Wartosc.BruttoPoRabacie));
            var platnosc = fs.Platnosci.Lista.Single();
            Assert.Equal("Przelew", platnosc.Forma.Nazwa);
            Assert.Equal(332.1m, platnosc.Kwota);
            Assert.Same(sfera.PodajObiektTypu<IStatusyDokumentow>().DaneDomyslne.Sprzedaz_OdlozoneWykonanie, fs.StatusDokumentu);
        }

        [Fact]
        public void ImportZakupuZapisujeDokumentMimoBleduPozycji()
        {
            Towar("KAWA", "Kawa");
            var p = Parametry("FZ");
            p.DodawanieP = false;
            p.CzyNumeracjaOrg = p.CzyPlatnoscDopasuj = true;
            var d = Dokument("H/17", Kawa(), new SubPozycja { Lp = 2, KodTowaru = "HERBATA", Nazwa = "Herbata", Jednostka = "szt.", Ilosc = 1, StawkaVAT = 23 });
            d.Data = d.DataWystawienia;
            d.DataPlatnosci = new DateTime(2024, 4, 9);

            var bledy = Zakup(p, d, out var numer);

            Assert.Equal(new[] { "  Pozycja: 2", "Brak odpowiedniego Asortymentu w NEXO: Herbata" }, bledy);
            Assert.Equal("H/17", numer);
            var fz = (DokumentZakupu)Dokumenty.Single();
            Assert.Equal("Kawa", fz.Pozycje.Single().Asortyment.Nazwa);
            Assert.Same(fz.Podmiot, fz.Dostawca);
            Assert.Single(Podmioty);
            var platnosc = fz.Platnosci.Lista.Single();
            Assert.True(platnosc.Odroczona);
            Assert.Equal(new DateTime(2024, 4, 9), platnosc.Termin);
            Assert.Equal(221.4m, platnosc.Kwota);
        }

        [Fact]
        public void IstniejacyKontrahentDostajeAdresDostawyAOdbiorcaJestDodawany()
        {
            var p = Parametry();
            Assert.Empty(Sprzedaz(p, Dokument("ZAM/1", Kawa()), out _));
            p.DodawanieK = false;
            p.DodawanieAdrDost = true;
            var d = Dokument("ZAM/2", Kawa());
            d.Nabywca = Klient("Floriańska 3");
            d.Odbiorca = new SubKontrahent { NIP = "1130003333", Nazwa = "Bar Mleczny", Ulica = "Długa 7", KodPocztowy = "31-002", Miejscowosc = "Kraków" };
            d.Dostawa = new SubAdres { Nazwa = "Magazyn baru", Ulica = "Krótka 1", KodPocztowy = "31-003", Miasto = "Kraków" };

            Assert.Empty(Sprzedaz(p, d, out _));

            var fs = (DokumentSprzedazy)Dokumenty.Last();
            var nabywca = Podmioty.Single(k => k.NIP == "6750002222");
            Assert.Same(nabywca, fs.Podmiot);
            Assert.Equal(new[] { "Rynek 5", "Floriańska 3" }, nabywca.Adresy.Select(a => a.Linia1));
            Assert.Equal("Bar Mleczny", fs.Odbiorca.NazwaSkrocona);
            Assert.Equal(new[] { "Długa 7", "Krótka 1" }, fs.Odbiorca.Adresy.Select(a => a.Linia1));
            Assert.Equal("Krótka 1", fs.MiejsceDostawyZewnetrzne.Linia1);
            Assert.Equal(MiejsceDostawy.PodanyRecznieAdresDostawyDlaOdbiorcy, fs.MiejsceDostawyTyp);
            Assert.Equal("Kurier", fs.SposobDostawy.Nazwa);
        }

        [Fact]
        public void BrakujacyTowarJestBledemJednorazowyWierszemAIstniejacyAktualizowany()
        {
            var p = Parametry();
            p.DodawanieP = false;
            Assert.Equal(new[] { "  Pozycja: 1", "Brak odpowiedniego Asortymentu w NEXO: Kawa" }, Sprzedaz(p, Dokument("ZAM/1", Kawa()), out var numer));
            Assert.Equal("", numer);
            Assert.Empty(Dokumenty);

            p.DodawanieP = p.CzyNoweProduktyJakoUslugaJednorazowa = true;
            Assert.Empty(Sprzedaz(p, Dokument("ZAM/2", Kawa()), out _));
            Assert.Empty(Towary);
            var jednorazowa = Dokumenty.Single().Pozycje.Single();
            Assert.Null(jednorazowa.Asortyment);
            Assert.Equal("Kawa", jednorazowa.Nazwa);

            Towar("KAWA", "Stara nazwa");
            p.AktualizacjaP = true;
            Assert.Empty(Sprzedaz(p, Dokument("ZAM/3", Kawa()), out _));
            Assert.Equal("Kawa", Towary.Single().Nazwa);
            Assert.Same(Towary.Single(), Dokumenty.Last().Pozycje.Single().Asortyment);
        }

        [Fact]
        public void NumeracjaOryginalnaIPowtorzonyNumer()
        {
            var p = Parametry();
            p.CzyNumeracjaOrg = true;
            Assert.Empty(Sprzedaz(p, Dokument("FS/12", Kawa()), out var numer));
            Assert.Equal("FS/12", numer);

            Assert.Equal(new[] { "Nie można zarezerwować wskazanego numeru dokumentu" }, Sprzedaz(p, Dokument("FS 12/2023", Kawa()), out _));

            p.CzyUnikalneFaktury = true;
            Assert.Equal(new[] { "Dokument już był importowany" }, Sprzedaz(p, Dokument("FS/12", Kawa()), out _));
            Assert.Single(Dokumenty);
        }

        [Fact]
        public void PlatnoscDopasowanaPoNazwieITerminie()
        {
            var p = Parametry();
            p.CzyPlatnoscDopasuj = true;
            var d = Dokument("ZAM/1", Kawa());
            d.FormaPlatnosci = "Czek";
            Assert.Equal(new[] { "Nie znaleziono formy płatności Czek" }, Sprzedaz(p, d, out _));

            d.FormaPlatnosci = "Przelew";
            d.TerminPlatnosci = 14;
            Assert.Empty(Sprzedaz(p, d, out _));
            var platnosci = Dokumenty.Single().Platnosci;
            Assert.True(platnosci.Lista.Single().Odroczona);
            Assert.Equal(new DateTime(2024, 3, 24), platnosci.DomyslnyTerminOdroczonej);
        }

        [Fact]
        public void WalutaDokumentuNieZmieniaInnychWalut()
        {
            var d = Dokument("ZAM/1", Kawa());
            d.Waluta = "EUR";
            Assert.Empty(Sprzedaz(Parametry(), d, out _));

            var waluty = sfera.PodajObiektTypu<IWaluty>().DaneDomyslne;
            Assert.Same(waluty.EUR, Dokumenty.Single().Waluta);
            Assert.Same(waluty.EUR, Towary.Single().WalutaCenyEwidencyjnej);
            Assert.Equal("PLN", waluty.PLN.Symbol);

            d.NumerDokumentu = "H/1";
            Assert.Empty(Zakup(Parametry("FZ"), d, out _));
            Assert.Same(waluty.EUR, Dokumenty.Last().Waluta);
            Assert.Equal("PLN", waluty.PLN.Symbol);
        }

        [Fact]
        public void NieudanyZapisWypisujeBledyObiektuIJegoJednostkiPracy()
        {
            var p = Parametry("FZ");
            p.DodawanieK = false;
            var d = Dokument("H/1", new SubPozycja { Lp = 1, KodTowaru = "", Jednostka = "szt.", Ilosc = 1, StawkaVAT = 23 });
            d.Sprzedawca.NIP = "0000000000";

            var bledy = Zakup(p, d, out var numer);

            Assert.Equal("", numer);
            Assert.Equal(new[]
            {
                "Pole jest wymagane.", " na polach:", "DokumentZakupu.Podmiot", "",
                "Pole jest wymagane.", " na polach:", "Asortyment.Symbol, Asortyment.Nazwa", "",
            }, bledy.Skip(bledy.Count - 8));

            var pusty = sfera.PodajObiektTypu<IDokumentyZakupu>().Utworz(sfera.PodajObiektTypu<IKonfiguracje>().DaneDomyslne.FZ);
            Assert.False(pusty.Zapisz());
            Assert.Equal(new[] { "Dokument nie ma pozycji.", " na encjach:DokumentZakupu", "" }, pusty.WypiszBledy().Take(3));
        }
    }
}
