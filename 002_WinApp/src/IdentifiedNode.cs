/// <summary>
/// DataValue that holds an integer id given at construction.
/// </summary>
sealed class IdentifiedNode : DataValue
{
    private int id;

    public IdentifiedNode(int id)
    {
        this.id = id;
    }
}
