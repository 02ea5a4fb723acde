/*
 * Holds the settings that steer an import as plain get/set properties with no logic, checks or
 * defaults of their own, so every bool starts false and every string starts null until set.
 */
using System.Xml.Serialization;


namespace i_ImpDok
{
    public class ParametryImportu
    {
        public NexoHelperClass.Core.NexoRozpoznajKontrahentaPo SzukanieKlienta { get; set; }

        public bool DodawanieK { get; set; }

        public bool AktualizacjaK { get; set; }

        public bool DodawanieAdrDost { get; set; }


        public NexoHelperClass.Core.NexoRozpoznajTowarPo SzukanieProduktu { get; set; }

        public bool CzyNoweProduktyJakoUslugaJednorazowa { get; set; }
        
        public bool DodawanieP { get; set; }

        public bool AktualizacjaP { get; set; }


        public bool CzyUnikalneFaktury { get; set; }

        /// <summary>
        /// These are free-form strings, and nothing here enforces allowed values or a format.
        /// </summary>
        public string RodzajDokumetu { get; set; }

        public string TypDokumentu { get; set; }

        public string Magazyn { get; set; }


        public bool CzyDataOrg { get; set; }

        public bool CzyNumeracjaOrg { get; set; }

        public bool CzyPrzepisywacNumerDoPodtytul { get; set; }

        public bool CzyWystawiajacyOrg { get; set; }



        /// <summary>
        /// The three payment flags are independent, and nothing here stops more than one from being
        /// set at once.
        /// </summary>
        public bool CzyPlatnoscDopasuj { get; set; }
        public bool CzyPlatnoscGotowka { get; set; }
        public bool CzyPlatnoscPrzelew { get; set; }


        public bool CzyWywolanySkutekMagazynowy { get; set; }

        public bool CzyStatusDomyslny { get; set; }



    }
}
