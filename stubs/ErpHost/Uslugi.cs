// Stand-in for the ERP host's handle and services (InsERT.Moria.*): one in-memory company with its
// default data, written from this project's calls. Not the host's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Dokumenty;
using InsERT.Moria.Dokumenty.Logistyka;
using InsERT.Moria.Kasa;
using InsERT.Moria.Klienci;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.ModelOrganizacyjny;
using InsERT.Moria.Sfera;
using InsERT.Moria.Slowniki;
using InsERT.Moria.Waluty;
using InsERT.Mox.BusinessObjects;
using InsERT.Mox.ObiektyBiznesowe;

namespace InsERT.Moria.Sfera
{
    /// <summary>
    /// A handle over an empty company holding only the default data; every service works on its data.
    /// </summary>
    public class Uchwyt
    {
        internal readonly List<Encja> Encje = new List<Encja>();
        internal readonly UnitOfWork JednostkaPracy = new UnitOfWork();
        private readonly List<object> uslugi;

        public Uchwyt()
        {
            uslugi = new List<object>
            {
                new Asortymenty.Asortymenty(this), new AsortymentyJednorazowe(this), new StawkiVat(this), new JednostkiMiar(this),
                new Waluty.Waluty(this), new Podmioty(this), new TypyAdresu(this), new RodzajeKontaktu(this),
                new SposobyDostaw(this), new StatusyDokumentow(this), new FormyPlatnosci(this), new Magazyny(this),
                new Konfiguracje(this), new Dokumenty.Dokumenty(this), new DokumentySprzedazy(this), new DokumentyZakupu(this),
            };
        }

        public T PodajObiektTypu<T>() => uslugi.OfType<T>().Single();

        internal void Zachowaj(Encja encja)
        {
            if (encja.Id != 0)
                return;
            encja.Id = Encje.Count + 1;
            Encje.Add(encja);
        }
    }

    public class ZbiorDanych<T>
    {
        private readonly Uchwyt uchwyt;
        internal ZbiorDanych(Uchwyt uchwyt) { this.uchwyt = uchwyt; }
        public IEnumerable<T> Wszystkie() => uchwyt.Encje.OfType<T>();
    }

    /// <summary>
    /// A service over one kind of entity; its default data (every property of TD) is stored when the handle starts.
    /// </summary>
    public abstract class Usluga<T, TD> where T : Encja, new() where TD : new()
    {
        protected readonly Uchwyt Uchwyt;

        protected Usluga(Uchwyt uchwyt)
        {
            Uchwyt = uchwyt;
            Dane = new ZbiorDanych<T>(uchwyt);
            foreach (var p in typeof(TD).GetProperties())
                uchwyt.Zachowaj((Encja)p.GetValue(DaneDomyslne));
        }

        public ZbiorDanych<T> Dane { get; }
        public TD DaneDomyslne { get; } = new TD();
        public IObiektBiznesowy<T> Utworz() => new ObiektBiznesowy<T>(Uchwyt, new T());
    }
}

namespace InsERT.Moria.Asortymenty
{
    public interface IAsortyment : IObiektBiznesowy<Asortyment>
    {
        JednostkiMiaryAsortymentu JednostkiMiary { get; }
    }

    public interface IAsortymenty
    {
        ZbiorDanych<Asortyment> Dane { get; }
        IAsortyment Utworz();
        IAsortyment Znajdz(Asortyment asortyment);
    }

    public class JednostkiMiaryAsortymentu
    {
        private readonly Asortyment asortyment;
        internal JednostkiMiaryAsortymentu(Asortyment asortyment) { this.asortyment = asortyment; }

        public JednostkaMiaryAsortymentu DodajPodstawowaJednostkeMiary(JednostkaMiary jednostka)
        {
            asortyment.PodstawowaJednostkaMiaryAsortymentu = DodajJednostkeMiary(jednostka, null);
            return asortyment.PodstawowaJednostkaMiaryAsortymentu;
        }

        public JednostkaMiaryAsortymentu DodajJednostkeMiary(JednostkaMiary jednostka, JednostkaMiaryAsortymentu podstawowa)
        {
            var nowa = new JednostkaMiaryAsortymentu { JednostkaMiary = jednostka };
            asortyment.JednostkiMiar.Add(nowa);
            return nowa;
        }
    }

