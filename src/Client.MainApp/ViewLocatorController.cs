/*
 * Registers view-model-to-view mappings on a ViewLocator by appending entries to its
 * ViewLocatorEntries list, exposed through IViewLocatorController; the two-argument overload uses
 * a null context.
 */
using System;

using VideoOS.UI.Common.Controllers;
using VideoOS.UI.Common.WPF.Utils.MvvmHelpers;

namespace VideoOS.RemoteClient.MainApp
{
	internal class ViewLocatorController : IViewLocatorController
	{
		private readonly ViewLocator _viewLocator;

		internal ViewLocatorController(ViewLocator viewLocator)
		{
			_viewLocator = viewLocator;
		}

		public void AddEntry(Type modelType, Type viewType)
		{
			AddEntry(modelType, viewType, null);
		}

		public void AddEntry(Type modelType, Type viewType, string context)
		{
			// Appends without checking for an identical existing mapping, so repeated calls add
			// duplicate entries.
			_viewLocator.ViewLocatorEntries.Add(new ViewLocatorEntry
			{
				ViewModelType = modelType,
				ViewType = viewType,
				Context = context
			});
		}
	}
}
