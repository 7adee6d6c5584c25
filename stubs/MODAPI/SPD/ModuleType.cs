// Stand-in for MODAPI's DRAM device type, SPD byte 2.
namespace MODAPI.SPD
{
    public enum ModuleType : byte
    {
        DDR3 = 0x0B,
        DDR4 = 0x0C
    }
}
