// Stand-in for MODAPI's DDR4 LED controller: it drives no device and keeps each controller's
// state in memory. Zones are bit masks, 0x01 to 0x80, 0xff for all.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MODAPI.Leds
{
    public class Ddr4EneGen2
    {
        public static readonly List<KeyValuePair<string, byte>> StandardPatterns = Patterns("Static", "Breathing", "Flashing", "Shift", "Gradient Shift", "Fill", "Stack", "Double Stack", "Motion Point", "Inside Out", "Color Step", "Water Wave (Color Blending)");

        public static readonly List<KeyValuePair<string, byte>> UserPatterns = Patterns("Static", "Breathing", "Flashing");

        /// <summary>
        /// Alpha 0 marks rainbow, apart from every colour a controller shows.
        /// </summary>
        public readonly Color RAINBOW = Color.FromArgb(0, 255, 255, 255);

        private readonly byte[] pattern = new byte[8], brightness = new byte[8], speed = new byte[8];
        private readonly int[] onTime = new int[8], offTime = new int[8];
        private Color color = Color.Black;

        internal Ddr4EneGen2()
        {
        }

        public event Action<Color> ColorChanged;

        public Color Color
        {
            get { return color; }
            private set
            {
                if (color != value)
                {
                    color = value;
                    ColorChanged?.Invoke(value);
                }
            }
        }

        public string FirmwareVersion
        {
            get { return "none (stand-in)"; }
        }

        private PatternMode PatternMode { get; set; }

        private bool HostSyncEnabled { get; set; }

        public void SetBrightness(byte zone, byte brightness, bool apply)
        {
            ForZones(zone, z => this.brightness[z] = brightness);
        }

        public static void SetHostSyncEnabled(IEnumerable<Module> modules, bool enabled)
        {
            ForLeds(modules, leds => leds.HostSyncEnabled = enabled);
        }

        public static void SetPatternMode(IEnumerable<Module> modules, PatternMode mode)
        {
            ForLeds(modules, leds => leds.PatternMode = mode);
        }

        /// <summary>
        /// Null red, green and blue mean rainbow.
        /// </summary>
        public static void SetStandardPattern(IEnumerable<Module> modules, byte pattern, byte? red, byte? green, byte? blue, byte speed)
        {
            ForLeds(modules, leds =>
            {
                leds.Color = red == null ? leds.RAINBOW : Color.FromArgb(red.Value, green.Value, blue.Value);
                ForZones(0xff, z =>
                {
                    leds.pattern[z] = pattern;
                    leds.speed[z] = speed;
                });
            });
        }

        public static void SetColor(IEnumerable<Module> modules, byte zone, byte red, byte green, byte blue)
        {
            ForLeds(modules, leds => leds.Color = Color.FromArgb(red, green, blue));
        }

        public static void SetUserPattern(IEnumerable<Module> modules, byte zone, byte pattern)
        {
            ForLeds(modules, leds => ForZones(zone, z => leds.pattern[z] = pattern));
        }

        public static void SetBrightness(IEnumerable<Module> modules, byte zone, byte brightness, bool apply)
        {
            ForLeds(modules, leds => leds.SetBrightness(zone, brightness, apply));
        }

        public static void SetTiming(IEnumerable<Module> modules, byte zone, int onTime, int offTime)
        {
            ForLeds(modules, leds => ForZones(zone, z =>
            {
                leds.onTime[z] = onTime;
                leds.offTime[z] = offTime;
            }));
        }

        public static void SetSpeed(IEnumerable<Module> modules, byte zone, byte speed, bool apply)
        {
            ForLeds(modules, leds => ForZones(zone, z => leds.speed[z] = speed));
        }

        private static List<KeyValuePair<string, byte>> Patterns(params string[] names)
        {
            return names.Select((name, index) => new KeyValuePair<string, byte>(name, (byte)index)).ToList();
        }

        private static void ForLeds(IEnumerable<Module> modules, Action<Ddr4EneGen2> set)
        {
            foreach (Module module in modules)
            {
                set(module.Leds);
            }
        }

        private static void ForZones(byte zone, Action<int> set)
        {
            for (int z = 0; z < 8; z++)
            {
                if ((zone >> z & 1) != 0)
                {
                    set(z);
                }
            }
        }
    }
}
