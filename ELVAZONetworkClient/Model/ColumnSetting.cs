/*
 * Serializable settings record holding one column's index, name and width.
 */
using System;

namespace ELVAZO.NetworkClient.Model
{
    [Serializable]
    public class ColumnSetting
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public int Width { get; set; }
    }
}
