/// <summary>
/// What a map tab is saved as: its name, and the connection string and label of the data source
/// that holds its layers (empty for a map kept in a file).
/// </summary>
internal sealed class ConnectionDefinition
{
    internal string Name;
    private string connectionString;
    private string label;

    internal ConnectionDefinition(string name, string connectionString, string label)
    {
        this.Name = name;
        this.connectionString = connectionString;
        this.label = label;
    }

    internal string GetConnectionString()
    {
        return this.connectionString;
    }

    internal string GetLabel()
    {
        return this.label;
    }
}
