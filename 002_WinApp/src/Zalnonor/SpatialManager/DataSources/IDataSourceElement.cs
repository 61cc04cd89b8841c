namespace Zalnonor.SpatialManager.DataSources
{
    using System;

    /// <summary>
    /// What a node of the data sources browser belongs to: a shortcut or a user data source.
    /// </summary>
    public interface IDataSourceElement
    {
        Guid Id { get; }

        string Name { get; }
    }
}
