// Stand-in for MODAPI's motherboard: its DIMMs are the *.spd dumps in the folder that the
// environment variable MODAPI_DIMMS names, in file-name order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MODAPI
{
    public class Motherboard
    {
        private static Motherboard instance;

        private Motherboard()
        {
            string folder = Environment.GetEnvironmentVariable("MODAPI_DIMMS");
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.spd") : new string[0];
            if (files.Length == 0)
            {
                throw new InvalidOperationException("No memory modules were found: MODAPI_DIMMS names no folder with .spd files.");
            }
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            Modules = files.Select(file => new Module(file)).ToList();
        }

        public static Motherboard Instance
        {
            get { return instance ?? (instance = new Motherboard()); }
        }

        public IList<Module> Modules { get; }
    }
}
