/// <summary>
/// Holds two LayerSourceInfo values, each stored as the result of its own Clone cast with as, so a
/// Clone returning another type leaves that field null. Construction throws the license guard's
/// exception when no license is present, and the getters return the stored instances.
/// </summary>
sealed class EnvelopePair
{
    private LayerSourceInfo first;
    private LayerSourceInfo second;

    internal EnvelopePair(LayerSourceInfo firstSource, LayerSourceInfo secondSource)
    {
        if (!LicenseGuard.IsLicensed())
        {
            throw LicenseGuard.CreateLicenseException();
        }
        this.first = (firstSource.Clone() as LayerSourceInfo);
        this.second = (secondSource.Clone() as LayerSourceInfo);
    }

    internal LayerSourceInfo GetFirst()
    {
        return this.first;
    }

    internal LayerSourceInfo GetSecond()
    {
        return this.second;
    }
}
