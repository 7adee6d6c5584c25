/*
 * Abstract base for LED selector controls; each subclass supplies a settable list of modules.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MODAPI;
using System.Collections;

namespace MOD.Controls.Led
{
    public abstract class LedSelector : UserControl
    {
        public abstract IList<Module> Modules { get; set; }
    }
}
