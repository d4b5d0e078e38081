/*
 * Units a speed may be given in: kilometers, meters or nautical miles.
 */
namespace _151_MFC_Emulator.Controls
{
    public enum MarineSpeedUnits
    {
        Kilometers,
        Meters,
        NauticalMiles
    }
}