    internal class Towar : ObiektBiznesowy<Asortyment>, IAsortyment
    {
        public Towar(Uchwyt uchwyt, Asortyment dane) : base(uchwyt, dane) { JednostkiMiary = new JednostkiMiaryAsortymentu(dane); }
        public JednostkiMiaryAsortymentu JednostkiMiary { get; }
    }

    internal class Asortymenty : Usluga<Asortyment, object>, IAsortymenty
    {
        public Asortymenty(Uchwyt uchwyt) : base(uchwyt) { }
        public new IAsortyment Utworz() => new Towar(Uchwyt, new Asortyment());
        public IAsortyment Znajdz(Asortyment asortyment) => new Towar(Uchwyt, asortyment);
    }

    public interface IAsortymentJednorazowy : IObiektBiznesowy<AsortymentJednorazowy>
    {
        void UstawJednostkeMiary(JednostkaMiary jednostka);
    }

    public interface IAsortymentyJednorazowe
    {
        IAsortymentJednorazowy Utworz();
    }

    internal class AsortymentyJednorazowe : Usluga<AsortymentJednorazowy, object>, IAsortymentyJednorazowe
    {
        public AsortymentyJednorazowe(Uchwyt uchwyt) : base(uchwyt) { }
        public new IAsortymentJednorazowy Utworz() => new TowarJednorazowy(Uchwyt);

        private class TowarJednorazowy : ObiektBiznesowy<AsortymentJednorazowy>, IAsortymentJednorazowy
        {
            public TowarJednorazowy(Uchwyt uchwyt) : base(uchwyt, new AsortymentJednorazowy()) { }
            public void UstawJednostkeMiary(JednostkaMiary jednostka) => Dane.JednostkaMiary = jednostka;
        }
    }
}

namespace InsERT.Moria.Slowniki
{
    public class StawkiVatDomyslne
    {
        public StawkaVat Stawka23 { get; } = new StawkaVat { Symbol = "23", Nazwa = "23%", Stawka = 0.23m };
        public StawkaVat Stawka8 { get; } = new StawkaVat { Symbol = "8", Nazwa = "8%", Stawka = 0.08m };
        public StawkaVat Stawka5 { get; } = new StawkaVat { Symbol = "5", Nazwa = "5%", Stawka = 0.05m };
        public StawkaVat Stawka0 { get; } = new StawkaVat { Symbol = "0", Nazwa = "0%", Stawka = 0m };
    }

    public interface IStawkiVat
    {
        ZbiorDanych<StawkaVat> Dane { get; }
        StawkiVatDomyslne DaneDomyslne { get; }
        IObiektBiznesowy<StawkaVat> Utworz();
    }

    internal class StawkiVat : Usluga<StawkaVat, StawkiVatDomyslne>, IStawkiVat { public StawkiVat(Uchwyt uchwyt) : base(uchwyt) { } }

    public class JednostkiMiarDomyslne
    {
        public JednostkaMiary Sztuka { get; } = new JednostkaMiary { Symbol = "szt.", Nazwa = "sztuka" };
        public JednostkaMiary Kilogram { get; } = new JednostkaMiary { Symbol = "kg", Nazwa = "kilogram" };
    }

    public interface IJednostkiMiar
    {
        ZbiorDanych<JednostkaMiary> Dane { get; }
        IObiektBiznesowy<JednostkaMiary> Utworz();
    }

    internal class JednostkiMiar : Usluga<JednostkaMiary, JednostkiMiarDomyslne>, IJednostkiMiar { public JednostkiMiar(Uchwyt uchwyt) : base(uchwyt) { } }

    public interface ITypyAdresowDaneDomyslne
    {
        TypAdresu Glowny { get; }
        TypAdresu DoWysylki { get; }
    }

    public class TypyAdresowDaneDomyslne : ITypyAdresowDaneDomyslne
    {
        public TypAdresu Glowny { get; } = new TypAdresu { Nazwa = "Główny" };
        public TypAdresu DoWysylki { get; } = new TypAdresu { Nazwa = "Do wysyłki" };
    }

    public interface ITypyAdresu
    {
        TypyAdresowDaneDomyslne DaneDomyslne { get; }
    }

    public class TypyAdresu : Usluga<TypAdresu, TypyAdresowDaneDomyslne>, ITypyAdresu { internal TypyAdresu(Uchwyt uchwyt) : base(uchwyt) { } }

