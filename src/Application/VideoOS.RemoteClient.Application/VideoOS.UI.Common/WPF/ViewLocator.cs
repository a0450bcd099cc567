/*
 * Pairs view model types with view types and a context string, kept as a plain list of entries.
 */
using System;
using System.Collections.Generic;

namespace VideoOS.UI.Common.WPF.Utils.MvvmHelpers
{
    /// <summary>
    /// Which view shows which view model.
    /// </summary>
    public class ViewLocator
    {
        public List<ViewLocatorEntry> ViewLocatorEntries { get; } = new List<ViewLocatorEntry>();
    }

    public class ViewLocatorEntry
    {
        public Type ViewModelType { get; set; }

        public Type ViewType { get; set; }

        public string Context { get; set; }
    }
}
