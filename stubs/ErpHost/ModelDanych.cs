// Stand-in for the ERP host's data model (InsERT.Moria.ModelDanych): plain entities with the members this
// project uses, written from its calls. Not the host's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Mox.Validation;

namespace InsERT.Moria.ModelDanych
{
    /// <summary>
    /// A stored entity: its Id is given on the first save; the errors are those of the last save.
    /// </summary>
    public abstract class Encja : ITypedDataErrorInfo
    {
        internal readonly List<IDataError> Bledy = new List<IDataError>();
        internal readonly List<KeyValuePair<IDataError, string>> BledyPol = new List<KeyValuePair<IDataError, string>>();

        public int Id { get; internal set; }
        public IEnumerable<IDataError> Errors => Bledy;
        public IEnumerable<IGrouping<IDataError, string>> MemberErrors => BledyPol.GroupBy(b => b.Key, b => b.Value);

        internal virtual void Sprawdz() { }

        internal void Wymagane(string pole, object wartosc)
        {
            if (wartosc == null || wartosc as string == "")
                BledyPol.Add(new KeyValuePair<IDataError, string>(BladDanych.Wymagane, pole));
        }
    }

    public class Waluta : Encja { public string Symbol { get; set; } }
    public class Magazyn : Encja { public string Symbol { get; set; } }
    public class Konfiguracja : Encja { public string Symbol { get; set; } internal int OstatniNumer; }
    public class TypAdresu : Encja { public string Nazwa { get; set; } }
    public class RodzajKontaktu : Encja { public string Nazwa { get; set; } }
    public class SposobDostawy : Encja { public string Nazwa { get; set; } }
    public class StatusDokumentu : Encja { public string Nazwa { get; set; } }
    public class FormaPlatnosci : Encja { public string Nazwa { get; set; } }

