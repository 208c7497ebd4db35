/*
 * Lists seven register value kinds, each with an explicit integer code from 0 to 6.
 */
using System.Xml.Serialization;

namespace KC200H_Konfigurasyon
{
    public enum TRegisterType
    {
        regShort = 0,
        regUnsignedShort = 1,
        regInteger = 2,
        regUnsignedInteger = 3,
        regLong = 4,
        regUnsignedLong = 5,
        regFloat = 6
    }
}
