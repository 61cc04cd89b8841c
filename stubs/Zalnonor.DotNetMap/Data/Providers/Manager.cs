// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the provider manager, which finds the providers and creates connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Zalnonor.Common;

namespace Zalnonor.DotNetMap.Data.Providers
{
    /// <summary>
    /// Holds the providers: those of this library and those of the provider assemblies
    /// (Zalnonor.DotNetMap.Data.Providers.*.dll) beside it.
    /// </summary>
    public class Manager
    {
        private const string ProviderAssemblyPattern = "Zalnonor.DotNetMap.Data.Providers.*.dll";

        public Manager()
        {
            this.Providers = new ProviderCollection();
            this.Add(typeof(Manager).Assembly);
            string folder = Path.GetDirectoryName(new Uri(typeof(Manager).Assembly.CodeBase).LocalPath);
            foreach (string file in Directory.GetFiles(folder, ProviderAssemblyPattern))
            {
                this.Add(Assembly.LoadFrom(file));
            }
        }

        public ProviderCollection Providers { get; }

        /// <summary>The provider of the files of that name's extension, or null.</summary>
        public FileProvider GetFileProvider(string fileName)
        {
            return this.Providers.OfType<FileProvider>().FirstOrDefault(p => p.CanOpen(fileName));
        }

        /// <summary>
        /// A connection for "Provider=KEY;..." text, or for a file path (taken by the provider of its
        /// extension). Null when no provider takes it.
        /// </summary>
        public Connection CreateConnection(string connectionString, ConnectionMode connectionMode)
        {
            KeyValuePair<string, string> key = ConnectionParameterCollection.Parse(connectionString)
                .FirstOrDefault(p => string.Equals(p.Key, "Provider", StringComparison.OrdinalIgnoreCase));
            Provider provider = key.Key != null ? this.Providers[key.Value] : this.GetFileProvider(connectionString);
            return provider == null ? null : provider.CreateConnection(connectionString, connectionMode);
        }

        public Connection CreateConnection(FileAdapter file, ConnectionMode connectionMode)
        {
            FileProvider provider = this.GetFileProvider(file.FullName);
            return provider == null ? null : provider.CreateConnection(file.FullName, connectionMode);
        }

        private void Add(Assembly assembly)
        {
            foreach (Type type in assembly.GetExportedTypes())
            {
                if (typeof(Provider).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null
                    && this.Providers.All(p => p.GetType() != type))
                {
                    this.Providers.Add((Provider)Activator.CreateInstance(type));
                }
            }
        }
    }
}
