/*
 * Builds one Autofac container on first read of Container from the modules collected so far.
 * Modules must be added before that read; modules added later are never registered in the built
 * container.
 */
using System.Collections.Generic;
using Autofac;
using Autofac.Core;

namespace VideoOS.UI.Common.IoC.DoNotUse
{
    /// <summary>
    /// The application's container, built from the modules added when it is first used.
    /// </summary>
    public static class AutofacContainer
    {
        private static readonly List<IModule> Modules = new List<IModule>();
        private static IContainer _container;

        public static IContainer Container => _container ??= Build();

        public static void AddModules(params IModule[] modules) => Modules.AddRange(modules);

        private static IContainer Build()
        {
            ContainerBuilder builder = new ContainerBuilder();
            foreach (IModule module in Modules)
                builder.RegisterModule(module);
            return builder.Build();
        }
    }
}
