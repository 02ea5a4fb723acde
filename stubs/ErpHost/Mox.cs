// Stand-in for the ERP host's business-object framework (InsERT.Mox.*): only what this project calls,
// written from those calls. Not the host's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using InsERT.Mox.BusinessObjects;
using InsERT.Mox.ObiektyBiznesowe;
using InsERT.Mox.Validation;

namespace InsERT.Mox.Validation
{
    public interface IDataError { }

    public interface ITypedDataErrorInfo
    {
        IEnumerable<IDataError> Errors { get; }
        IEnumerable<IGrouping<IDataError, string>> MemberErrors { get; }
    }

    internal class BladDanych : IDataError
    {
        public static readonly BladDanych Wymagane = new BladDanych("Pole jest wymagane.");
        private readonly string tresc;
        public BladDanych(string tresc) { this.tresc = tresc; }
        public override string ToString() => tresc;
    }
}

namespace InsERT.Mox.BusinessObjects
{
    public interface IBusinessObject
    {
        IEnumerable<ITypedDataErrorInfo> InvalidData { get; }
    }

    public interface IGetUnitOfWork
    {
        UnitOfWork UnitOfWork { get; }
    }

    /// <summary>
    /// The business objects of one handle that are still open (not disposed).
    /// </summary>
    public class UnitOfWork
    {
        internal readonly List<object> Uczestnicy = new List<object>();
        public IEnumerable<object> Participants => Uczestnicy;
    }
}

namespace InsERT.Mox.ObiektyBiznesowe
{
    public interface IObiektBiznesowy : IDisposable
    {
        bool Zapisz();
    }

    public interface IObiektBiznesowy<T> : IObiektBiznesowy
    {
        T Dane { get; }
    }

    /// <summary>
    /// Edits one entity; Zapisz checks it and, when valid, stores it in the handle's data.
    /// </summary>
    internal class ObiektBiznesowy<T> : IObiektBiznesowy<T>, IBusinessObject, IGetUnitOfWork where T : Encja
    {
        protected readonly Uchwyt Uchwyt;

        public ObiektBiznesowy(Uchwyt uchwyt, T dane)
        {
            Uchwyt = uchwyt;
            Dane = dane;
            UnitOfWork.Uczestnicy.Add(this);
        }

        public T Dane { get; }
        public UnitOfWork UnitOfWork => Uchwyt.JednostkaPracy;
        public IEnumerable<ITypedDataErrorInfo> InvalidData => new[] { Dane }.Where(e => e.Bledy.Count > 0 || e.BledyPol.Count > 0);

        public virtual bool Zapisz()
        {
            Dane.Bledy.Clear();
            Dane.BledyPol.Clear();
            Dane.Sprawdz();
            if (InvalidData.Any())
                return false;
            Uchwyt.Zachowaj(Dane);
            return true;
        }

        public void Dispose() => UnitOfWork.Uczestnicy.Remove(this);
    }
}
