/*
 * Contract for pages that expose a single InitPage setup step.
 */
namespace Valbeno.MobileApp.Lib
{
    interface IValbenoPage
    {
        void InitPage();
    }
}
