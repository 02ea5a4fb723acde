/*
 * Imports sales and purchase documents described by SubDokument objects into Nexo through the
 * Sfera handle, creating or updating goods, units of measure, VAT rates and contractors as
 * ParametryImportu allows. The two public Zapisz methods drive the work: for each document they
 * pick a configuration, fill the header, resolve parties with Daj_Kontrahenta, add each position
 * through DodajPozycjeDS or DodajPozycjeDZ, recalculate, add payments and save. Helpers report
 * failed saves by appending their error texts to the shared BledyBraki list. The public methods
 * move those texts into their result list after each position and clear it, and an exception
 * inside one document becomes a message while the loop goes on to the next document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.Sfera;
using SubObjects;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Slowniki;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Klienci;
using InsERT.Moria.Dokumenty;
using InsERT.Moria.Dokumenty.Logistyka;
using InsERT.Moria.Kasa;
using InsERT.Moria.ModelOrganizacyjny;
using InsERT.Moria.Waluty;
using enumerators;
using NexoHelperClass.Core;

namespace i_ImpDok
{
    /// <summary>
    /// Holds the Sfera handle and the per-position message buffer used by every import step; each
    /// public call starts its own result list, so one instance can run several imports.
    /// </summary>
    public class Nexo
    {
        private IRaportBledu RaportBledu;
        /// <summary>
        /// The handle is read from the helper's static property when the instance is constructed,
        /// and every call on this object uses that same handle.
        /// </summary>
        private Uchwyt sfera = NexoHelperClass.Core.NexoHelperClass.Sfera;
        /// <summary>
        /// Scratch list of error and shortage messages shared by all helper methods. The helpers
        /// never reset it, so the public import methods copy it out and clear it after each
        /// position. Messages added before the position loop, for example by Daj_Kontrahenta,
        /// therefore appear under the first processed position's heading.
        /// </summary>
        private List<string> BledyBraki = new List<string>();
        public Nexo(IRaportBledu _Bledy = null)
        {
            RaportBledu = _Bledy;
        }
        #region Asortyment
        /// <summary>
        /// Searches for goods with the configured search mode. A found item gets its symbol and
        /// name replaced from the position when AktualizacjaP is set; otherwise a new item is
        /// created with the given currency. A failed update returns null, and that null is passed
        /// back unchanged.
        /// </summary>
        private Asortyment Daj_Asortyment(SubPozycja pd, ParametryImportu par, String waluta)
        {
            Asortyment asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(pd, par.SzukanieProduktu);
            if (asortyment != null)
            {
                if (par.AktualizacjaP) asortyment = Asortyment_Aktualizuj(asortyment, pd);
                return asortyment;
            }
            else
            {
                return Asortyment_Tworz(pd, par, waluta);
            }
        }

        /// <summary>
        /// Reopens the stored item for editing, overwrites only symbol and name with the position's
        /// code and name, and saves. On failure the errors go to BledyBraki and null is returned,
        /// which makes the position methods fall back to a free-text position.
        /// </summary>
        private Asortyment Asortyment_Aktualizuj(Asortyment asortyment, SubPozycja poz)
        {
            IAsortymenty asortymenty = sfera.PodajObiektTypu<IAsortymenty>();
            var towar = asortymenty.Znajdz(asortyment);
            towar.Dane.Symbol = poz.KodTowaru;
            towar.Dane.Nazwa = poz.Nazwa;
            if (!towar.Zapisz())
            {
                BledyBraki.AddRange(towar.WypiszBledy());
                return null;
            }
            else
                return towar.Dane;
        }
        #region Asortyment_Tworz
        /// <summary>
        /// Builds a new item from a position. It resolves or creates the sales VAT rate, sets
        /// symbol and name (the name falls back to the code), adds the basic unit with an optional
        /// barcode, and sets the register price from the net price before discount. After saving it
        /// searches again through the helper instead of returning the edited object, so the result
        /// depends on that search, not on the save result.
        /// </summary>
        private Asortyment Asortyment_Tworz(SubPozycja pd, ParametryImportu par, String waluta, bool bCzyUsluga = false)
        {
            StawkaVat stawkaVat;
            IAsortymenty asortymenty = sfera.PodajObiektTypu<IAsortymenty>();
            IStawkiVat stawkiVAT = sfera.PodajObiektTypu<IStawkiVat>();
            var nowyTowar = asortymenty.Utworz();
            {
                // Rates are stored as fractions, so a position rate of 23 is matched against 0.23.
                // SingleOrDefault throws if two rates share that value, and the exception reaches
                // the caller's catch.
                var stawkaVAT_z_pozycji_dokumentu = stawkiVAT.Dane.Wszystkie().SingleOrDefault(z => z.Stawka == (decimal)pd.StawkaVAT / 100);
                if (stawkaVAT_z_pozycji_dokumentu != null)
                    stawkaVat = stawkaVAT_z_pozycji_dokumentu;
                else
                {
                    // No rate with that value exists, so one is created with symbol and name equal
                    // to the percent text. Its data object is used for the item even if saving
                    // fails, and in that case the errors are logged.
                    var nowaStawkaVat = stawkiVAT.Utworz();
                    nowaStawkaVat.Dane.Symbol = pd.StawkaVAT.ToString();
                    nowaStawkaVat.Dane.Stawka = (decimal)pd.StawkaVAT / 100;
                    nowaStawkaVat.Dane.Nazwa = pd.StawkaVAT.ToString();
                    if (!nowaStawkaVat.Zapisz()) BledyBraki.AddRange(nowaStawkaVat.WypiszBledy());
                    stawkaVat = nowaStawkaVat.Dane;
                }
                nowyTowar.Dane.Symbol = pd.KodTowaru;
                nowyTowar.Dane.Nazwa = pd.Nazwa ?? pd.KodTowaru;
                nowyTowar.Dane.StawkaVatSprzedaz = stawkaVat;
                // The basic unit is resolved by symbol and created if missing; the barcode below
                // is attached to this unit and also made its primary barcode.
                var jednostkaMiaryAsortymentu = nowyTowar.JednostkiMiary.DodajPodstawowaJednostkeMiary(JednostkaMiary_Daj(pd.Jednostka));
                if (!String.IsNullOrEmpty(pd.KodKreskowy))
                {
                    var kodKreskowy = new InsERT.Moria.ModelDanych.KodKreskowy { Kod = pd.KodKreskowy };
                    jednostkaMiaryAsortymentu.KodyKreskowe.Add(kodKreskowy);
                    jednostkaMiaryAsortymentu.PodstawowyKodKreskowy = kodKreskowy;
                }

                // Waluta_Szukaj resolves the symbol by reflection over the default currencies, so
                // the currency symbol passed in, here the document's own currency, must name one
                // of those properties.
                nowyTowar.Dane.WalutaCenyEwidencyjnej = Waluta_Szukaj(waluta);
                nowyTowar.Dane.CenaEwidencyjna = Convert.ToDecimal(pd.CenaNettoPrzedRabatem);
                if (!nowyTowar.Zapisz())
                {
                    BledyBraki.AddRange(nowyTowar.WypiszBledy());
                }
                // The item is looked up again with the same search mode that failed to find it
                // before, so a saved item is expected to match now.
                return NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(pd, par.SzukanieProduktu);
            }
        }

        #region AsortymentJednorazowy_Tworz
        /// <summary>
        /// Nowy Asortyment jednorazowy czyli dodanie towaru bez historii.
        /// </summary>
        /// <param name="pd">Pozycja Dokumentu</param>
        /// <param name="par">Parametry Importu</param>
        private IAsortymentJednorazowy AsortymentJednorazowy_Tworz(SubPozycja pd, ParametryImportu par)
        {
            // Single-use goods are saved without stock history. Unlike Asortyment_Tworz, the VAT
            // rate comes from a named default rate via StawkiVAT_Szukaj, so an unknown rate throws
            // instead of being created.
            IAsortymentyJednorazowe asortymentyJednorazowe = sfera.PodajObiektTypu<IAsortymentyJednorazowe>();
            IAsortymentJednorazowy nowyTowar = null;
            using(var towar = asortymentyJednorazowe.Utworz())
            {
                towar.Dane.Symbol = pd.KodTowaru;
                towar.Dane.Nazwa = pd.Nazwa ?? pd.KodTowaru;
                towar.Dane.StawkaVat = StawkiVAT_Szukaj(pd.StawkaVAT.ToString());
                towar.UstawJednostkeMiary(JednostkaMiary_Daj(pd.Jednostka));
                // On a failed save the errors are logged and null is returned; only a successfully
                // saved object is handed back.
                if (!towar.Zapisz())
                {
                    BledyBraki.AddRange(towar.WypiszBledy());
                }
                else
                    nowyTowar = towar;
            }
            return nowyTowar;
        }
        #endregion

        #endregion

        #region JednostkaMiary_Daj,Tworz
        /// <summary>
        /// Returns the unit whose symbol matches exactly (case-sensitive) and creates it when
        /// absent; two units with the same symbol make SingleOrDefault throw.
        /// </summary>
        private JednostkaMiary JednostkaMiary_Daj(string symbol)

        {
            var jednostkiMiar = sfera.PodajObiektTypu<IJednostkiMiar>();
            var jm = jednostkiMiar.Dane.Wszystkie().SingleOrDefault(x => x.Symbol == symbol);
            if (jm == null)
                jm = JednostkaMiary_Tworz(symbol);
            return jm;
        }
        /// <summary>
        /// Creates a unit whose name equals its symbol. Instead of inspecting the save result, the
        /// unit is read back by symbol, so a failed save yields null.
        /// </summary>
        private JednostkaMiary JednostkaMiary_Tworz(string symbol)
        {
            var jednostkiMiar = sfera.PodajObiektTypu<IJednostkiMiar>();
            var nowaJM = jednostkiMiar.Utworz();
            nowaJM.Dane.Symbol = symbol;
            nowaJM.Dane.Nazwa = symbol;
            nowaJM.Zapisz();
            return jednostkiMiar.Dane.Wszystkie().SingleOrDefault(x => x.Symbol == symbol);
        }
        #endregion

        /// <summary>
        /// Finds the default currency whose property name, upper-cased, equals the given text.
        /// "EUR" matches a property named Eur or EUR, but "eur" matches nothing because only the
        /// property side is upper-cased. When no property matches, GetValue is called on null and
        /// throws NullReferenceException, which the surrounding catch block records as a message.
        /// </summary>
        private Waluta Waluta_Szukaj(String waluta)
        {
            var walutaDomyslna = sfera.PodajObiektTypu<IWaluty>().DaneDomyslne;
            var symbolWaluty = walutaDomyslna.GetType().GetProperties().SingleOrDefault(z => z.Name.ToUpper() == waluta);
            return (Waluta)symbolWaluty.GetValue(walutaDomyslna, null);
        }

        /// <summary>
        /// Same reflection lookup over the default VAT rates, using the name "STAWKA" plus the rate
        /// text. A rate whose text is 23 looks for a property whose upper-cased name is STAWKA23,
        /// and a rate with no such property throws NullReferenceException.
        /// </summary>
        private StawkaVat StawkiVAT_Szukaj(String vat)
        {
            var stawkiVATdomyslne = sfera.PodajObiektTypu<IStawkiVat>().DaneDomyslne;
            return (StawkaVat)stawkiVATdomyslne.GetType().GetProperties().SingleOrDefault(x => x.Name.ToUpper() == "STAWKA" + vat).GetValue(stawkiVATdomyslne, null);
        }

        /// <summary>
        /// Returns the item's unit entry for the given symbol. If the item lacks it, the unit is
        /// added with the item's basic unit as reference, the item is saved, and the entry is read
        /// again from the same Asortyment object. When saving fails the result stays null.
        /// </summary>
        private JednostkaMiaryAsortymentu Daj_JednostkeMiaryAsortymentu(Asortyment asortyment, String symbol_JM)
        {
            var asortymenty = sfera.PodajObiektTypu<IAsortymenty>();

            var jedn = asortyment.JednostkiMiar.SingleOrDefault(x => x.JednostkaMiary.Symbol == symbol_JM);
            if (jedn == null)
            {
                var towar = asortymenty.Znajdz(asortyment);
                towar.JednostkiMiary.DodajJednostkeMiary(JednostkaMiary_Daj(symbol_JM), asortyment.PodstawowaJednostkaMiaryAsortymentu);
                if (!towar.Zapisz()) BledyBraki.AddRange(towar.WypiszBledy());
                else
                    jedn = asortyment.JednostkiMiar.SingleOrDefault(x => x.JednostkaMiary.Symbol == symbol_JM);
            }
            return jedn;
        }
        #endregion
        /// <summary>
        /// Searches for the contractor by the field the search mode names: symbol, NIP (also used
        /// for the barcode-NIP mode), name, or otherwise the street with the delivery-address mode.
        /// A found contractor that lacks the document's address gets it added as a shipping address
        /// when DodawanieAdrDost is set. A missing contractor is created when DodawanieK or
        /// DodawanieAdrDost is set; otherwise null is returned.
        /// </summary>
        private Podmiot Daj_Kontrahenta(SubKontrahent kh, ParametryImportu par)
        {
            var kontrahent = par.SzukanieKlienta == NexoRozpoznajKontrahentaPo.Symbolu ? NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(kh.Symbol, NexoRozpoznajKontrahentaPo.Symbolu) :
                par.SzukanieKlienta == NexoRozpoznajKontrahentaPo.NIP ? NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(kh.NIP, NexoRozpoznajKontrahentaPo.NIP) :
                par.SzukanieKlienta == NexoRozpoznajKontrahentaPo.KodKreskowymNIP ? NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(kh.NIP, NexoRozpoznajKontrahentaPo.KodKreskowymNIP) :
                par.SzukanieKlienta == NexoRozpoznajKontrahentaPo.Nazwie ? NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(kh.Nazwa, NexoRozpoznajKontrahentaPo.Nazwie) :
                NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(kh.Ulica, NexoRozpoznajKontrahentaPo.AdresD);
            // The null check comes first so SprawdziAdres never runs on a missing contractor; the
            // address check still runs for every found one, even when adding addresses is off.
            if (kontrahent != null && !SprawdziAdres(kontrahent, kh) && par.DodawanieAdrDost)
            {
                var p = sfera.PodajObiektTypu<IPodmioty>().Znajdz(kontrahent);
                DodajAdres(p, kh, sfera.PodajObiektTypu<ITypyAdresu>().DaneDomyslne.DoWysylki);
                if (!p.Zapisz()) BledyBraki.AddRange(p.WypiszBledy());
            }
            if (kontrahent == null)
            {
                if (par.DodawanieK || par.DodawanieAdrDost)
                    kontrahent = Kontrahent_Tworz(kh);
            }
            return kontrahent;
        }

        /// <summary>
        /// Fills an address in the same line layout that both SprawdziAdres overloads compare:
        /// Linia1 street, Linia2 postal code, Linia3 city. Changing either side stops addresses
        /// from matching, and the import then adds duplicate addresses.
        /// </summary>
        private void DodajAdres(IPodmiot p, SubKontrahent kh, TypAdresu ta)
        {
            AdresPodmiotu adPodmiotu = p.DodajAdres(ta);
            adPodmiotu.Linia1 = kh.Ulica;
            adPodmiotu.Linia2 = kh.KodPocztowy;
            adPodmiotu.Linia3 = kh.Miejscowosc;
            adPodmiotu.Nazwa = kh.Nazwa;
        }
        /// <summary>
        /// Same layout for an explicit delivery address; the new address is returned so
        /// Dodaj_Dostawe can point the document at it.
        /// </summary>
        private AdresPodmiotu DodajAdres(IPodmiot p, SubAdres adres, TypAdresu ta)
        {
            AdresPodmiotu adPodmiotu = p.DodajAdres(ta);
            adPodmiotu.Linia1 = adres.Ulica;
            adPodmiotu.Linia2 = adres.KodPocztowy;
            adPodmiotu.Linia3 = adres.Miasto;
            adPodmiotu.Nazwa = adres.Nazwa;
            return adPodmiotu;
        }
        /// <summary>
        /// Sprawdza, czy kontrahent ma podany adres, gdy dokument ma podany adres dostawy obcy
        /// </summary>
        private bool SprawdziAdres(AdresPodmiotu p, SubAdres k)
        {
            // Only the three lines are compared, not the name, so two addresses that differ only
            // in name count as the same.
            if (p.Linia1 == k.Ulica && p.Linia2 == k.KodPocztowy && p.Linia3 == k.Miasto)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Sprawdza, czy kontrahent ma podany adres, gdy dokument nie ma podany zewnętrzny adres dostawy
        /// </summary>
        private bool SprawdziAdres(Podmiot p, SubKontrahent k)
        {
            // The primary address is checked first, then every other address of the contractor;
            // any one match is enough.
            if (p.AdresPodstawowy.Linia1 == k.Ulica && p.AdresPodstawowy.Linia2 == k.KodPocztowy && p.AdresPodstawowy.Linia3 == k.Miejscowosc)
                return true;
            else
                return p.Adresy.Count(z => z.Linia1 == k.Ulica && z.Linia2 == k.KodPocztowy && z.Linia3 == k.Miejscowosc) > 0;
        }

        /// <summary>
        /// Zapisuje nowy kontrahent do NEXO
        /// </summary>
        private Podmiot Kontrahent_Tworz(SubKontrahent kh)
        {
            // Creates a company contractor. The name doubles as the short name, the symbol is used
            // as the full signature only when given, and a phone number becomes a primary
            // telephone contact. After saving, the contractor is read back by Id from all
            // contractors, and the returned object comes from that lookup, not from the edited
            // one.
            IPodmioty kontrahenci = sfera.PodajObiektTypu<IPodmioty>();
            var p = kontrahenci.UtworzFirme();
            if (!String.IsNullOrEmpty(kh.OsobaKontaktowa))
                using (var osoba = kontrahenci.UtworzOsobe())
                {
                    // The contact person is saved as its own person record. The first
                    // space-separated word becomes the first name and the last word the surname,
                    // so "A B C" gives A and C, and a single word fills both fields.
                    osoba.Dane.Osoba.Imie = kh.OsobaKontaktowa.Split(' ').FirstOrDefault();
                    osoba.Dane.Osoba.Nazwisko = kh.OsobaKontaktowa.Split(' ').LastOrDefault();                    
                    osoba.Zapisz();
                }
            p.Dane.MozliwoscNegocjacjiCeny = true;            
            p.Dane.Firma.Nazwa = p.Dane.NazwaSkrocona = kh.Nazwa;
            if(!String.IsNullOrEmpty(kh.Symbol)) p.Dane.Sygnatura.PelnaSygnatura = kh.Symbol;
            p.Dane.NIP = kh.NIP;
            p.Dane.Telefon = kh.Telefon;
            ITypyAdresowDaneDomyslne typyAdresu = sfera.PodajObiektTypu<ITypyAdresu>().DaneDomyslne;
            // The address is added with the main address type, in the same line layout that
            // SprawdziAdres compares.
            DodajAdres(p, kh, typyAdresu.Glowny);
            if (!String.IsNullOrEmpty(kh.Telefon))
            {
                var telefon = new Kontakt();
                p.Dane.Kontakty.Add(telefon);
                telefon.Rodzaj = sfera.PodajObiektTypu<IRodzajeKontaktu>().DaneDomyslne.Telefon;
                telefon.Wartosc = kh.Telefon; telefon.Podstawowy = true;
            }
            if (!p.Zapisz())
            {
                BledyBraki.AddRange(p.WypiszBledy());
            }
            // Pobieranie nowo zapisanego kontrahenta
            var kon = kontrahenci.Dane.Wszystkie().SingleOrDefault(z => z.Id == p.Dane.Id);
            return kon;
        }
        #region Dokument_Sprzedazy
        /// <summary>
        /// Adds one sales position. The item is looked up; if it is missing, it is created only
        /// when DodawanieP is set and new products are not treated as single-use services, and
        /// without DodawanieP the position is rejected with a message. A null item at that point,
        /// whether from the service option or from a failed create or update, becomes a free-text
        /// position with code, name, unit and barcode. Exceptions become messages in BledyBraki.
        /// </summary>
        private bool DodajPozycjeDS(SubPozycja _Poz, IDokumentSprzedazy _Dok, ParametryImportu _ParImportu)
        {
            bool check = false;
            try
            {
                // Convert.ToDecimal throws for a quantity that can't be converted, and the catch
                // below turns that into a message, so this position is skipped.
                decimal ilosc = Convert.ToDecimal(_Poz.Ilosc);
                Asortyment asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(_Poz, _ParImportu.SzukanieProduktu);
                if (asortyment == null)
                {
                    if (_ParImportu.DodawanieP)
                    {
                        if (!_ParImportu.CzyNoweProduktyJakoUslugaJednorazowa)
                            asortyment = Asortyment_Tworz(_Poz, _ParImportu, _Dok.Dane.Waluta.Symbol);
                    }
                    else
                    {
                        BledyBraki.Add("Brak odpowiedniego Asortymentu w NEXO: " + _Poz.Nazwa);
                        return false;
                    }
                }
                else if (_ParImportu.AktualizacjaP)
                    asortyment = Asortyment_Aktualizuj(asortyment, _Poz);
                PozycjaDokumentu pd;
                if (asortyment == null)
                {
                    pd = _Dok.Pozycje.Dodaj(_Poz.KodTowaru, _Poz.Nazwa ?? _Poz.KodTowaru, ilosc, JednostkaMiary_Daj(_Poz.Jednostka), 2, _Poz.KodKreskowy);
                }
                else
                {
                    // The item's unit entry for the position's unit symbol is added to the item
                    // first if it lacks one.
                    JednostkaMiaryAsortymentu jm = Daj_JednostkeMiaryAsortymentu(asortyment, _Poz.Jednostka);
                    pd = _Dok.Pozycje.Dodaj(asortyment, ilosc, jm);
                }
                pd.CenaRecznieEdytowana = true;
                pd.Cena.NettoPrzedRabatem = _Poz.CenaNettoPrzedRabatem;
                if (_Poz.RabatProcent > 0)
                {
                    // Discounts arrive as percents and are stored as fractions, so 15 becomes
                    // 0.15; a zero or negative discount leaves the discount fields untouched.
                    pd.Cena.RabatProcent = Convert.ToDecimal(_Poz.RabatProcent) / 100;
                    pd.Cena.RodzajRabatu = RodzajOdsetki.Procent;
                }
                // The VAT rate is resolved by the named default-rate lookup, and then the imported
                // VAT amount overwrites the position's value, so the position's VAT equals the
                // source figure.
                pd.StawkaVat = StawkiVAT_Szukaj(_Poz.StawkaVAT.ToString());
                pd.Wartosc.VatPoRabacie = _Poz.WartoscPozycjiVAT;
            }
            catch (Exception e)
            {
                BledyBraki.Add(e.Message);
            }
            return check;
        }
        /// <summary>
        /// Sets a manually entered delivery address when the document has one. The addresses of the
        /// receiver, or of the buyer when there is no receiver, are searched for one with the same
        /// three lines, and nothing changes when the match is the party's primary address.
        /// Otherwise a missing address is added as a shipping address and saved, and the document
        /// points at its current version with the default courier delivery method.
        /// </summary>
        private void Dodaj_Dostawe(IDokumentSprzedazy obiektDokumentu, SubDokument dok)
        {
            AdresPodmiotu adresDostawy;
            if (dok.Dostawa != null)
            {
                // SingleOrDefault throws if the party has two addresses with identical lines; the
                // exception ends this document in the caller's catch.
                adresDostawy = (obiektDokumentu.Dane.Odbiorca ?? obiektDokumentu.Dane.Podmiot).Adresy.SingleOrDefault(z => SprawdziAdres(z, dok.Dostawa));
                ///Gdy nie znaleziono adresu powyżej, wtedy tworzony jest nowy i ustawiany jako adres dostawy
                if ((obiektDokumentu.Dane.Odbiorca ?? obiektDokumentu.Dane.Podmiot).AdresPodstawowy != adresDostawy)
                {
                    if (adresDostawy == null)
                    {
                        var p = sfera.PodajObiektTypu<IPodmioty>().Znajdz(obiektDokumentu.Dane.Odbiorca ?? obiektDokumentu.Dane.Podmiot);
                        var ta = sfera.PodajObiektTypu<ITypyAdresu>().DaneDomyslne.DoWysylki;
                        adresDostawy = DodajAdres(p, dok.Dostawa, ta);
                        if (!p.Zapisz()) BledyBraki.AddRange(p.WypiszBledy());
                    }
                    // The delivery place type depends on whether a receiver exists, matching the
                    // party the address was taken from.
                    obiektDokumentu.Dane.MiejsceDostawyTyp = obiektDokumentu.Dane.Odbiorca != null ? MiejsceDostawy.PodanyRecznieAdresDostawyDlaOdbiorcy : MiejsceDostawy.PodanyRecznieAdresDostawy;
                    obiektDokumentu.Dane.MiejsceDostawyZewnetrzne = adresDostawy.Aktualny;
                    obiektDokumentu.Dane.SposobDostawy = sfera.PodajObiektTypu<ISposobyDostaw>().DaneDomyslne.Kurier;
                }
            }
        }
        /// <summary>
        /// Dodawanie dokumentu Sprzedazy
        /// </summary>
        /// <param name="_Dokumenty"></param>
        /// <param name="_ParImportu"></param>
        /// <param name="sNrDokumentuNexo">Numer zapisanego dokumentu</param>
        /// <returns>Lista błędów i braków</returns>
        public List<string> ZapiszDokumentSprzedazyWNexo(IEnumerable<SubDokument> _Dokumenty, ParametryImportu _ParImportu, out string sNrDokumentuNexo)
        {
            var WszystkieBledyBraki = new List<string>();
            // Only the signature of the last successfully saved document ends up here; each save
            // overwrites the previous one.
            sNrDokumentuNexo = "";
            foreach (var dok in _Dokumenty)
            {
                try
                {
                    // Counts existing documents with the same internal full signature. With
                    // CzyUnikalneFaktury set, any match stops this document with an exception that
                    // becomes its message.
                    var ilosc = (from z in sfera.PodajObiektTypu<IDokumenty>().Dane.Wszystkie() where z.NumerWewnetrzny.PelnaSygnatura == dok.NumerDokumentu select z).Count();
                    if (_ParImportu.CzyUnikalneFaktury && ilosc > 0)
                    {
                        throw new Exception("Dokument już był importowany");
                    }
                    // The configuration is chosen by reflection. TypDokumentu must equal, ignoring
                    // case, the name of a property of the default configurations; otherwise
                    // GetValue on null throws and the document is reported as failed.
                    var konfiguracja = sfera.PodajObiektTypu<IKonfiguracje>();
                    //Konwersja Konfiguracji na DokumentyHandlowe
                    Konfiguracja konfiguracjaDokumentu = (Konfiguracja)konfiguracja.DaneDomyslne.GetType().GetProperties().SingleOrDefault(z => z.Name.ToUpper() == _ParImportu.TypDokumentu.ToUpper()).GetValue(konfiguracja.DaneDomyslne, null);
                    var obiektDokumentu = sfera.PodajObiektTypu<IDokumentySprzedazy>().Utworz(konfiguracjaDokumentu);
                    // The delivery completion date becomes the sale date only when it is present.
                    if (dok.DataZakonczeniaDostawy != null)
                        obiektDokumentu.Dane.DataSprzedazy = (DateTime)dok.DataZakonczeniaDostawy;
                    var _dokument = obiektDokumentu.Dane;
                    // The warehouse is found by exact symbol: an unknown symbol leaves it null,
                    // and duplicates make SingleOrDefault throw.
                    _dokument.Magazyn = sfera.PodajObiektTypu<IMagazyny>().Dane.Wszystkie().SingleOrDefault(z => z.Symbol == _ParImportu.Magazyn);
                    if (_ParImportu.CzyDataOrg)
                        _dokument.DataWprowadzenia = dok.DataWystawienia ?? DateTime.Now;
                    _dokument.MiejsceWprowadzeniaTekst = dok.MiejsceWprowadzenia;
                    if (_ParImportu.CzyNumeracjaOrg)
                    {
                        _dokument.NumerZewnetrzny = dok.NumerDokumentu;
                        // With original numbering, the number is reserved from the text after the
                        // last slash, so "A/7" reserves 7, and a non-numeric tail throws. After
                        // the preview, the internal full signature must equal the source number;
                        // otherwise the document is rejected.
                        obiektDokumentu.ZarezerwujNumer(Convert.ToInt32(dok.NumerDokumentu.Split('/').Last()));
                        obiektDokumentu.PodajPodgladNumeru();
                        var numerWewnetrzny = _dokument.NumerWewnetrzny;
                        if (numerWewnetrzny.PelnaSygnatura != dok.NumerDokumentu)
                            throw (new Exception("Nie można zarezerwować wskazanego numeru dokumentu"));
                    }
                    // Podtytul gets either the source number or a reference to the linked order
                    // number.
                    if (_ParImportu.CzyPrzepisywacNumerDoPodtytul)
                        _dokument.Podtytul = dok.NumerDokumentu;
                    else
                        _dokument.Podtytul = $"do zamówienia {dok.NrDokumentuPowiazany}";
                    // PLN leaves the currency as created; any other symbol goes through
                    // Waluta_Szukaj.
                    if (dok.Waluta != "PLN")
                    {
                        _dokument.Waluta = Waluta_Szukaj(dok.Waluta);
                    }
                    // Comments default to an empty string. The buyer is resolved next, and a
                    // separate receiver only when any of NIP, name, city, street or postal code
                    // differs from the buyer. Delivery is then set if either party was found.
                    obiektDokumentu.Dokument.Uwagi = dok.Uwagi ?? "";
                    ///
                    /// Kontrahent Kupujący
                    ///
                    _dokument.Podmiot = Daj_Kontrahenta(dok.Nabywca, _ParImportu);
                    ///
                    /// Kontrahent Odbiorca
                    ///
                    if (dok.Odbiorca != null)
                        if (dok.Nabywca.NIP != dok.Odbiorca.NIP ||
                            dok.Nabywca.Nazwa != dok.Odbiorca.Nazwa ||
                            dok.Nabywca.Miejscowosc != dok.Odbiorca.Miejscowosc ||
                            dok.Nabywca.Ulica != dok.Odbiorca.Ulica ||
                            dok.Nabywca.KodPocztowy != dok.Odbiorca.KodPocztowy)
                            _dokument.Odbiorca = Daj_Kontrahenta(dok.Odbiorca, _ParImportu);
                    //////
                    // Adres Dostawy
                    //////
                    if (_dokument.Odbiorca != null || _dokument.Podmiot != null)
                        Dodaj_Dostawe(obiektDokumentu, dok);
                    // Only the status assignment depends on CzyStatusDomyslny; the position loop
                    // below runs for every document. CzyWywolanySkutekMagazynowy chooses between
                    // the issued status and the deferred-execution status.
                    if (!_ParImportu.CzyStatusDomyslny)
                        _dokument.StatusDokumentu = (_ParImportu.CzyWywolanySkutekMagazynowy) ? sfera.PodajObiektTypu<IStatusyDokumentow>().DaneDomyslne.Sprzedaz_WydanoWykonano : sfera.PodajObiektTypu<IStatusyDokumentow>().DaneDomyslne.Sprzedaz_OdlozoneWykonanie;
                        // Each position's messages are copied under a heading with its Lp, and the
                        // shared list is cleared, so one position's errors never appear under the
                        // next position's heading.
                        dok.Pozycje.ToList().ForEach(poz => {
                            DodajPozycjeDS(poz, obiektDokumentu, _ParImportu);
                            if (BledyBraki.Count > 0)
                            {
                                WszystkieBledyBraki.Add("  Pozycja: " + poz.Lp.ToString());
                                WszystkieBledyBraki.AddRange(BledyBraki);
                            }
                            BledyBraki.Clear();
                        });
                    // The issuing person is matched as "first name, space, surname" against the
                    // supplier's contact person, and dok.Dostawca is dereferenced only when
                    // CzyWystawiajacyOrg is set. A missing match creates a person split on spaces,
                    // and a name shared by two persons makes SingleOrDefault throw.
                    if (_ParImportu.CzyWystawiajacyOrg && !String.IsNullOrEmpty(dok.Dostawca.OsobaKontaktowa))
                    {
                        Podmiot wystawiajacy = null;
                        if (_ParImportu.CzyWystawiajacyOrg)
                        {
                            wystawiajacy = sfera.PodajObiektTypu<IPodmioty>().Dane.Wszystkie().Where(x => x.Osoba != null).SingleOrDefault(z => z.Osoba.Imie + " " + z.Osoba.Nazwisko == dok.Dostawca.OsobaKontaktowa);
                            if (wystawiajacy == null)
                            {
                                using (var p = sfera.PodajObiektTypu<IPodmioty>().UtworzOsobe())
                                {
                                    p.Dane.Osoba.Imie = dok.Dostawca.OsobaKontaktowa.Split(' ').FirstOrDefault();
                                    p.Dane.Osoba.Nazwisko = dok.Dostawca.OsobaKontaktowa.Split(' ').LastOrDefault();
                                    if (!p.Zapisz()) WszystkieBledyBraki.AddRange(p.WypiszBledy());
                                    // The person's data is used even when its save failed; the
                                    // errors are already in the result list, which then blocks
                                    // saving the document.
                                    wystawiajacy = p.Dane;
                                }
                            }
                        }
                        _dokument.WystawilaOsoba = wystawiajacy.Osoba;
                    }
                    //Wyliczenie WartoscKwota
                    decimal wartosc;
                    // One of two fixed recalculation operations is set, the first for net-based
                    // documents and the second for all others, before Przelicz computes the totals
                    // used below.
                    if (dok.LiczonaOd == DokumentLiczonyOd.Netto)
                        _dokument.OperacjePrzeliczaniaPozycji = new Guid("1A2B199C-38D5-4E2D-94AC-9D9F63D2CD12");
                    else
                        _dokument.OperacjePrzeliczaniaPozycji = new Guid("7995085B-2B24-4020-8607-6085D018B509");
                    // The gross value after discount from this recalculation is the amount each
                    // payment below is created for.
                    wartosc = obiektDokumentu.Przelicz().WartoscDokumentu.BruttoPoRabacie;
                    /// Dodawanie płatności
                    if (_ParImportu.CzyPlatnoscDopasuj)
                    {
                        // With CzyPlatnoscDopasuj the payment form must match by exact name, or
                        // the document fails. A term of 0 days makes the payment immediate;
                        // otherwise it is deferred and due on the issue date plus the term, for
                        // example 14 days later. A null issue date converts to DateTime.MinValue.
                        var formaPlatnosci = (from z in sfera.PodajObiektTypu<IFormyPlatnosci>().Dane.Wszystkie()
                                      where z.Nazwa == dok.FormaPlatnosci
                                      select z).SingleOrDefault();
                        if (formaPlatnosci == null) throw new Exception($"Nie znaleziono formy płatności {dok.FormaPlatnosci}");
                        if (dok.TerminPlatnosci == 0)
                            obiektDokumentu.Platnosci.DodajPlatnoscNatychmiastowa(formaPlatnosci, wartosc);
                        else
                        {
                            obiektDokumentu.Platnosci.DodajPlatnoscOdroczona(formaPlatnosci, wartosc);
                            obiektDokumentu.Platnosci.DomyslnyTerminOdroczonej = Convert.ToDateTime(dok.DataWystawienia).AddDays(dok.TerminPlatnosci);
                        }
                    }
                    else
                    {
                        // Without matching, one immediate payment for the full value is added, in
                        // cash (GotowkaPLN) or by transfer.
                        obiektDokumentu.Platnosci.DodajPlatnoscNatychmiastowa(_ParImportu.CzyPlatnoscGotowka ? sfera.PodajObiektTypu<IFormyPlatnosci>().DaneDomyslne.GotowkaPLN : sfera.PodajObiektTypu<IFormyPlatnosci>().DaneDomyslne.Przelew, wartosc);
                    }                    
                    // WszystkieBledyBraki collects messages for all documents in the call, so once
                    // any message exists, neither this document nor any later one in the same call
                    // is saved.
                    if (WszystkieBledyBraki.Count == 0)
                    {
                        if (!obiektDokumentu.Zapisz())
                        {
                            WszystkieBledyBraki.AddRange(obiektDokumentu.WypiszBledy());
                        }
                        else
                        {
                            sNrDokumentuNexo = _dokument.NumerWewnetrzny.PelnaSygnatura;
                        }

                    }
                }
                catch (Exception e)
                {
                    WszystkieBledyBraki.Add(e.Message);
                }
            }
            return WszystkieBledyBraki;
        }
        #endregion
        #region Dokument_Zakupu
        /// <summary>
        /// Same flow as DodajPozycjeDS for a purchase document; it returns true only when the
        /// position was filled without an exception.
        /// </summary>
        private bool DodajPozycjeDZ(SubPozycja _Poz, IDokumentZakupu _Dok, ParametryImportu _ParImportu)
        {
            bool check = false;
            try
            {
                decimal ilosc = Convert.ToDecimal(_Poz.Ilosc);
                Asortyment asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(_Poz, _ParImportu.SzukanieProduktu);
                if (asortyment == null)
                {
                    if (_ParImportu.DodawanieP)
                    {
                        if (!_ParImportu.CzyNoweProduktyJakoUslugaJednorazowa)
                            asortyment = Asortyment_Tworz(_Poz, _ParImportu, _Dok.Dane.Waluta.Symbol);
                    }
                    else
                    {
                        BledyBraki.Add("Brak odpowiedniego Asortymentu w NEXO: " + _Poz.Nazwa);
                        return false;
                    }
                }
                else if (_ParImportu.AktualizacjaP)
                    asortyment = Asortyment_Aktualizuj(asortyment, _Poz);
                PozycjaDokumentu pd;
                if (asortyment == null)
                {
                    pd = _Dok.Pozycje.Dodaj(_Poz.KodTowaru, _Poz.Nazwa ?? _Poz.KodTowaru, ilosc, JednostkaMiary_Daj(_Poz.Jednostka), 2, _Poz.KodKreskowy);
                }
                else
                {
                    JednostkaMiaryAsortymentu jm = Daj_JednostkeMiaryAsortymentu(asortyment, _Poz.Jednostka);
                    pd = _Dok.Pozycje.Dodaj(asortyment, ilosc, jm);
                }

                pd.CenaRecznieEdytowana = true;
                pd.Cena.NettoPrzedRabatem = _Poz.CenaNettoPrzedRabatem;
                if (_Poz.RabatProcent > 0)
                {
                    pd.Cena.RabatProcent = Convert.ToDecimal(_Poz.RabatProcent) / 100;
                    pd.Cena.RodzajRabatu = RodzajOdsetki.Procent;
                }
                pd.StawkaVat = StawkiVAT_Szukaj(_Poz.StawkaVAT.ToString());
                pd.Wartosc.VatPoRabacie = _Poz.WartoscPozycjiVAT;
                check = true;
            }
            catch (Exception e)
            {
                BledyBraki.Add(e.Message);
            }
            return check;
        }             
        /// <summary>
        /// Dodawanie dokumentu Zakupu
        /// </summary>
        /// <param name="_Dokumenty"></param>
        /// <param name="_ParImportu"></param>
        /// <param name="sNrDokumentuNexo">Numer zapisanego dokumentu</param>
        /// <returns>Lista błędów i braków</returns>
        public List<string> ZapiszDokumentZakupuWNexo(IEnumerable<SubDokument> _Dokumenty, ParametryImportu _ParImportu, out string sNrDokumentuNexo)
        {
            // The purchase import follows the sales flow, with these differences: no
            // duplicate-number check, the original number is written straight into the internal
            // signature instead of being reserved, the source number always becomes the external
            // number, and the subtitle is set only when requested.
            var WszystkieBledyBraki = new List<string>();
            sNrDokumentuNexo = "";
            foreach (var dok in _Dokumenty)
            {
                try
                {
                    var konfiguracja = sfera.PodajObiektTypu<IKonfiguracje>();
                    //Konwersja Konfiguracji na DokumentyHandlowe
                    Konfiguracja konfiguracjaDokumentu = (Konfiguracja)konfiguracja.DaneDomyslne.GetType().GetProperties().SingleOrDefault(z => z.Name.ToUpper() == _ParImportu.TypDokumentu.ToUpper()).GetValue(konfiguracja.DaneDomyslne, null);
                    var obiektDokumentu = sfera.PodajObiektTypu<IDokumentyZakupu>().Utworz(konfiguracjaDokumentu);
                    var _dokument = obiektDokumentu.Dane;
                    _dokument.Magazyn = sfera.PodajObiektTypu<IMagazyny>().Dane.Wszystkie().SingleOrDefault(z => z.Symbol == _ParImportu.Magazyn);
                    // The source date is assigned as it is, with no fallback to the current time,
                    // unlike the sales import.
                    if (_ParImportu.CzyDataOrg)
                        _dokument.DataWydaniaWystawienia = dok.DataWystawienia;
                    _dokument.MiejsceWprowadzeniaTekst = dok.MiejsceWydania;
                    if (_ParImportu.CzyNumeracjaOrg)
                        _dokument.NumerWewnetrzny.PelnaSygnatura = dok.NumerDokumentu;
                    _dokument.NumerZewnetrzny = dok.NumerDokumentu;
                    if (_ParImportu.CzyPrzepisywacNumerDoPodtytul)
                        _dokument.Podtytul = dok.NumerDokumentu;

                    if (dok.Waluta != "PLN")
                    {
                        _dokument.Waluta = Waluta_Szukaj(dok.Waluta);
                    }
                    // Comments are copied without the empty-string fallback used for sales.
                    obiektDokumentu.Dokument.Uwagi = dok.Uwagi;
                    ///
                    /// Kontrahent Sprzedający
                    ///
                    _dokument.Podmiot = Daj_Kontrahenta(dok.Sprzedawca, _ParImportu);
                    // The seller becomes the document's party, and the supplier falls back to the
                    // seller when the source has none; each is searched or created separately
                    // through Daj_Kontrahenta.
                    _dokument.Dostawca = Daj_Kontrahenta(dok.Dostawca ?? dok.Sprzedawca, _ParImportu);
                    if (!_ParImportu.CzyStatusDomyslny)
                        _dokument.StatusDokumentu = (_ParImportu.CzyWywolanySkutekMagazynowy) ? sfera.PodajObiektTypu<IStatusyDokumentow>().DaneDomyslne.Zakup_PrzyjetoOdebrano : sfera.PodajObiektTypu<IStatusyDokumentow>().DaneDomyslne.Zakup_OdlozoneOdebranie;
                    //Dodawanie Pozycji                        
                    dok.Pozycje.ToList().ForEach(poz =>
                    {
                        // Position messages are drained into the result list the same way as in
                        // the sales import.
                        DodajPozycjeDZ(poz, obiektDokumentu, _ParImportu);
                        if (BledyBraki.Count > 0)
                        {
                            WszystkieBledyBraki.Add("  Pozycja: " + poz.Lp.ToString());
                            WszystkieBledyBraki.AddRange(BledyBraki);
                        }
                        BledyBraki.Clear();
                    });
                    // The status is set again after the positions, from the same flags as before
                    // them.
                    if (!_ParImportu.CzyStatusDomyslny)
                        _dokument.StatusDokumentu = (_ParImportu.CzyWywolanySkutekMagazynowy) ? sfera.PodajObiektTypu<IStatusyDokumentow>().DaneDomyslne.Zakup_PrzyjetoOdebrano : sfera.PodajObiektTypu<IStatusyDokumentow>().DaneDomyslne.Zakup_OdlozoneOdebranie;

                    // The issuing person is matched against the seller's contact person instead of
                    // the supplier's.
                    if (_ParImportu.CzyWystawiajacyOrg && !String.IsNullOrEmpty(dok.Sprzedawca.OsobaKontaktowa))
                    {
                        Podmiot wystawiajacy = null;
                        if (_ParImportu.CzyWystawiajacyOrg)
                        {
                            wystawiajacy = sfera.PodajObiektTypu<IPodmioty>().Dane.Wszystkie().Where(x => x.Osoba != null).SingleOrDefault(z => z.Osoba.Imie + " " + z.Osoba.Nazwisko == dok.Sprzedawca.OsobaKontaktowa);
                            if (wystawiajacy == null)
                            {
                                using (var p = sfera.PodajObiektTypu<IPodmioty>().UtworzOsobe())
                                {
                                    p.Dane.Osoba.Imie = dok.Sprzedawca.OsobaKontaktowa.Split(' ').FirstOrDefault();
                                    p.Dane.Osoba.Nazwisko = dok.Sprzedawca.OsobaKontaktowa.Split(' ').LastOrDefault();
                                    if (!p.Zapisz()) WszystkieBledyBraki.AddRange(p.WypiszBledy());
                                    wystawiajacy = p.Dane;
                                }
                            }
                        }
                        _dokument.WystawilaOsoba = wystawiajacy.Osoba;
                    }
                    //Wyliczenie WartoscKwota
                    decimal wartosc;
                    if (dok.LiczonaOd == DokumentLiczonyOd.Netto)
                        _dokument.OperacjePrzeliczaniaPozycji = new Guid("1A2B199C-38D5-4E2D-94AC-9D9F63D2CD12");
                    else
                        _dokument.OperacjePrzeliczaniaPozycji = new Guid("7995085B-2B24-4020-8607-6085D018B509");
                    wartosc = obiektDokumentu.Przelicz().WartoscDokumentu.BruttoPoRabacie;
                    /// Dodawanie płatności
                    if (_ParImportu.CzyPlatnoscDopasuj)
                    {
                        // With CzyPlatnoscDopasuj a payment is added only when a payment date
                        // exists. A date equal to the document date gives an immediate transfer,
                        // any other date a deferred payment due on that date, and without a
                        // payment date no payment is added.
                        if (dok.DataPlatnosci != null)
                        {
                            if (dok.DataPlatnosci == dok.Data)
                                obiektDokumentu.Platnosci.DodajPlatnoscNatychmiastowa(sfera.PodajObiektTypu<IFormyPlatnosci>().DaneDomyslne.Przelew, wartosc);
                            else
                                obiektDokumentu.Platnosci.DodajPlatnoscOdroczona(wartosc, Convert.ToDateTime(dok.DataPlatnosci));
                        }
                    }
                    else
                    {
                        // Without matching, a single immediate payment is added and the document
                        // is recalculated once more.
                        obiektDokumentu.Platnosci.DodajPlatnoscNatychmiastowa(_ParImportu.CzyPlatnoscGotowka ? sfera.PodajObiektTypu<IFormyPlatnosci>().DaneDomyslne.GotowkaPLN : sfera.PodajObiektTypu<IFormyPlatnosci>().DaneDomyslne.Przelew, wartosc);
                        obiektDokumentu.Przelicz();
                    }

                    // Unlike the sales import, the document is saved even when earlier documents
                    // or positions produced messages.
                    if (!obiektDokumentu.Zapisz())
                        WszystkieBledyBraki.AddRange(obiektDokumentu.WypiszBledy());
                    else
                        sNrDokumentuNexo = _dokument.NumerWewnetrzny.PelnaSygnatura;

                }
                catch (Exception e)
                {
                    WszystkieBledyBraki.Add(e.Message);
                }
            }
            return WszystkieBledyBraki;
        }
        #endregion

    }
}
