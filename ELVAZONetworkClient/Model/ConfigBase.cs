using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Settings as key/value texts. Values the client changes (SetModified) are remembered until
    /// GetModifiedValuesAndReset hands them on (to the server as CCS or to the registry); values
    /// from the server (SetValue) are not.
    /// </summary>
    public class ConfigBase
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly List<string> modifiedKeys = new List<string>();

        /// <summary>
        /// The stored text, null when the key is not set.
        /// </summary>
        public string Get(string key)
        {
            string value;
            return this.values.TryGetValue(key.Trim(), out value) ? value : null;
        }

        /// <summary>
        /// Stores a value received from the server.
        /// </summary>
        public void SetValue(string key, string value)
        {
            this.values[key.Trim()] = value;
            this.modifiedKeys.Remove(key.Trim());
        }

        /// <summary>
        /// Stores a value changed on the client.
        /// </summary>
        public void SetModified(string key, string value)
        {
            this.values[key.Trim()] = value;
            if (!this.modifiedKeys.Contains(key.Trim()))
            {
                this.modifiedKeys.Add(key.Trim());
            }
        }

        public bool HasModified()
        {
            return this.modifiedKeys.Count > 0;
        }

        /// <summary>
        /// The values changed since the last call, in the order they were first changed.
        /// </summary>
        public IDictionary<string, string> GetModifiedValuesAndReset()
        {
            var result = new Dictionary<string, string>();
            foreach (var key in this.modifiedKeys)
            {
                result[key] = this.values[key];
            }
            this.modifiedKeys.Clear();
            return result;
        }
    }

    /// <summary>
    /// The settings of one workstation (CCG/CCS field "workstation").
    /// </summary>
    public class ConfigWorkstation : ConfigBase
    {
        public string ClientConfig { get; set; }
    }
}
