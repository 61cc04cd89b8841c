/*
 * A dialog for spatial selection: the user picks a feature layer and a spatial operation, and the
 * form selects that layer's features which relate to geometries supplied by outside subscribers.
 * On OK it raises the starting event, then the features-requested event. It builds a filter from
 * the geometries those handlers return and runs the layer table's Select synchronously, with
 * progress and cancellation handled in a per-feature callback. It then raises the ended event and,
 * when features were found, the calculated event. The fields isProcessing, cancelRequested and
 * lastPercent carry state between the OK handler, the cancel path and the progress callback.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using Zalnonor.Common;
using Zalnonor.Common.UI;
using Zalnonor.Common.UI.Forms;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.DotNetMap;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Data.Filters;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Filters.SpatialOperators;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.UI.Controls;

sealed class SpatialSelectionForm : OcForm
{
	/// <summary>
	/// Set when the user confirms stopping; each progress callback copies it into the event's
	/// Cancel flag, and it is cleared before each Select.
	/// </summary>
	bool cancelRequested;
	/// <summary>
	/// Decides whether cancelling asks for confirmation or simply closes the form.
	/// </summary>
	bool isProcessing;
	/// <summary>
	/// Last integer percent shown, so the bar and message pumping only run when the percent
	/// actually changes.
	/// </summary>
	int lastPercent;
	/// <summary>
	/// Features handed back by features-requested subscribers; their geometries become the spatial
	/// filter's operand.
	/// </summary>
	System.Collections.ObjectModel.ReadOnlyCollection<Zalnonor.DotNetMap.Data.Features.Feature> loadedFeatures;
	/// <summary>
	/// Candidate layers; the OK handler finds the chosen one here by name.
	/// </summary>
	System.Collections.ObjectModel.ReadOnlyCollection<Zalnonor.DotNetMap.Map.Layers.FeatureLayer> featureLayers;
	System.EventHandler selectionEnded;
	System.EventHandler selectionStarting;
	System.EventHandler<SelectionCalculatedEventArgs> selectionCalculated;
	System.EventHandler<FeaturesLoadedEventArgs> featuresRequested;
	System.ComponentModel.IContainer components;
	System.Windows.Forms.Button btnOk;
	System.Windows.Forms.Label lblCaption;
	DevComponents.DotNetBar.LabelX lblOperator;
	System.Windows.Forms.CheckBox chkAddToSelection;
	Zalnonor.DotNetMap.UI.Forms.FieldsGroupsByNameSelector cmbSelectableLayers;
	System.Windows.Forms.Button btnCancel;
	System.Windows.Forms.ProgressBar progressBar;
	Zalnonor.DotNetMap.UI.Forms.SpatialQuerySelector spatialQuerySelector;
	Zalnonor.SpatialManager.Common.UI.Controls.AppHeader appHeader;
	System.Windows.Forms.GroupBox grpBox;

	/// <summary>
	/// Controls are created first because every later step touches them; when unlicensed the
	/// constructor throws, so no usable form is returned.
	/// </summary>
	internal SpatialSelectionForm(Zalnonor.DotNetMap.Map.Layers.Layer selectedLayer,
				  System.Collections.ObjectModel.ReadOnlyCollection<Zalnonor.DotNetMap.Map.Layers.FeatureLayer> layers)
	{
		InitializeComponent();

		if (!LicenseGuard.IsLicensed())
		{
			throw LicenseGuard.CreateLicenseException();
		}

		appHeader.AppName = Zalnonor.SpatialManager.Common.ApplicationNames.Fd;
		appHeader.SectionImage = AppHeader.SectionImageType.SpatialSearch;

		// Starts idle: inputs enabled and progress bar hidden.
		SetControlsEnabled(true);

		featureLayers = layers;

		// The layer passed in only names the entry to preselect; the list itself comes from every
		// layer in layers.
		cmbSelectableLayers.LoadObjects(selectedLayer.Name, Zalnonor.DotNetMap.Map.Layers.FeatureLayer.LayerNamesAndFields(layers));
	}

	/// <summary>
	/// While processing, Stop sets cancelRequested so the next progress callback cancels the
	/// Select, and Resume changes nothing; the form stays open in both cases.
	/// </summary>
	void CancelOrClose()
	{
		if (isProcessing)
		{
			string message = Zalnonor.SpatialManager.WinApp.Properties.Resources.strDoYouWantToCancelThisProcess;
			string title =  Zalnonor.SpatialManager.WinApp.Properties.Resources.strQuestion;
			string button1Text = Zalnonor.SpatialManager.WinApp.Properties.Resources.strStop;
			string button2Text = Zalnonor.SpatialManager.WinApp.Properties.Resources.strResume;
			if (OcMessageBox.Show(this, message, title, OcMessageBoxButtons.YesNo, OcMessageBoxIcon.Question, button1Text, button2Text) == OcDialogResult.Yes)
			{
				cancelRequested = true;
				// Cleared at once, so a later call takes the Close path instead of prompting
				// again.
				isProcessing = false;
			}
			return;
		}

		this.Close();
	}

	/// <summary>
	/// The progress bar is visible exactly when inputs are disabled; the Escape handler uses that
	/// visibility as its busy test.
	/// </summary>
	void SetControlsEnabled(bool enabled)
	{
		cmbSelectableLayers.Enabled = enabled;
		spatialQuerySelector.Enabled = enabled;
		chkAddToSelection.Enabled = enabled;
		btnOk.Enabled = enabled;
		progressBar.Visible = !enabled;
	}

	/// <summary>
	/// Lock-free subscribe: combine with the value read, then CompareExchange stores it only if the
	/// field still holds that value; otherwise retry with the newer value.
	/// </summary>
	internal void AddSelectionEnded(System.EventHandler handler)
	{
		System.EventHandler oInitialHandler = this.selectionEnded;
		System.EventHandler oAssumedHandler;
		do
		{
			oAssumedHandler = oInitialHandler;
			System.EventHandler oNewHandler = (System.EventHandler)System.Delegate.Combine(oAssumedHandler, handler);
			oInitialHandler = System.Threading.Interlocked.CompareExchange(ref this.selectionEnded, oNewHandler, oAssumedHandler);
		} while (oInitialHandler != oAssumedHandler);
	}

	/// <summary>
	/// Same retry loop with Delegate.Remove; a handler not in the list leaves it unchanged, and
	/// removing the last one leaves null.
	/// </summary>
	internal void RemoveSelectionEnded(System.EventHandler handler)
	{
		System.EventHandler oInitialHandler = this.selectionEnded;
		System.EventHandler oAssumedHandler;
		do
		{
			oAssumedHandler = oInitialHandler;
			System.EventHandler oNewHandler = (System.EventHandler)System.Delegate.Remove(oAssumedHandler, handler);
			oInitialHandler = System.Threading.Interlocked.CompareExchange(ref this.selectionEnded, oNewHandler, oAssumedHandler);
		} while (oInitialHandler != oAssumedHandler);
	}

	/// <summary>
	/// Does nothing when there are no subscribers.
	/// </summary>
	void OnSelectionEnded(object oSender, EventArgs oArgs)
	{
		if (this.selectionEnded != null)
		{
			this.selectionEnded(oSender, oArgs);
		}
	}

	/// <summary>
	/// Same compare-and-swap subscribe loop as AddSelectionEnded.
	/// </summary>
	internal void AddSelectionStarting(System.EventHandler handler)
	{
		System.EventHandler oInitialHandler = this.selectionStarting;
		System.EventHandler oAssumedHandler;
		do
		{
			oAssumedHandler = oInitialHandler;
			System.EventHandler oNewHandler = (System.EventHandler)System.Delegate.Combine(oAssumedHandler, handler);
			oInitialHandler = System.Threading.Interlocked.CompareExchange(ref this.selectionStarting, oNewHandler, oAssumedHandler);
		} while (oInitialHandler != oAssumedHandler);
	}

	/// <summary>
	/// Same compare-and-swap unsubscribe loop as RemoveSelectionEnded.
	/// </summary>
	internal void RemoveSelectionStarting(System.EventHandler handler)
	{
		System.EventHandler oInitialHandler = this.selectionStarting;
		System.EventHandler oAssumedHandler;
		do
		{
			oAssumedHandler = oInitialHandler;
			System.EventHandler oNewHandler = (System.EventHandler)System.Delegate.Remove(oAssumedHandler, handler);
			oInitialHandler = System.Threading.Interlocked.CompareExchange(ref this.selectionStarting, oNewHandler, oAssumedHandler);
		} while (oInitialHandler != oAssumedHandler);
	}

	void OnSelectionStarting(object oSender, EventArgs oArgs)
	{
		if (this.selectionStarting != null)
		{
			this.selectionStarting(oSender, oArgs);
		}
	}

	/// <summary>
	/// Same compare-and-swap subscribe loop, for the generic calculated event.
	/// </summary>
	internal void AddSelectionCalculated(System.EventHandler<SelectionCalculatedEventArgs> handler)
	{
		System.EventHandler<SelectionCalculatedEventArgs> oInitialHandler = this.selectionCalculated;
		System.EventHandler<SelectionCalculatedEventArgs> oAssumedHandler;
		do
		{
			oAssumedHandler = oInitialHandler;
			System.EventHandler<SelectionCalculatedEventArgs> oNewHandler = (System.EventHandler<SelectionCalculatedEventArgs>)System.Delegate.Combine(oAssumedHandler, handler);
			oInitialHandler = System.Threading.Interlocked.CompareExchange(ref this.selectionCalculated, oNewHandler, oAssumedHandler);
		} while (oInitialHandler != oAssumedHandler);
	}

	/// <summary>
	/// Same compare-and-swap unsubscribe loop, for the generic calculated event.
	/// </summary>
	internal void RemoveSelectionCalculated(System.EventHandler<SelectionCalculatedEventArgs> handler)
	{
		System.EventHandler<SelectionCalculatedEventArgs> oInitialHandler = this.selectionCalculated;
		System.EventHandler<SelectionCalculatedEventArgs> oAssumedHandler;
		do
		{
			oAssumedHandler = oInitialHandler;
			System.EventHandler<SelectionCalculatedEventArgs> oNewHandler = (System.EventHandler<SelectionCalculatedEventArgs>)System.Delegate.Remove(oAssumedHandler, handler);
			oInitialHandler = System.Threading.Interlocked.CompareExchange(ref this.selectionCalculated, oNewHandler, oAssumedHandler);
		} while (oInitialHandler != oAssumedHandler);
	}

	void OnSelectionCalculated(object oSender, SelectionCalculatedEventArgs oArgs)
	{
		if (this.selectionCalculated != null)
		{
			this.selectionCalculated(oSender, oArgs);
		}
	}

	/// <summary>
	/// Same compare-and-swap subscribe loop; these handlers fill the args with features.
	/// </summary>
	internal void AddFeaturesRequested(System.EventHandler<FeaturesLoadedEventArgs> handler)
	{
		System.EventHandler<FeaturesLoadedEventArgs> oInitialHandler = this.featuresRequested;
		System.EventHandler<FeaturesLoadedEventArgs> oAssumedHandler;
		do
		{
			oAssumedHandler = oInitialHandler;
			System.EventHandler<FeaturesLoadedEventArgs> oNewHandler = (System.EventHandler<FeaturesLoadedEventArgs>)System.Delegate.Combine(oAssumedHandler, handler);
			oInitialHandler = System.Threading.Interlocked.CompareExchange(ref this.featuresRequested, oNewHandler, oAssumedHandler);
		} while (oInitialHandler != oAssumedHandler);
	}

	/// <summary>
	/// Same compare-and-swap unsubscribe loop for the features-requested event.
	/// </summary>
	internal void RemoveFeaturesRequested(System.EventHandler<FeaturesLoadedEventArgs> handler)
	{
		System.EventHandler<FeaturesLoadedEventArgs> oInitialHandler = this.featuresRequested;
		System.EventHandler<FeaturesLoadedEventArgs> oAssumedHandler;
		do
		{
			oAssumedHandler = oInitialHandler;
			System.EventHandler<FeaturesLoadedEventArgs> oNewHandler = (System.EventHandler<FeaturesLoadedEventArgs>)System.Delegate.Remove(oAssumedHandler, handler);
			oInitialHandler = System.Threading.Interlocked.CompareExchange(ref this.featuresRequested, oNewHandler, oAssumedHandler);
		} while (oInitialHandler != oAssumedHandler);
	}

	/// <summary>
	/// Subscribers fill oArg, and the form is always passed as sender. A null result becomes an
	/// empty list, so the filter gets zero geometries. With no subscribers, loadedFeatures keeps
	/// its previous value.
	/// </summary>
	void OnFeaturesRequested(object oSender, FeaturesLoadedEventArgs oArg)
	{
		if (this.featuresRequested != null)
		{
			this.featuresRequested(this, oArg);
			if (oArg.Selected() == null)
			{
				loadedFeatures = new System.Collections.Generic.List<Feature>().AsReadOnly();
			}
			else
			{
				loadedFeatures = oArg.Selected();
			}
		}
	}

	/// <summary>
	/// Runs the whole selection on the UI thread; responsiveness during Select comes only from
	/// DoEvents in the progress callback.
	/// </summary>
	void btnOk_Click(object oSender, EventArgs e)
	{
		//Get selected layer
		string layerName = ((System.Collections.Generic.KeyValuePair<string, Zalnonor.DotNetMap.Data.Features.FieldList>)cmbSelectableLayers.SelectedItem).Key;
		FeatureLayer layer = null;
		// No break, so if names repeat the last matching layer wins.
		foreach (FeatureLayer candidate in featureLayers)
		{
			if (candidate.Name.Equals(layerName))
			{
				layer = candidate;
			}
		}

		// When no layer matches, nothing is raised and the form stays as it was.
		if (layer != null)
		{
			//Calculate the spatial selection

			OnSelectionStarting(this, System.EventArgs.Empty);

			isProcessing = true;

			GeometryCollection geometries = new GeometryCollection();
			// The args carry the target layer's SRID, so subscribers can supply geometries in that
			// reference system; Srid must have a value here.
			OnFeaturesRequested(this, new FeaturesLoadedEventArgs(layer.Srid.Value));

			foreach (Feature feature in loadedFeatures)
			{
				geometries.Add(feature.Geometry);
			}

			Filter filter = SpatialOperatorBuilder.GetSpatialFilter(spatialQuerySelector.SelectedSpatialOperation, geometries);
			// Reset before each run so percent and cancel state from an earlier run cannot leak
			// in.
			lastPercent = 0;
			cancelRequested = false;
			SetControlsEnabled(false);
			// Subscribed only around Select, so the callback reports just this run and is not left
			// attached to the layer's table.
			layer.FeatureTable.SelectFeatureProcessed += FeatureTable_SelectFeatureProcessed;
			FeatureTable result = layer.FeatureTable.Select(filter, false, false);
			layer.FeatureTable.SelectFeatureProcessed -= FeatureTable_SelectFeatureProcessed;
			SetControlsEnabled(true);

			OnSelectionEnded(this, System.EventArgs.Empty);

			// A null result closes the form without raising the calculated event.
			if (result == null)
			{
				this.Close();
				return;
			}

			// The checkbox picks Add, which extends the current selection, or New, which replaces
			// it.
			if (result.Count > 0)
			{
				Zalnonor.Common.SelectModes selectMode;

				if (chkAddToSelection.Checked)
				{
					selectMode = Zalnonor.Common.SelectModes.Add;
				}
				else
				{
					selectMode = Zalnonor.Common.SelectModes.New;
				}

				OnSelectionCalculated(this, new SelectionCalculatedEventArgs(result.AsFeatureCol(), selectMode, layer));
				this.Close();
			}
			else
			{
				// On an empty result the form stays open and informs the user, who can change the
				// operation and try again.
				Show();
				Zalnonor.Common.UI.Dialogs.OcMessageBox.Show(this, Zalnonor.SpatialManager.WinApp.Properties.Resources.strThereAreNoSpatiallyRelatedItems, Zalnonor.SpatialManager.WinApp.Properties.Resources.strInformation, OcMessageBoxButtons.OK, OcMessageBoxIcon.Information);
			}

			isProcessing = false;
		}
	}

	void btnCancel_Click(object oSender, EventArgs e)
	{
		CancelOrClose();
	}

	/// <summary>
	/// Example: position 37 of 250 gives 3700 / 250 = 14 percent. The bar only changes when that
	/// integer changes, and DoEvents then pumps messages so Cancel or Escape can be handled
	/// mid-Select.
	/// </summary>
	void FeatureTable_SelectFeatureProcessed(object oSender, FeaturesProcessEventArgs oArgs)
	{
		// Copied on every callback, so a confirmed stop takes effect at the next processed
		// feature.
		oArgs.Cancel = cancelRequested;
		int percent = (int)(oArgs.CurrentPosition * 100 / oArgs.TotalCount);
		if (percent != lastPercent)
		{
			progressBar.Maximum = 100;
			progressBar.Value = percent;
			lastPercent = percent;
			Application.DoEvents();
		}
	}

	/// <summary>
	/// KeyPreview lets the form see Escape first; while busy it routes through the confirmation
	/// prompt.
	/// </summary>
	void SpatialSelectionForm_KeyDown(object oSender, KeyEventArgs e)
	{
		//Close the form
		if (e.KeyCode == Keys.Escape)
		{
			if (progressBar.Visible)
			{
				CancelOrClose();
			}
			else
			{
				this.Close();
			}
		}
	}

	/// <summary>
	/// Disposes designer components before the base form.
	/// </summary>
	protected override void Dispose(bool oDisposing)
	{
		if (oDisposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(oDisposing);
	}

	/// <summary>
	/// Layout comes from resources keyed by the strings here, so those keys must match the resource
	/// file; OK is the AcceptButton, so Enter triggers it.
	/// </summary>
	void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(SpatialSelectionForm));
		this.btnOk = new System.Windows.Forms.Button();
		this.lblCaption = new System.Windows.Forms.Label();
		this.lblOperator = new DevComponents.DotNetBar.LabelX();
		this.chkAddToSelection = new System.Windows.Forms.CheckBox();
		this.cmbSelectableLayers = new Zalnonor.DotNetMap.UI.Forms.FieldsGroupsByNameSelector();
		this.btnCancel = new System.Windows.Forms.Button();
		this.progressBar = new System.Windows.Forms.ProgressBar();
		this.spatialQuerySelector = new Zalnonor.DotNetMap.UI.Forms.SpatialQuerySelector();
		this.appHeader = new Zalnonor.SpatialManager.Common.UI.Controls.AppHeader();
		this.grpBox = new System.Windows.Forms.GroupBox();
		this.grpBox.SuspendLayout();
		this.SuspendLayout();
		//
		//btnOk
		//
		resources.ApplyResources(this.btnOk, "btnOk");
		this.btnOk.Name = "btnOk";
		this.btnOk.UseVisualStyleBackColor = true;
		this.btnOk.Click += new System.EventHandler(btnOk_Click);
		//
		//lblCaption
		//
		resources.ApplyResources(this.lblCaption, "lblCaption");
		this.lblCaption.Name = "lblCaption";
		//
		//lblOperator
		//
		resources.ApplyResources(this.lblOperator, "lblOperator");
		this.lblOperator.BackgroundStyle.Class = "";
		this.lblOperator.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
		this.lblOperator.ForeColor = System.Drawing.Color.Red;
		this.lblOperator.Name = "lblOperator";
		this.lblOperator.TextLineAlignment = System.Drawing.StringAlignment.Near;
		this.lblOperator.WordWrap = true;
		//
		//chkAddToSelection
		//
		resources.ApplyResources(this.chkAddToSelection, "chkAddToSelection");
		this.chkAddToSelection.Name = "chkAddToSelection";
		this.chkAddToSelection.UseVisualStyleBackColor = true;
		//
		//cmbSelectableLayers
		//
		this.cmbSelectableLayers.AllSelected = false;
		resources.ApplyResources(this.cmbSelectableLayers, "cmbSelectableLayers");
		this.cmbSelectableLayers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbSelectableLayers.FormattingEnabled = true;
		this.cmbSelectableLayers.HideContentWhenDisabled = true;
		this.cmbSelectableLayers.Name = "cmbSelectableLayers";
		this.cmbSelectableLayers.SelectAllEnabled = false;
		//
		//btnCancel
		//
		resources.ApplyResources(this.btnCancel, "btnCancel");
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.UseVisualStyleBackColor = true;
		this.btnCancel.Click += new System.EventHandler(btnCancel_Click);
		//
		//prgSelByAttr
		//
		resources.ApplyResources(this.progressBar, "prgSelByAttr");
		this.progressBar.Name = "prgSelByAttr";
		//
		//sparialQuerySelector
		//
		resources.ApplyResources(this.spatialQuerySelector, "sparialQuerySelector");
		this.spatialQuerySelector.Name = "sparialQuerySelector";
		//
		//appHeader
		//
		resources.ApplyResources(this.appHeader, "appHeader");
		this.appHeader.Name = "appHeader";
		//
		//grpBox
		//
		resources.ApplyResources(this.grpBox, "grpBox");
		this.grpBox.Controls.Add(this.cmbSelectableLayers);
		this.grpBox.Controls.Add(this.lblCaption);
		this.grpBox.Name = "grpBox";
		this.grpBox.TabStop = false;
		//
		//SelectBySpatial
		//
		this.AcceptButton = this.btnOk;
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.grpBox);
		this.Controls.Add(this.appHeader);
		this.Controls.Add(this.progressBar);
		this.Controls.Add(this.btnCancel);
		this.Controls.Add(this.btnOk);
		this.Controls.Add(this.chkAddToSelection);
		this.Controls.Add(this.lblOperator);
		this.Controls.Add(this.spatialQuerySelector);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.KeyPreview = true;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "SelectBySpatial";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.KeyDown += new System.Windows.Forms.KeyEventHandler(SpatialSelectionForm_KeyDown);
		this.grpBox.ResumeLayout(false);
		this.grpBox.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
