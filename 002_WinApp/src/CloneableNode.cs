/*
 * Value holder carrying a DataValue reference and a tag. Copying and cloning share the referenced
 * node rather than duplicating it.
 */
using System;

sealed class CloneableNode : ValueHolderBase
{
    private DataValue node;

    public DataValue CurrentNode()
    {
        return node;
    }

    public void CurrentNode(DataValue value)
    {
        node = value;
    }

    public override DataValue CopyFrom(DataValue other)
    {
        SetTag(other.GetTag());
        // Only kind 2 is accepted and cast to CloneableNode. Any other kind throws after the tag
        // has already been copied.
        if (other.GetKind() == 2)
            CurrentNode(((CloneableNode)other).CurrentNode());
        else
            throw new ArgumentOutOfRangeException();
        return this;
    }

    public override DataValue Clone()
    {
        var clone = new CloneableNode();
        clone.CurrentNode(CurrentNode());
        clone.SetTag(GetTag());
        return clone;
    }
}
