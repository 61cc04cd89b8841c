/*
 * Event data that carries one feature table, returned to handlers by Table().
 */
using Zalnonor.DotNetMap.Data.Features;

internal sealed class FeatureTableEventArgs : System.EventArgs {
	private FeatureTable table;

	internal FeatureTableEventArgs(FeatureTable table) {
		this.table = table;
	}

	internal FeatureTable Table() {
		return table;
	}
}
