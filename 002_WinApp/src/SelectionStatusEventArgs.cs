using System;
using Zalnonor.Common;
using Zalnonor.DotNetMap;
using Zalnonor.DotNetMap.Map.Layers;

public sealed class SelectionStatusEventArgs : EventArgs
{
	bool selectable;
	bool isChecked;
	/// <summary>
	/// -1 means no field is selected.
	/// </summary>
	int fieldIndex = -1; //index of selected item when selection within a field list
	int layerIndex = -1; //index of selected item in case of selection within the layers list

	internal SelectionStatusEventArgs(bool selectable, int layerIndex, int fieldIndex)
	{
		this.selectable = selectable;
		this.layerIndex = layerIndex;
		this.fieldIndex = fieldIndex;
	}

	internal bool IsEnabled()
	{
		return selectable;
	}

	internal bool IsChecked()
	{
		return isChecked;
	}

	internal void SetChecked(bool b)
	{
		if (selectable)
		{
			isChecked = b;
		}
	}

	/// <summary>
	/// Returns the field index, which is -1 when no field is selected.
	/// </summary>
	internal int GetFieldIndex()
	{
		return this.fieldIndex;
	}

	/// <summary>
	/// Returns the layer index, which is -1 when no layer is selected.
	/// </summary>
	internal int GetLayerIndex()
	{
		return this.layerIndex;
	}
}
