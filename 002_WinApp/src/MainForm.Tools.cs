using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zalnonor.DotNetMap.CS;
using Zalnonor.DotNetMap.CS.CoordinateOperations;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Geolocation;
using Zalnonor.DotNetMap.Map.Layers;

/// <summary>
/// The tool jobs of the main window that act on what a form hands back: the save question of the
/// modified layers and the reverse geocoding of a layer's features.
/// </summary>
internal sealed partial class MainForm
{
    /// <summary>Set by Escape while a map loads; the loading dialog is shown at the next feature.</summary>
    private bool loadingCancelRequested;

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape && this.isProcessing)
        {
            this.loadingCancelRequested = true;
        }
        base.OnKeyDown(e);
    }

    /// <summary>
    /// After an Escape while a map loads, the loading dialog asks whether the loading of the layer
    /// stops (it is cancelled) or goes on.
    /// </summary>
    private void AskLoadingCancel(FeatureProgressEventArgs e)
    {
        if (!this.loadingCancelRequested)
        {
            return;
        }
        this.loadingCancelRequested = false;
        using (LoadingCancelDialog dialog = new LoadingCancelDialog(e.GetLayerName(), this.StatusLabel.Text))
        {
            dialog.ShowDialog(this);
            // A drawing option picked goes on loading; None is the confirmed cancel.
            e.SetCancelled(dialog.GetResult() == Zalnonor.Common.UI.Forms.ConnectionMode.None);
        }
    }

    /// <summary>
    /// Asks which modified layers of the maps are saved (a group per map); each checked layer is
    /// written back to its data source. With no modified layer nothing is asked and No is given.
    /// </summary>
    private DialogResult SaveModifiedLayers(IEnumerable<MapWorkspaceControl> maps, bool allowCancel)
    {
        using (LayerSelectionForm form = new LayerSelectionForm(allowCancel))
        {
            bool modified = false;
            foreach (MapWorkspaceControl map in maps)
            {
                Guid group = Guid.NewGuid();
                bool grouped = false;
                foreach (ConnectedLayer source in map.CopySources().Values)
                {
                    if (source.IsModified())
                    {
                        if (!grouped)
                        {
                            form.AddGroup(group, map.GetMapName());
                            grouped = true;
                        }
                        form.AddItem(group, source);
                        modified = true;
                    }
                }
            }
            if (!modified)
            {
                return DialogResult.No;
            }
            // UpdateTable answers true when the writing was cancelled: the layer stays modified and
            // the question stays open.
            form.AddItemCheckedHandler((s, e) =>
            {
                e.Cancel = e.GetLayer().UpdateTable();
                if (!e.Cancel)
                {
                    e.GetLayer().SetModified(false);
                }
            });
            DialogResult result = form.ShowDialog(this);
            this.RefreshAll();
            return result;
        }
    }

    /// <summary>
    /// Asks the provider for the address of each feature of the layer (its point, or the centre of
    /// other shapes, in WGS84); each address type given back becomes a text field of the layer.
    /// </summary>
    private void ReverseGeocode(GeolocationProviderManager provider, FeatureLayer layer, List<string> types)
    {
        FeatureTable table = layer.FeatureTable;
        int srid = table.SourceSrid.Value;
        CoordinateTransformation transformation = srid > 0 && srid != 4326 ? new CoordinateTransformation(CoordinateReferenceSystemCollection.GetCrs(srid), CoordinateReferenceSystemCollection.GetCrs(4326)) : null;
        foreach (Feature feature in table)
        {
            if (feature.Geometry == null)
            {
                continue;
            }
            NetTopologySuite.Geometries.Point centre = feature.Geometry.ToNts().Centroid;
            double[] lonLat = transformation == null ? new[] { centre.X, centre.Y } : transformation.Apply(centre.X, centre.Y);
            foreach (KeyValuePair<string, string> part in provider.ReverseGeocode(lonLat[1], lonLat[0], types))
            {
                table.AddField(new Field(part.Key, DataType.String, 255, null, false, true));
                feature.Properties[part.Key].Value = part.Value;
            }
        }
        ConnectedLayer source = this.ActiveMap.FindSourceByName(layer.Name);
        if (source != null)
        {
            source.SetModified(true);
        }
    }

    /// <summary>The change count of each layer's table, taken before a form edits values.</summary>
    private static Dictionary<ConnectedLayer, int> CountChanges(MapWorkspaceControl map)
    {
        Dictionary<ConnectedLayer, int> counts = new Dictionary<ConnectedLayer, int>();
        foreach (ConnectedLayer source in map.CopySources().Values)
        {
            counts[source] = source.GetLayer().FeatureTable.ChangesCount;
        }
        return counts;
    }

    /// <summary>
    /// The layers whose tables took changes since the counts, or that hold the features of the given
    /// table (the layer's own table, or a table of its selected features), are modified.
    /// </summary>
    private static void MarkChanged(Dictionary<ConnectedLayer, int> counts, FeatureTable table)
    {
        foreach (KeyValuePair<ConnectedLayer, int> count in counts)
        {
            FeatureTable current = count.Key.GetLayer().FeatureTable;
            if (current.ChangesCount != count.Value || (table != null && table.Count > 0 && current.IndexOf(table[0]) >= 0))
            {
                count.Key.SetModified(true);
            }
        }
    }
}
