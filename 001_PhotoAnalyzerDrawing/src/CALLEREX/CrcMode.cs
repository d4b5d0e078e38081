/*
 * Names two bit orders, most significant first or least significant first.
 */
namespace CALLEREX
{
    enum CrcMode
    {
        MSBtoLSB,
        LSBtoMSB
    }

}
