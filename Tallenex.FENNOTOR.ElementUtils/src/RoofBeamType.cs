/*
 * Seven beam kinds, valued zero to six in listed order.
 */
namespace Tallenex.FENNOTOR.ElementUtils
{
    public enum RoofBeamType
    {
        Rafter,
        Hip,
        Valley,
        Ridge,
        Trimer,
        Girder,
        Sleeper
    }
}
