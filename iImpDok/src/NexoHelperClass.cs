using System.Linq;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Klienci;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using SubObjects;

namespace NexoHelperClass.Core
{
    public enum NexoRozpoznajKontrahentaPo { Symbolu, NIP, KodKreskowymNIP, Nazwie, AdresD }

    /// <summary>
    /// Each value names the field of SubPozycja that identifies the product: KodTowaru, KodKreskowy, Nazwa.
    /// </summary>
    public enum NexoRozpoznajTowarPo { Symbolu, KodKreskowym, Nazwie }

    /// <summary>
    /// Holds the host handle that the caller hands in, and finds contractors and products in its data.
    /// An empty value or no match gives null.
    /// </summary>
    public static class NexoHelperClass
    {
        public static Uchwyt Sfera { get; set; }

        /// <summary>
        /// Both NIP modes compare the NIP; AdresD compares the street of any of the contractor's addresses.
        /// </summary>
        public static Podmiot Kontrahent_Szukaj(string wartosc, NexoRozpoznajKontrahentaPo po)
        {
            if (string.IsNullOrEmpty(wartosc))
                return null;
            return Sfera.PodajObiektTypu<IPodmioty>().Dane.Wszystkie().FirstOrDefault(p =>
                po == NexoRozpoznajKontrahentaPo.Symbolu ? p.Sygnatura.PelnaSygnatura == wartosc :
                po == NexoRozpoznajKontrahentaPo.Nazwie ? p.NazwaSkrocona == wartosc :
                po == NexoRozpoznajKontrahentaPo.AdresD ? p.Adresy.Any(a => a.Linia1 == wartosc) :
                p.NIP == wartosc);
        }

        /// <summary>
        /// A barcode is looked for in every unit of the product.
        /// </summary>
        public static Asortyment Asortyment_Szukaj(SubPozycja poz, NexoRozpoznajTowarPo po)
        {
            var wartosc = po == NexoRozpoznajTowarPo.Symbolu ? poz.KodTowaru : po == NexoRozpoznajTowarPo.KodKreskowym ? poz.KodKreskowy : poz.Nazwa;
            if (string.IsNullOrEmpty(wartosc))
                return null;
            return Sfera.PodajObiektTypu<IAsortymenty>().Dane.Wszystkie().FirstOrDefault(a =>
                po == NexoRozpoznajTowarPo.Symbolu ? a.Symbol == wartosc :
                po == NexoRozpoznajTowarPo.Nazwie ? a.Nazwa == wartosc :
                a.JednostkiMiar.Any(j => j.KodyKreskowe.Any(k => k.Kod == wartosc)));
        }
    }
}
