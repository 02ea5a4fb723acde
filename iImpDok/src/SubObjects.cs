/*
 * Plain data carriers for a document read from an import source: the document with its dates,
 * parties and delivery address, its items, contractor data and the DokumentLiczonyOd choice. No
 * type here checks or computes anything. Only Waluta and Pozycje have defaults; every other member
 * stays null, zero or the first enum value until it is set.
 */
using System;
using System.Collections.Generic;
using enumerators;

namespace SubObjects
{
    /// <summary>
    /// One document to import, as read from the source; a sales document uses Nabywca, Odbiorca and
    /// Dostawa, a purchase document Sprzedawca and Dostawca.
    /// </summary>
    public class SubDokument
    {
        public string NumerDokumentu { get; set; }
        public string NrDokumentuPowiazany { get; set; }
        /// <summary>
        /// Nullable, so a date missing from the source stays null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? Data { get; set; }
        public DateTime? DataWystawienia { get; set; }
        public DateTime? DataZakonczeniaDostawy { get; set; }
        public DateTime? DataPlatnosci { get; set; }
        public string MiejsceWprowadzenia { get; set; }
        public string MiejsceWydania { get; set; }
        public string Waluta { get; set; } = "PLN";
        public string Uwagi { get; set; }
        public SubKontrahent Nabywca { get; set; }
        public SubKontrahent Odbiorca { get; set; }
        public SubKontrahent Sprzedawca { get; set; }
        public SubKontrahent Dostawca { get; set; }
        public SubAdres Dostawa { get; set; }
        public DokumentLiczonyOd LiczonaOd { get; set; }
        public string FormaPlatnosci { get; set; }
        /// <summary>Days from the issue date; 0 means immediate payment.</summary>
        public int TerminPlatnosci { get; set; }
        /// <summary>
        /// Starts as an empty list, so items can be added to a new document straight away.
        /// </summary>
        public List<SubPozycja> Pozycje { get; set; } = new List<SubPozycja>();
    }

    public class SubPozycja
    {
        public int Lp { get; set; }
        public string KodTowaru { get; set; }
        public string Nazwa { get; set; }
        public string KodKreskowy { get; set; }
        public string Jednostka { get; set; }
        public decimal Ilosc { get; set; }
        public decimal CenaNettoPrzedRabatem { get; set; }
        /// <summary>
        /// The import example uses 10 with price 90 and quantity 2: 2 × 90 × 0.9 = 162, and 23% of
        /// 162 is the 37.26 it gives as VAT, so 10 reads as a percentage.
        /// </summary>
        public decimal RabatProcent { get; set; }
        /// <summary>A whole percentage, such as 23.</summary>
        public int StawkaVAT { get; set; }
        /// <summary>
        /// An amount, not a rate: in the example, 10 × 60 = 600 net at 23% gives 138.
        /// </summary>
        public decimal WartoscPozycjiVAT { get; set; }
    }

    public class SubKontrahent
    {
        public string Symbol { get; set; }
        public string NIP { get; set; }
        public string Nazwa { get; set; }
        public string Ulica { get; set; }
        public string KodPocztowy { get; set; }
        public string Miejscowosc { get; set; }
        public string Telefon { get; set; }
        public string OsobaKontaktowa { get; set; }
    }

    public class SubAdres
    {
        public string Nazwa { get; set; }
        public string Ulica { get; set; }
        public string KodPocztowy { get; set; }
        public string Miasto { get; set; }
    }
}

namespace enumerators
{
    public enum DokumentLiczonyOd { Netto, Brutto }
}