    public class RodzajeKontaktuDomyslne { public RodzajKontaktu Telefon { get; } = new RodzajKontaktu { Nazwa = "Telefon" }; }
    public interface IRodzajeKontaktu { RodzajeKontaktuDomyslne DaneDomyslne { get; } }
    internal class RodzajeKontaktu : Usluga<RodzajKontaktu, RodzajeKontaktuDomyslne>, IRodzajeKontaktu { public RodzajeKontaktu(Uchwyt uchwyt) : base(uchwyt) { } }

    public class SposobyDostawDomyslne { public SposobDostawy Kurier { get; } = new SposobDostawy { Nazwa = "Kurier" }; }
    public interface ISposobyDostaw { SposobyDostawDomyslne DaneDomyslne { get; } }
    internal class SposobyDostaw : Usluga<SposobDostawy, SposobyDostawDomyslne>, ISposobyDostaw { public SposobyDostaw(Uchwyt uchwyt) : base(uchwyt) { } }

    public class StatusyDokumentowDomyslne
    {
        public StatusDokumentu Sprzedaz_WydanoWykonano { get; } = new StatusDokumentu { Nazwa = "Wydano/wykonano" };
        public StatusDokumentu Sprzedaz_OdlozoneWykonanie { get; } = new StatusDokumentu { Nazwa = "Odłożone wykonanie" };
        public StatusDokumentu Zakup_PrzyjetoOdebrano { get; } = new StatusDokumentu { Nazwa = "Przyjęto/odebrano" };
        public StatusDokumentu Zakup_OdlozoneOdebranie { get; } = new StatusDokumentu { Nazwa = "Odłożone odebranie" };
    }

    public interface IStatusyDokumentow { StatusyDokumentowDomyslne DaneDomyslne { get; } }
    internal class StatusyDokumentow : Usluga<StatusDokumentu, StatusyDokumentowDomyslne>, IStatusyDokumentow { public StatusyDokumentow(Uchwyt uchwyt) : base(uchwyt) { } }
}

namespace InsERT.Moria.Waluty
{
    public class WalutyDomyslne
    {
        public Waluta PLN { get; } = new Waluta { Symbol = "PLN" };
        public Waluta EUR { get; } = new Waluta { Symbol = "EUR" };
        public Waluta USD { get; } = new Waluta { Symbol = "USD" };
    }

    public interface IWaluty { WalutyDomyslne DaneDomyslne { get; } }
    internal class Waluty : Usluga<Waluta, WalutyDomyslne>, IWaluty { public Waluty(Uchwyt uchwyt) : base(uchwyt) { } }
}

namespace InsERT.Moria.Klienci
{
    public interface IPodmiot : IObiektBiznesowy<Podmiot>
    {
        AdresPodmiotu DodajAdres(TypAdresu typ);
    }

    public interface IPodmioty
    {
        ZbiorDanych<Podmiot> Dane { get; }
        IPodmiot UtworzFirme();
        IPodmiot UtworzOsobe();
        IPodmiot Znajdz(Podmiot podmiot);
    }

    internal class Podmioty : Usluga<Podmiot, object>, IPodmioty
    {
        public Podmioty(Uchwyt uchwyt) : base(uchwyt) { }
        public IPodmiot UtworzFirme() => new Kontrahent(Uchwyt, new Podmiot { Firma = new Firma() });
        public IPodmiot UtworzOsobe() => new Kontrahent(Uchwyt, new Podmiot { Osoba = new Osoba() });
        public IPodmiot Znajdz(Podmiot podmiot) => new Kontrahent(Uchwyt, podmiot);

        private class Kontrahent : ObiektBiznesowy<Podmiot>, IPodmiot
        {
            public Kontrahent(Uchwyt uchwyt, Podmiot dane) : base(uchwyt, dane) { }

            /// <summary>
            /// An address of the main type becomes the primary one; every address is in Adresy.
            /// </summary>
            public AdresPodmiotu DodajAdres(TypAdresu typ)
            {
                var adres = new AdresPodmiotu { Typ = typ };
                Dane.Adresy.Add(adres);
                if (typ == Uchwyt.PodajObiektTypu<ITypyAdresu>().DaneDomyslne.Glowny)
                    Dane.AdresPodstawowy = adres;
                return adres;
            }
        }
    }
}

