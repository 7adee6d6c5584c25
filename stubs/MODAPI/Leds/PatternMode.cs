// Stand-in for MODAPI's LED pattern mode.
namespace MODAPI.Leds
{
    public enum PatternMode
    {
        Standard,
        User
    }
}
