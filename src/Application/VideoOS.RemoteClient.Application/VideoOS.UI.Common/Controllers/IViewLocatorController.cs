using System;

namespace VideoOS.UI.Common.Controllers
{
    /// <summary>
    /// Adds the views of view models to the view locator.
    /// </summary>
    public interface IViewLocatorController
    {
        void AddEntry(Type modelType, Type viewType);

        void AddEntry(Type modelType, Type viewType, string context);
    }
}
