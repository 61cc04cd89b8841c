// Stand-in for the vendor's licence server (activation, refresh, deactivation, support, licence information): it can't be had here, so it refuses every request.
internal static class LicenseServer
{
    internal static bool Accepts(string request, string value)
    {
        return false;
    }
}
