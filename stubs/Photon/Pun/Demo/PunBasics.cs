// A stand-in for Photon PUN (the PunBasics demo namespace), written from this project's callers.
namespace Photon.Pun.Demo.PunBasics
{
    // ShopManager opens this namespace and reads nothing from it.
    internal static class PunBasics
    {
    }
}
