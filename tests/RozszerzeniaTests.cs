/*
 * Exercises the XElement helpers and the reflection-based property copiers: the first test reads
 * text and a party record from a small invoice document, and the second copies between two private
 * classes whose property names differ only in case and whose types partly differ.
 */
using System.Xml.Linq;
using i_ImpDok;
using Xunit;

namespace Testy
{
    public class RozszerzeniaTests
    {
        [Fact]
        public void ElementValIToSubKontrahentCzytajaStroneZXml()
        {
            var faktura = XElement.Parse("<Faktura><Nabywca><TaxID>6750002222</TaxID><Name>Kawiarnia</Name><StreetAndNumber>Rynek 5</StreetAndNumber>" +
                "<PostalCode>31-001</PostalCode><CityName>Kraków</CityName></Nabywca><Odbiorca><Name>Bez NIP</Name></Odbiorca></Faktura>");

            Assert.Equal("6750002222", faktura.Element("Nabywca").ElementVal("TaxID"));
            Assert.Equal("Bez NIP", faktura.Element("Odbiorca").Element("Name").ElementVal());
            Assert.Null(faktura.ElementVal("Brak"));
            // Element returns null for a missing child, so ElementVal must accept a null receiver.
            Assert.Null(faktura.Element("Brak").ElementVal());

            var nabywca = faktura.ToSubKontrahent("Nabywca");
            Assert.Equal(new[] { "6750002222", "Kawiarnia", "Rynek 5", "31-001", "Kraków" },
                new[] { nabywca.NIP, nabywca.Nazwa, nabywca.Ulica, nabywca.KodPocztowy, nabywca.Miejscowosc });
            // A party with only a Name yields null rather than a partly filled record.
            Assert.Null(faktura.ToSubKontrahent("Odbiorca"));
        }

        private class Zrodlo
        {
            public string Nazwa { get; set; }
            public string Ilosc { get; set; }
            public int? Rabat { get; set; }
        }

        private class Cel
        {
            public string NAZWA { get; set; }
            public int Ilosc { get; set; }
            public int Rabat { get; set; }
        }

        [Fact]
        public void ReflectToKopiujeWlasciwosciOTejSamejNazwie()
        {
            var zrodlo = new Zrodlo { Nazwa = "Kawa", Ilosc = "5", Rabat = null };

            // By default, names match ignoring case, "5" is converted to int, and the null Rabat
            // leaves the target's 3 in place.
            var cel = zrodlo.ReflectTo(new Cel { Rabat = 3 });
            Assert.Equal(("Kawa", 5, 3), (cel.NAZWA, cel.Ilosc, cel.Rabat));

            // Both flags set, the case mismatch and the type mismatch block both copies.
            cel = zrodlo.ReflectTo(new Cel(), NemeSens: true, TypeSens: true);
            Assert.Equal((null, 0), (cel.NAZWA, cel.Ilosc));

            cel = new Cel();
            zrodlo.ReflectCopyTo(cel);
            Assert.Equal(("Kawa", 5), (cel.NAZWA, cel.Ilosc));

            Assert.Equal(4, new Zrodlo { Rabat = 4 }.ReflectTo(new Zrodlo()).Rabat);
            // Between matching int? properties, null is copied and overwrites 7.
            Assert.Null(zrodlo.ReflectTo(new Zrodlo { Rabat = 7 }).Rabat);
        }
    }
}
