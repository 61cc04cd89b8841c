// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): data providers, their capabilities, connection parameters and events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.Data.Providers
{
    public enum ConnectionState
    {
        Closed = 0,
        Open = 1
    }

    public enum ConnectionMode
    {
        ReadOnly = 0,
        ReadWrite = 1
    }

    /// <summary>A connection whose layers are read again for each view of the map.</summary>
    public interface IConnectionReadByView
    {
    }

    public class ProviderCapabilities
    {
        public bool SupportsSchemas { get; set; }

        public bool SupportsFeatureClasses { get; set; }

        public bool CanInsert { get; set; }
    }

    /// <summary>A kind of data source; it creates the connections to its sources.</summary>
    public abstract class Provider
    {
        public string Key { get; protected set; }

        public string Name { get; protected set; }

        public string Description { get; protected set; }

        public Guid Id { get; protected set; }

        public ProviderCapabilities Capabilites { get; } = new ProviderCapabilities();

        public abstract Connection CreateConnection();

        public abstract Connection CreateConnection(string connectionString, ConnectionMode connectionMode);

        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary>A provider of data kept in files of the given extensions.</summary>
    public abstract class FileProvider : Provider
    {
        protected FileProvider(params string[] extensions)
        {
            this.Extensions = new ReadOnlyCollection<string>(extensions);
        }

        /// <summary>The extensions of its files, with the dot (".shp").</summary>
        public ReadOnlyCollection<string> Extensions { get; }

        public bool CanOpen(string fileName)
        {
            return this.Extensions.Any(e => string.Equals(e, System.IO.Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The providers, found by their key.</summary>
    public class ProviderCollection : Collection<Provider>
    {
        /// <summary>The provider of that key, or null.</summary>
        public Provider this[string key]
        {
            get { return this.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class ConnectionConfigItem
    {
        public ConnectionConfigItem(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public string Key { get; }

        public string Value { get; set; }
    }

    /// <summary>The parameters of a connection; written as "Key=Value;" pairs.</summary>
    public class ConnectionParameterCollection : KeyedCollection<string, ConnectionConfigItem>
    {
        public ConnectionParameterCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public bool ContainsKey(string key)
        {
            return this.Contains(key);
        }

        protected override string GetKeyForItem(ConnectionConfigItem item)
        {
            return item.Key;
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            foreach (ConnectionConfigItem item in this)
            {
                text.Append(item.Key).Append('=').Append(item.Value).Append(';');
            }
            return text.ToString();
        }

        /// <summary>Splits "Key=Value;Key=Value" text into its pairs (a piece without '=' gets an empty key).</summary>
        public static List<KeyValuePair<string, string>> Parse(string text)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            foreach (string piece in (text ?? string.Empty).Split(';'))
            {
                if (piece.Trim().Length == 0)
                {
                    continue;
                }
                int equals = piece.IndexOf('=');
                pairs.Add(equals < 0
                    ? new KeyValuePair<string, string>(string.Empty, piece.Trim())
                    : new KeyValuePair<string, string>(piece.Substring(0, equals).Trim(), piece.Substring(equals + 1).Trim()));
            }
            return pairs;
        }
    }

    public class FeatureProcessedEventArgs : EventArgs
    {
        public FeatureProcessedEventArgs(Feature feature, long position, long totalCount)
        {
            this.Feature = feature;
            this.Position = position;
            this.TotalCount = totalCount;
        }

        public Feature Feature { get; }

        public long Position { get; }

        public long TotalCount { get; }

        /// <summary>Set by a handler to stop the process.</summary>
        public bool Cancel { get; set; }
    }

    public class StepStartedEventArgs : EventArgs
    {
        public StepStartedEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message { get; }
    }

    public class WarningExceptionThrownEventArgs : EventArgs
    {
        public WarningExceptionThrownEventArgs(Exception exception)
        {
            this.Exception = exception;
        }

        public Exception Exception { get; }

        public string Message
        {
            get { return this.Exception.Message; }
        }
    }
}
