/*
 * Runs two imports through a new Uchwyt and prints, for each, the number handed back and the error
 * messages. The handle goes into the static NexoHelperClass.Sfera first. One ParametryImportu
 * object serves both calls, so TypDokumentu is set on it right before each save. The purchase
 * carries its supplier in Sprzedawca and the sale its buyer in Nabywca.
 */
using System;
using System.Collections.Generic;
using i_ImpDok;
using InsERT.Moria.Sfera;
using NexoHelperClass.Core;
using SubObjects;

namespace Przyklad
{
    /// <summary>
    /// Imports one purchase and one sales document into the stand-in host and prints what came back.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // The contractor and product searches of NexoHelperClass read this static handle, so
            // it must be set before they run.
            NexoHelperClass.Core.NexoHelperClass.Sfera = new Uchwyt();
            var parametry = new ParametryImportu
            {
                SzukanieKlienta = NexoRozpoznajKontrahentaPo.NIP,
                DodawanieK = true,
                SzukanieProduktu = NexoRozpoznajTowarPo.Symbolu,
                DodawanieP = true,
                Magazyn = "MAG",
                CzyDataOrg = true,
            };
            var hurtownia = new SubKontrahent { NIP = "5260001111", Nazwa = "Hurtownia Kawy", Ulica = "Portowa 1", KodPocztowy = "80-001", Miejscowosc = "Gdańsk" };
            var klient = new SubKontrahent { NIP = "6750002222", Nazwa = "Kawiarnia Rynek", Ulica = "Rynek 5", KodPocztowy = "31-001", Miejscowosc = "Kraków", Telefon = "123456789" };

            parametry.TypDokumentu = "FZ";
            // Each VAT value is 23% of net: 10 × 60 = 600 gives 138, and 5 × 8 = 40 gives 9.2.
            var zakup = new SubDokument
            {
                NumerDokumentu = "H/2024/17", DataWystawienia = new DateTime(2024, 3, 1), Sprzedawca = hurtownia,
                Pozycje = new List<SubPozycja>
                {
                    new SubPozycja { Lp = 1, KodTowaru = "KAWA-1KG", Nazwa = "Kawa ziarnista 1 kg", Jednostka = "szt.", Ilosc = 10, CenaNettoPrzedRabatem = 60m, StawkaVAT = 23, WartoscPozycjiVAT = 138m },
                    new SubPozycja { Lp = 2, KodTowaru = "FILTRY", Nazwa = "Filtry papierowe", Jednostka = "szt.", Ilosc = 5, CenaNettoPrzedRabatem = 8m, StawkaVAT = 23, WartoscPozycjiVAT = 9.2m },
                },
            };
            Wypisz("Zakup", new Nexo().ZapiszDokumentZakupuWNexo(new[] { zakup }, parametry, out var numerZakupu), numerZakupu);

            parametry.TypDokumentu = "FS";
            // 2 × 90 less 10% is 162, and 162 × 0.23 = 37.26; the mug's 25 × 0.23 = 5.75. KAWA-1KG
            // also appears on the purchase, so with matching by symbol both items look for the
            // same product Symbol in the one shared handle.
            var sprzedaz = new SubDokument
            {
                NumerDokumentu = "ZAM/9", NrDokumentuPowiazany = "ZAM/9", DataWystawienia = new DateTime(2024, 3, 4), Nabywca = klient,
                Pozycje = new List<SubPozycja>
                {
                    new SubPozycja { Lp = 1, KodTowaru = "KAWA-1KG", Nazwa = "Kawa ziarnista 1 kg", Jednostka = "szt.", Ilosc = 2, CenaNettoPrzedRabatem = 90m, RabatProcent = 10, StawkaVAT = 23, WartoscPozycjiVAT = 37.26m },
                    new SubPozycja { Lp = 2, KodTowaru = "KUBEK", Nazwa = "Kubek", Jednostka = "szt.", Ilosc = 1, CenaNettoPrzedRabatem = 25m, StawkaVAT = 23, WartoscPozycjiVAT = 5.75m },
                },
            };
            Wypisz("Sprzedaż", new Nexo().ZapiszDokumentSprzedazyWNexo(new[] { sprzedaz }, parametry, out var numerSprzedazy), numerSprzedazy);
        }

        /// <summary>
        /// bledy must not be null; each message is printed on its own line, indented two spaces
        /// under the summary.
        /// </summary>
        private static void Wypisz(string rodzaj, List<string> bledy, string numer)
        {
            Console.WriteLine($"{rodzaj}: numer {numer}, błędów: {bledy.Count}");
            bledy.ForEach(b => Console.WriteLine("  " + b));
        }
    }
}
