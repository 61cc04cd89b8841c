namespace Zalnonor.SpatialManager.Common
{
    /// <summary>
    /// How a data source chosen in the browser is opened.
    /// </summary>
    public enum DefaultOpenModeEnum
    {
        Normal,
        Ask
    }

    /// <summary>
    /// What a layer's source refers to: a file path, a shortcut, a user data source, or a reference
    /// that is missing.
    /// </summary>
    public enum ConnectionReferenceTypes
    {
        None,
        FilePath,
        Shortcut,
        UserDataSource,
        MissingReferenceNotFound,
        MissingReferenceLostShortcut
    }

    /// <summary>
    /// The state of a layer's source found while a map is opened.
    /// </summary>
    public enum ConnectionMode
    {
        SourceExists,
        SetConnection,
        Invalid,
        eLayerNotLoaded,
        eLayerWantedSkiped,
        eReferenceAndProvider,
        eReferenceDataSourceChanged,
        eReferenceOriginalNotFound
    }

    /// <summary>
    /// How the source of a layer was settled: by the program or by the user.
    /// </summary>
    public enum ParameterSet
    {
        Auto,
        Valid,
        Invalid
    }
}