    public class StawkaVat : Encja
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public decimal Stawka { get; set; }
        internal override void Sprawdz() => Wymagane("Symbol", Symbol);
    }

    public class JednostkaMiary : Encja
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        internal override void Sprawdz() => Wymagane("Symbol", Symbol);
    }

    public class KodKreskowy { public string Kod { get; set; } }

    public class JednostkaMiaryAsortymentu
    {
        public JednostkaMiary JednostkaMiary { get; set; }
        public List<KodKreskowy> KodyKreskowe { get; } = new List<KodKreskowy>();
        public KodKreskowy PodstawowyKodKreskowy { get; set; }
    }

    public class Asortyment : Encja
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public StawkaVat StawkaVatSprzedaz { get; set; }
        public Waluta WalutaCenyEwidencyjnej { get; set; }
        public decimal CenaEwidencyjna { get; set; }
        public List<JednostkaMiaryAsortymentu> JednostkiMiar { get; } = new List<JednostkaMiaryAsortymentu>();
        public JednostkaMiaryAsortymentu PodstawowaJednostkaMiaryAsortymentu { get; set; }

        internal override void Sprawdz()
        {
            Wymagane("Symbol", Symbol);
            Wymagane("Nazwa", Nazwa);
        }
    }

    public class AsortymentJednorazowy : Encja
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public StawkaVat StawkaVat { get; set; }
        public JednostkaMiary JednostkaMiary { get; set; }
    }

    public class Osoba { public string Imie { get; set; } public string Nazwisko { get; set; } }
    public class Firma { public string Nazwa { get; set; } }
    public class Sygnatura { public string PelnaSygnatura { get; set; } }
    public class Kontakt { public RodzajKontaktu Rodzaj { get; set; } public string Wartosc { get; set; } public bool Podstawowy { get; set; } }

    public class AdresPodmiotu
    {
        public TypAdresu Typ { get; set; }
        public string Nazwa { get; set; }
        public string Linia1 { get; set; }
        public string Linia2 { get; set; }
        public string Linia3 { get; set; }
        public AdresPodmiotu Aktualny => this;
    }

    /// <summary>
    /// A contractor: a company (Firma set) or a person (Osoba set).
    /// </summary>
    public class Podmiot : Encja
    {
        public Firma Firma { get; set; }
        public Osoba Osoba { get; set; }
        public string NazwaSkrocona { get; set; }
        public Sygnatura Sygnatura { get; } = new Sygnatura();
        public string NIP { get; set; }
        public string Telefon { get; set; }
        public bool MozliwoscNegocjacjiCeny { get; set; }
        public List<Kontakt> Kontakty { get; } = new List<Kontakt>();
        public AdresPodmiotu AdresPodstawowy { get; set; }
        public List<AdresPodmiotu> Adresy { get; } = new List<AdresPodmiotu>();

        internal override void Sprawdz()
        {
            if (Firma != null)
                Wymagane("Firma.Nazwa", Firma.Nazwa);
            else
                Wymagane("Osoba.Nazwisko", Osoba.Nazwisko);
        }
    }

    public enum RodzajOdsetki { Procent }
    public enum MiejsceDostawy { PodanyRecznieAdresDostawy, PodanyRecznieAdresDostawyDlaOdbiorcy }

    public class Cena
    {
        public decimal NettoPrzedRabatem { get; set; }
        public decimal RabatProcent { get; set; }
        public RodzajOdsetki RodzajRabatu { get; set; }
    }

    public class Wartosc
    {
        public decimal NettoPoRabacie { get; set; }
        public decimal VatPoRabacie { get; set; }
        public decimal BruttoPoRabacie { get; set; }
    }

    public class PozycjaDokumentu
    {
        public Asortyment Asortyment { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string KodKreskowy { get; set; }
        public decimal Ilosc { get; set; }
        public JednostkaMiary JednostkaMiary { get; set; }
        public bool CenaRecznieEdytowana { get; set; }
        public Cena Cena { get; } = new Cena();
        public StawkaVat StawkaVat { get; set; }
        public Wartosc Wartosc { get; } = new Wartosc();
    }

    public class Platnosc
    {
        public FormaPlatnosci Forma { get; set; }
        public decimal Kwota { get; set; }
        public bool Odroczona { get; set; }
        public DateTime? Termin { get; set; }
    }

    public class PlatnosciDokumentu
    {
        public List<Platnosc> Lista { get; } = new List<Platnosc>();
        public DateTime? DomyslnyTerminOdroczonej { get; set; }

        public void DodajPlatnoscNatychmiastowa(FormaPlatnosci forma, decimal kwota) => Lista.Add(new Platnosc { Forma = forma, Kwota = kwota });
        public void DodajPlatnoscOdroczona(FormaPlatnosci forma, decimal kwota) => Lista.Add(new Platnosc { Forma = forma, Kwota = kwota, Odroczona = true });
        public void DodajPlatnoscOdroczona(decimal kwota, DateTime termin) => Lista.Add(new Platnosc { Kwota = kwota, Odroczona = true, Termin = termin });
    }

    /// <summary>
    /// What sales and purchase documents share; saving one needs a contractor and at least one item.
    /// </summary>
    public abstract class Dokument : Encja
    {
        internal Konfiguracja Konfiguracja;
        public Sygnatura NumerWewnetrzny { get; } = new Sygnatura();
        public string NumerZewnetrzny { get; set; }
        public string Podtytul { get; set; }
        public string Uwagi { get; set; }
        public string MiejsceWprowadzeniaTekst { get; set; }
        public Waluta Waluta { get; set; }
        public Magazyn Magazyn { get; set; }
        public Podmiot Podmiot { get; set; }
        public StatusDokumentu StatusDokumentu { get; set; }
        public Osoba WystawilaOsoba { get; set; }
        public Guid OperacjePrzeliczaniaPozycji { get; set; }
        public List<PozycjaDokumentu> Pozycje { get; } = new List<PozycjaDokumentu>();
        public Wartosc WartoscDokumentu { get; } = new Wartosc();
        public decimal KwotaDoZaplaty { get; set; }
        public PlatnosciDokumentu Platnosci { get; } = new PlatnosciDokumentu();

        internal override void Sprawdz()
        {
            Wymagane("Podmiot", Podmiot);
            if (Pozycje.Count == 0)
                Bledy.Add(new BladDanych("Dokument nie ma pozycji."));
        }
    }

    public class DokumentSprzedazy : Dokument
    {
        public DateTime DataSprzedazy { get; set; }
        public DateTime DataWprowadzenia { get; set; }
        public Podmiot Odbiorca { get; set; }
        public MiejsceDostawy MiejsceDostawyTyp { get; set; }
        public AdresPodmiotu MiejsceDostawyZewnetrzne { get; set; }
        public SposobDostawy SposobDostawy { get; set; }
    }

    public class DokumentZakupu : Dokument
    {
        public DateTime? DataWydaniaWystawienia { get; set; }
        public Podmiot Dostawca { get; set; }
    }
}
