/*
 * Keeps a list of per-workstation settings, each one matched by its name, next to a separate
 * legacy settings object. Two current-configuration properties choose where screen and workstation
 * settings go. When no explicit target has been set, both resolve through
 * GetOrCreateWorkstationConfig to the entry for this machine. That entry is created and added to
 * the list on first use, so reading a property can grow the list. Assigning null to either
 * property makes it follow this machine's entry again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Settings with per-workstation parts. Screen (fonts, style) and workstation (paths)
    /// settings go to the configuration of this workstation (Environment.MachineName) unless a
    /// caller points them elsewhere, e.g. the VB6 registry reader at LegacyPresentationConfiguration.
    /// </summary>
    public abstract class ConfigBaseSpecific : ConfigBase
    {
        /// <summary>
        /// Holds at most one entry per name under a case-insensitive comparison, because entries
        /// are only added through GetOrCreateWorkstationConfig.
        /// </summary>
        private readonly List<ConfigWorkstation> workstationConfigurations = new List<ConfigWorkstation>();
        private ConfigBase currentScreenPresentationConfiguration;
        private ConfigBase currentWorkstationPresentationConfiguration;

        protected ConfigBaseSpecific()
        {
            this.LegacyPresentationConfiguration = new ConfigBase();
        }

        public ConfigBase LegacyPresentationConfiguration { get; private set; }

        public ConfigBase CurrentScreenPresentationConfiguration
        {
            get
            {
                // Both getters return the same object when neither has been set, so screen and
                // workstation settings then share one entry.
                return this.currentScreenPresentationConfiguration ?? GetOrCreateWorkstationConfig(Environment.MachineName);
            }
            set
            {
                this.currentScreenPresentationConfiguration = value;
            }
        }

        public ConfigBase CurrentWorkstationPresentationConfiguration
        {
            get
            {
                return this.currentWorkstationPresentationConfiguration ?? GetOrCreateWorkstationConfig(Environment.MachineName);
            }
            set
            {
                this.currentWorkstationPresentationConfiguration = value;
            }
        }

        public IEnumerable<ConfigWorkstation> WorkstationPresentationConfigurations
        {
            get
            {
                // This is the list itself, so entries created later also appear to anyone
                // enumerating it.
                return this.workstationConfigurations;
            }
        }

        public ConfigWorkstation GetOrCreateWorkstationConfig(string client)
        {
            // The lookup trims the name and ignores case, so " pc01 " finds an entry stored as
            // "PC01"; client must not be null.
            var config = this.workstationConfigurations.FirstOrDefault(x => string.Equals(x.ClientConfig, client.Trim(), StringComparison.OrdinalIgnoreCase));
            if (config == null)
            {
                // The name is stored trimmed so that later lookups with padded or differently
                // cased names find this entry.
                config = new ConfigWorkstation { ClientConfig = client.Trim() };
                this.workstationConfigurations.Add(config);
            }
            return config;
        }
    }
}
