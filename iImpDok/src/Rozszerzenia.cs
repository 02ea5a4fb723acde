/*
 * Extension methods that turn business-object validation errors from a whole unit of work into
 * text lines, read values and a SubKontrahent out of XML elements by returning null instead of
 * throwing, and copy matching public properties between objects by reflection. Both copy methods
 * use the same matching rule and pass each value through Konwertuj, and nothing here keeps state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using InsERT.Mox.ObiektyBiznesowe;
using SubObjects;

namespace i_ImpDok
{
    public static class Rozszerzenia
    {

        /// <summary>
        /// Casts the object to IBusinessObject and to IGetUnitOfWork, so an object lacking either
        /// interface throws. It lists its own errors first, then those of every other
        /// IBusinessObject in the same unit of work, and the reference check keeps the object
        /// itself from being listed twice.
        /// </summary>
        public static IEnumerable<string> WypiszBledy(this IObiektBiznesowy obiektBiznesowy)
        {        
            List<string> bledy = new List<string>();

            bledy.AddRange(WypiszBledy((InsERT.Mox.BusinessObjects.IBusinessObject)obiektBiznesowy));
            
            var UoW = ((InsERT.Mox.BusinessObjects.IGetUnitOfWork)obiektBiznesowy).UnitOfWork;                           
            foreach (InsERT.Mox.BusinessObjects.IBusinessObject bo in UoW.Participants.OfType<InsERT.Mox.BusinessObjects.IBusinessObject>().Where(bo => bo != obiektBiznesowy))
            {
                bledy.AddRange(WypiszBledy(bo));
            }

            return bledy;
        }

        public static IEnumerable<string> WypiszBledy(this InsERT.Mox.BusinessObjects.IBusinessObject obiektBiznesowy)
        {
            List<string> bledy = new List<string>();
            // Each entity-level error adds three lines: the error, the entity's type name and a
            // blank separator. Each member error group adds four: the error, a header, the members
            // joined as Type.member, and a blank. For example, members Nazwa and NIP on an entity
            // of type Foo give "Foo.Nazwa, Foo.NIP".
            foreach (InsERT.Mox.Validation.ITypedDataErrorInfo encjaZBledami in obiektBiznesowy.InvalidData)
            {
                foreach (var e in encjaZBledami.Errors)
                {
                    bledy.Add(e.ToString());
                    bledy.Add(" na encjach:" + encjaZBledami.GetType().Name);
                    bledy.Add("");
                }
                foreach (IGrouping<InsERT.Mox.Validation.IDataError, string> e in encjaZBledami.MemberErrors)
                {                    
                    bledy.Add(e.Key.ToString());
                    bledy.Add(" na polach:");
                    bledy.Add(string.Join(", ", e.Select(b => encjaZBledami.GetType().Name + "." + b)));
                    bledy.Add("");
                }


            }
            return bledy;
        }

        /// <summary>
        /// Returns null for a null element or a missing child, so callers can tell a missing value
        /// from an empty one, and with no name it returns the element's own text.
        /// </summary>
        public static string ElementVal(this XElement xe, XName nazwa=null)
        {
            if (xe == null)
                return null;
            if (nazwa == null)
                return xe.Value;
            XElement ce = xe.Element(nazwa);
            if (ce == null)
                return null;
            return ce.Value;
        }
        /// <summary>
        /// A missing named element, or a missing TaxID, Name, StreetAndNumber, PostalCode or
        /// CityName child, throws inside the try and becomes null, so any returned object has all
        /// five fields filled.
        /// </summary>
        public static SubKontrahent ToSubKontrahent(this XElement xe, XName nazwa = null)
        {
            XElement ce = xe;
            if (xe == null)
                return null;
            try
            {
                if (nazwa != null)
                    ce = xe.Element(nazwa);
                return new SubKontrahent
                {
                    NIP = ce.Element("TaxID").Value,
                    Nazwa = ce.Element("Name").Value,
                    Ulica = ce.Element("StreetAndNumber").Value,
                    KodPocztowy = ce.Element("PostalCode").Value,
                    Miejscowosc = ce.Element("CityName").Value,

                };
            }
            catch
            {
                return null;
            }
        }



        public static TT ReflectTo<T, TT>(this T from, TT to, Boolean NemeSens = false, Boolean TypeSens = false)
        {
            from.GetType().GetProperties().ToList().ForEach(zrodlo =>
            {
                // Names are matched ignoring case unless NemeSens is set, and types must also
                // match when TypeSens is set. SingleOrDefault runs outside the try, so two target
                // properties that differ only in case make the whole call throw.
                PropertyInfo p = to.GetType().GetProperties().SingleOrDefault(x =>
                {
                    if ((NemeSens ? (x.Name == zrodlo.Name) : (x.Name.ToUpper() == zrodlo.Name.ToUpper())))
                    {
                        if (TypeSens == false)
                            return true;

                        return (x.PropertyType == zrodlo.PropertyType);
                    }
                    return false;
                });
                if (p != null)
                {
                    // A failing read, set or conversion, such as a read-only target, leaves that
                    // target property unchanged and the loop moves on.
                    try
                    {
                        p.SetValue(to, Konwertuj(zrodlo.GetValue(from, null), p.PropertyType), null);
                    }
                    catch
                    {
                        //nie przepisujemy 
                    }
                }

            });


            return to;
        }

        /// <summary>
        /// Converts a value for a property of the given type; a nullable type takes its underlying type, or null.
        /// </summary>
        private static object Konwertuj(object wartosc, Type typ)
        {
            var podstawowy = Nullable.GetUnderlyingType(typ);
            // For example, int 5 into a long? property becomes long 5, null into int? stays null,
            // and null into a plain int reaches Convert.ChangeType and throws.
            return podstawowy != null && wartosc == null ? null : Convert.ChangeType(wartosc, podstawowy ?? typ);
        }

        /// <summary>
        /// Uses the same matching and per-property copying as ReflectTo but does not return the
        /// target.
        /// </summary>
        public static void ReflectCopyTo<T, TT>(this T from, TT y, Boolean NemeSens = false, Boolean TypeSens = false)
        {
            from.GetType().GetProperties().ToList().ForEach(zrodlo =>
            {
                PropertyInfo p = y.GetType().GetProperties().SingleOrDefault(x =>
                {
                    if ((NemeSens ? (x.Name == zrodlo.Name) : (x.Name.ToUpper() == zrodlo.Name.ToUpper())))
                    {
                        if (TypeSens == false)
                            return true;

                        return (x.PropertyType == zrodlo.PropertyType);
                    }
                    else
                        return false;
                });
                if (p != null)
                {
                    try
                    {
                        p.SetValue(y, Konwertuj(zrodlo.GetValue(from, null), p.PropertyType), null);
                    }
                    catch
                    {
                        //nie przepisujemy 
                    }
                }

            });
        }
    }

}
