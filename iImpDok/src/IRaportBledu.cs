/*
 * Declares a sink that takes one error message text to report.
 */
namespace i_ImpDok
{
    public interface IRaportBledu
    {
        void Raportuj(string tresc);
    }
}