namespace InsERT.Moria.Kasa
{
    public class FormyPlatnosciDomyslne
    {
        public FormaPlatnosci GotowkaPLN { get; } = new FormaPlatnosci { Nazwa = "Gotówka" };
        public FormaPlatnosci Przelew { get; } = new FormaPlatnosci { Nazwa = "Przelew" };
        public FormaPlatnosci Karta { get; } = new FormaPlatnosci { Nazwa = "Karta płatnicza" };
    }

    public interface IFormyPlatnosci
    {
        ZbiorDanych<FormaPlatnosci> Dane { get; }
        FormyPlatnosciDomyslne DaneDomyslne { get; }
    }

    internal class FormyPlatnosci : Usluga<FormaPlatnosci, FormyPlatnosciDomyslne>, IFormyPlatnosci { public FormyPlatnosci(Uchwyt uchwyt) : base(uchwyt) { } }
}

namespace InsERT.Moria.ModelOrganizacyjny
{
    public class MagazynyDomyslne { public Magazyn Glowny { get; } = new Magazyn { Symbol = "MAG" }; }
    public interface IMagazyny { ZbiorDanych<Magazyn> Dane { get; } }
    internal class Magazyny : Usluga<Magazyn, MagazynyDomyslne>, IMagazyny { public Magazyny(Uchwyt uchwyt) : base(uchwyt) { } }

    /// <summary>
    /// One configuration per document kind; its symbol starts the documents' numbers.
    /// </summary>
    public class KonfiguracjeDomyslne
    {
        public Konfiguracja FS { get; } = new Konfiguracja { Symbol = "FS" };
        public Konfiguracja PA { get; } = new Konfiguracja { Symbol = "PA" };
        public Konfiguracja FZ { get; } = new Konfiguracja { Symbol = "FZ" };
    }

    public interface IKonfiguracje { KonfiguracjeDomyslne DaneDomyslne { get; } }
    internal class Konfiguracje : Usluga<Konfiguracja, KonfiguracjeDomyslne>, IKonfiguracje { public Konfiguracje(Uchwyt uchwyt) : base(uchwyt) { } }
}

namespace InsERT.Moria.Dokumenty
{
    public interface IDokumenty { ZbiorDanych<Dokument> Dane { get; } }

    internal class Dokumenty : IDokumenty
    {
        public Dokumenty(Uchwyt uchwyt) { Dane = new ZbiorDanych<Dokument>(uchwyt); }
        public ZbiorDanych<Dokument> Dane { get; }
    }
}

namespace InsERT.Moria.Dokumenty.Logistyka
{
    public class PozycjeDokumentu
    {
        private readonly Dokument dokument;
        internal PozycjeDokumentu(Dokument dokument) { this.dokument = dokument; }

        public PozycjaDokumentu Dodaj(Asortyment asortyment, decimal ilosc, JednostkaMiaryAsortymentu jednostka)
        {
            var pozycja = Dodaj(asortyment.Symbol, asortyment.Nazwa, ilosc, jednostka?.JednostkaMiary, 0, null);
            pozycja.Asortyment = asortyment;
            pozycja.StawkaVat = asortyment.StawkaVatSprzedaz;
            pozycja.Cena.NettoPrzedRabatem = asortyment.CenaEwidencyjna;
            return pozycja;
        }

        public PozycjaDokumentu Dodaj(string symbol, string nazwa, decimal ilosc, JednostkaMiary jednostka, int rodzaj, string kodKreskowy)
        {
            var pozycja = new PozycjaDokumentu { Symbol = symbol, Nazwa = nazwa, Ilosc = ilosc, JednostkaMiary = jednostka, KodKreskowy = kodKreskowy };
            dokument.Pozycje.Add(pozycja);
            return pozycja;
        }
    }

    public interface IDokument<T> : IObiektBiznesowy<T> where T : Dokument
    {
        Dokument Dokument { get; }
        PozycjeDokumentu Pozycje { get; }
        PlatnosciDokumentu Platnosci { get; }
        Dokument Przelicz();
        void ZarezerwujNumer(int numer);
        void PodajPodgladNumeru();
    }

    public interface IDokumentSprzedazy : IDokument<DokumentSprzedazy> { }
    public interface IDokumentZakupu : IDokument<DokumentZakupu> { }
    public interface IDokumentySprzedazy { IDokumentSprzedazy Utworz(Konfiguracja konfiguracja); }
    public interface IDokumentyZakupu { IDokumentZakupu Utworz(Konfiguracja konfiguracja); }

