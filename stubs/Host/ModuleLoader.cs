// Part of the stand-in for the IDE (not in the project): finds the plug-in modules the way their attributes say,
// through MEF over the plug-in assemblies beside the program, with the host object exported to them under each
// interface it implements.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace JalmenexHost
{
    public static class ModuleLoader
    {
        public static IList<Lazy<IModule, IDictionary<string, object>>> Load(ModuleHost host, string directory)
        {
            var container = new CompositionContainer(new DirectoryCatalog(directory, "*.dll"));
            var batch = new CompositionBatch();
            foreach (var contract in host.GetType().GetInterfaces())
            {
                var metadata = new Dictionary<string, object> { { "ExportTypeIdentity", AttributedModelServices.GetTypeIdentity(contract) } };
                batch.AddExport(new Export(AttributedModelServices.GetContractName(contract), metadata, () => host));
            }
            container.Compose(batch);
            return container.GetExports<IModule, IDictionary<string, object>>().ToList();
        }
    }
}
