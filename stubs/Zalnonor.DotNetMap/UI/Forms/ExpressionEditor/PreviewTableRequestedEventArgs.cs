// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the expression editor's request for a preview of a table.
using System;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.UI.Forms.ExpressionEditor
{
    /// <summary>Asks for the first limitTo features of the named table; the handler sets FeatureTable.</summary>
    public class PreviewTableRequestedEventArgs : EventArgs
    {
        public PreviewTableRequestedEventArgs(string tableName, int limitTo)
        {
            this.TableName = tableName;
            this.limitTo = limitTo;
        }

        public string TableName { get; private set; }

#pragma warning disable IDE1006
        public int limitTo { get; private set; }
#pragma warning restore IDE1006

        public FeatureTable FeatureTable { get; set; }
    }
}
