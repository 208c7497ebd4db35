/*
 * Empty base class for TParam; it declares no members.
 */
namespace KC200H_Konfigurasyon
{
    public class MyBlock
    {
    }
}
