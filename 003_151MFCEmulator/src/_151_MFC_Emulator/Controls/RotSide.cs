/*
 * A two-valued side selector, with A as the default zero value.
 */
namespace _151_MFC_Emulator.Controls
{
    public enum RotSide
    {
        A,
        V
    }
}
