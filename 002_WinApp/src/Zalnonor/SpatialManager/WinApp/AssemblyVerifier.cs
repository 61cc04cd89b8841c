/*
 * Each method here does no work of its own. It packs its arguments into an object array and passes
 * them to cvs on the proxy from ServiceBootstrap.GetProxy, together with the stream from
 * ServiceBootstrap.GetResourceStream and a fixed string key. It then casts the returned object to
 * its declared type. Only IsAssemblyValid is visible outside the class.
 */
namespace Zalnonor.SpatialManager.WinApp
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;

    internal sealed class AssemblyVerifier
    {
        /// <summary>
        /// Returns the unboxed bool from the proxy call. A null or non-bool result makes the cast
        /// throw instead of yielding false.
        /// </summary>
        internal static bool IsAssemblyValid(Assembly assembly, string[] names)
        {
            return (bool)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "Jpi)tG^4UZ", new object[2]
            {
        assembly,
        names
            });
        }

        private static VerificationResult Verify(Assembly assembly, string[] names)
        {
            return (VerificationResult)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "%=N\\TG^4UW", new object[2]
            {
        assembly,
        names
            });
        }

        private static bool HasValidSignature(Assembly assembly)
        {
            return (bool)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "F+&LeG^4UM", new object[1] { assembly });
        }

        private static X509Certificate2 LoadCertificate(string path)
        {
            return (X509Certificate2)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "6[aE5G^4UL", new object[1] { path });
        }

        private static bool MatchesCriteria(X509Certificate2 certificate, CertificateCriteria criteria)
        {
            return (bool)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "-@L>mG^4UP", new object[2] { certificate, criteria });
        }

        private static Dictionary<string, string> ParseDistinguishedName(string name)
        {
            return (Dictionary<string, string>)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), ":OR\\AG^4UA", new object[1] { name });
        }

        private static List<string> SplitComponents(string name)
        {
            return (List<string>)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "P^S\"1G^4U3", new object[1] { name });
        }

        private static int IndexOfUnquoted(string text, char separator)
        {
            // The char separator is boxed into the argument array. The result is unboxed as int,
            // so the proxy must return exactly an int; any other boxed type throws.
            return (int)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "YC1kLG^4U.", new object[2]
            {
        text,
        separator
            });
        }

        private static string Unquote(string text)
        {
            return (string)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "kC%f/G^4U2", new object[1] { text });
        }

        private static bool IsCertificateTrusted(X509Certificate2 certificate)
        {
            return (bool)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "7X]`8G^4Tq", new object[1] { certificate });
        }

        /// <summary>
        /// Cast target for the result of Verify; it holds a single private flag.
        /// </summary>
        private sealed class VerificationResult
        {
            private bool isValid;
        }

        /// <summary>
        /// Argument type passed to MatchesCriteria; its one private field holds an array of names.
        /// </summary>
        private sealed class CertificateCriteria
        {
            private string[] subjectNames;
        }
    }
}
