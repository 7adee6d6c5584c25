// Stand-in for MODAPI's memory module: its SPD is a .spd dump, and its thermal sensor reads one
// plain number (°C) from the .temp file beside that dump.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using MODAPI.Leds;
using MODAPI.SPD;

namespace MODAPI
{
    public class Module
    {
        private readonly string temperatureFile;
        private decimal temperature;
        private int temperatureUpdateRate;
        private Timer temperatureTimer;

        internal Module(string spdFile)
        {
            Name = Path.GetFileNameWithoutExtension(spdFile);
            Spd = new Spd(File.ReadAllBytes(spdFile));
            temperatureFile = Path.ChangeExtension(spdFile, ".temp");
            if (HasLeds)
            {
                Leds = new Ddr4EneGen2();
            }
        }

        public string Name { get; set; }

        public Spd Spd { get; }

        public bool HasTemperatureSensor
        {
            get { return (Spd.Byte[14] & 0x80) != 0; }
        }

        /// <summary>
        /// The stand-in's rule: a module has LEDs when its LED generation (SPD byte 423) is not 0.
        /// </summary>
        public bool HasLeds
        {
            get { return Spd.Byte[423] != 0; }
        }

        public Ddr4EneGen2 Leds { get; }

        public event Action<Module, decimal> TemperatureChanged;

        /// <summary>
        /// Reads the sensor; while the .temp file is missing or unreadable the last reading stays.
        /// </summary>
        public decimal Temperature
        {
            get
            {
                decimal reading;
                if (File.Exists(temperatureFile) && decimal.TryParse(File.ReadAllText(temperatureFile).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out reading))
                {
                    temperature = reading;
                }
                return temperature;
            }
        }

        /// <summary>
        /// Above 0 the sensor is polled at this rate in ms and TemperatureChanged is raised when the
        /// reading changes; 0 stops the polling.
        /// </summary>
        public int TemperatureUpdateRate
        {
            get { return temperatureUpdateRate; }
            set
            {
                temperatureUpdateRate = value;
                if (temperatureTimer == null)
                {
                    temperatureTimer = new Timer(PollTemperature);
                }
                int period = value > 0 ? value : Timeout.Infinite;
                temperatureTimer.Change(period, period);
            }
        }

        private void PollTemperature(object state)
        {
            decimal last = temperature;
            if (Temperature != last)
            {
                TemperatureChanged?.Invoke(this, temperature);
            }
        }
    }
}