    /// <summary>
    /// A document being edited: items, payments, totals and the number from its configuration.
    /// </summary>
    internal class ObiektDokumentu<T> : ObiektBiznesowy<T>, IDokument<T> where T : Dokument
    {
        private int? rezerwacja;

        public ObiektDokumentu(Uchwyt uchwyt, T dane, Konfiguracja konfiguracja) : base(uchwyt, dane)
        {
            dane.Konfiguracja = konfiguracja;
            dane.Waluta = uchwyt.PodajObiektTypu<IWaluty>().DaneDomyslne.PLN;
            Pozycje = new PozycjeDokumentu(dane);
        }

        public Dokument Dokument => Dane;
        public PozycjeDokumentu Pozycje { get; }
        public PlatnosciDokumentu Platnosci => Dane.Platnosci;

        /// <summary>
        /// Net after discount = price × (1 − discount) × quantity; an item whose price was edited by hand
        /// keeps the VAT set on it, any other gets net × rate.
        /// </summary>
        public Dokument Przelicz()
        {
            foreach (var p in Dane.Pozycje)
            {
                p.Wartosc.NettoPoRabacie = Math.Round(p.Cena.NettoPrzedRabatem * (1 - p.Cena.RabatProcent) * p.Ilosc, 2);
                if (!p.CenaRecznieEdytowana)
                    p.Wartosc.VatPoRabacie = Math.Round(p.Wartosc.NettoPoRabacie * (p.StawkaVat?.Stawka ?? 0), 2);
                p.Wartosc.BruttoPoRabacie = p.Wartosc.NettoPoRabacie + p.Wartosc.VatPoRabacie;
            }
            Dane.WartoscDokumentu.NettoPoRabacie = Dane.Pozycje.Sum(p => p.Wartosc.NettoPoRabacie);
            Dane.WartoscDokumentu.VatPoRabacie = Dane.Pozycje.Sum(p => p.Wartosc.VatPoRabacie);
            Dane.WartoscDokumentu.BruttoPoRabacie = Dane.Pozycje.Sum(p => p.Wartosc.BruttoPoRabacie);
            Dane.KwotaDoZaplaty = Dane.WartoscDokumentu.BruttoPoRabacie;
            return Dane;
        }

        public void ZarezerwujNumer(int numer) => rezerwacja = numer;

        public void PodajPodgladNumeru() => Dane.NumerWewnetrzny.PelnaSygnatura = Dane.Konfiguracja.Symbol + "/" + (rezerwacja ?? Dane.Konfiguracja.OstatniNumer + 1);

        /// <summary>
        /// A document without a number gets the next one of its configuration; a number set before is kept.
        /// </summary>
        public override bool Zapisz()
        {
            if (!base.Zapisz())
                return false;
            if (string.IsNullOrEmpty(Dane.NumerWewnetrzny.PelnaSygnatura))
                PodajPodgladNumeru();
            Dane.Konfiguracja.OstatniNumer = Math.Max(Dane.Konfiguracja.OstatniNumer, rezerwacja ?? Dane.Konfiguracja.OstatniNumer + 1);
            return true;
        }
    }

    internal class DokumentySprzedazy : IDokumentySprzedazy
    {
        private readonly Uchwyt uchwyt;
        public DokumentySprzedazy(Uchwyt uchwyt) { this.uchwyt = uchwyt; }
        public IDokumentSprzedazy Utworz(Konfiguracja konfiguracja) => new Obiekt(uchwyt, konfiguracja);

        private class Obiekt : ObiektDokumentu<DokumentSprzedazy>, IDokumentSprzedazy
        {
            public Obiekt(Uchwyt uchwyt, Konfiguracja konfiguracja) : base(uchwyt, new DokumentSprzedazy(), konfiguracja) { }
        }
    }

    internal class DokumentyZakupu : IDokumentyZakupu
    {
        private readonly Uchwyt uchwyt;
        public DokumentyZakupu(Uchwyt uchwyt) { this.uchwyt = uchwyt; }
        public IDokumentZakupu Utworz(Konfiguracja konfiguracja) => new Obiekt(uchwyt, konfiguracja);

        private class Obiekt : ObiektDokumentu<DokumentZakupu>, IDokumentZakupu
        {
            public Obiekt(Uchwyt uchwyt, Konfiguracja konfiguracja) : base(uchwyt, new DokumentZakupu(), konfiguracja) { }
        }
    }
}
