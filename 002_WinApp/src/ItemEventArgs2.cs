/// <summary>
/// Event data naming a layer source item, with its name and an enabled flag. Construction throws
/// LicenseGuard's exception when no license is found, and the modified flag and parent stay false
/// and null until their setters run.
/// </summary>
internal sealed class ItemEventArgs2 : System.EventArgs {
	private bool enabled;
	private bool modified;
	private LayerSourceInfo item;
	private string name;
	private LayerSourceInfo parent;

	internal ItemEventArgs2(LayerSourceInfo item, string name, bool enabled) {
		if (!LicenseGuard.IsLicensed()) {
			throw LicenseGuard.CreateLicenseException();
		}
		this.item = item;
		this.name = name;
		this.enabled = enabled;
	}

	internal bool IsEnabled() {
		return enabled;
	}

	internal bool IsModified() {
		return modified;
	}

	internal void SetModified(bool value) {
		modified = value;
	}

	internal LayerSourceInfo Item() {
		return item;
	}

	internal string Name() {
		return name;
	}

	internal LayerSourceInfo Parent() {
		return parent;
	}

	internal void SetParent(LayerSourceInfo value) {
		parent = value;
	}
}
