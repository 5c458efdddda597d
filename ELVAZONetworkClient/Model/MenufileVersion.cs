using System;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Version of the user's menu, as the server states it (login answer, first line of the
    /// menu file).
    /// </summary>
    [Serializable]
    public class MenufileVersion
    {
        public string Version { get; private set; }

        public static MenufileVersion Parse(string text)
        {
            return new MenufileVersion { Version = text == null ? null : text.Trim() };
        }

        public override string ToString()
        {
            return Version;
        }
    }
}
