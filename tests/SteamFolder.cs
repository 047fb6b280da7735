using Microsoft.Win32;
using System;
using System.IO;
using Xunit;

namespace GALVAFEN.Tests
{
    /// <summary>
    /// A temporary Steam folder that HKCU\Software\Valve\Steam points at while a test runs
    /// (Mono keeps the registry in a file). Tests that use it share the "Steam" collection, so they
    /// do not run side by side.
    /// </summary>
    public sealed class SteamFolder : IDisposable
    {
        private readonly object m_OldPath;

        public string Root { get; }

        public SteamFolder()
        {
            Root = Path.Combine(Path.GetTempPath(), "steam-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "config"));
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Valve\Steam"))
            {
                m_OldPath = key.GetValue("SteamPath");
                key.SetValue("SteamPath", Root);
            }
        }

        /// <summary>
        /// A path under the Steam folder, written with '/' whatever the platform.
        /// </summary>
        public string PathOf(string relative)
        {
            return Path.Combine(Root, relative.Replace('\\', '/'));
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Valve\Steam"))
            {
                if (m_OldPath == null)
                {
                    key.DeleteValue("SteamPath", false);
                }
                else
                {
                    key.SetValue("SteamPath", m_OldPath);
                }
            }
            Directory.Delete(Root, true);
        }
    }

    [CollectionDefinition("Steam", DisableParallelization = true)]
    public class SteamCollection
    {
    }
}
