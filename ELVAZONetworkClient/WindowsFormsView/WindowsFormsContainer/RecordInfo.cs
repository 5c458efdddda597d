using System;

namespace ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer
{
    /// <summary>
    /// Display state of a record of the container.
    /// </summary>
    public class RecordInfo : ICloneable
    {
        /// <summary>
        /// A top-level record, or a sub-record whose parent is expanded.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Height in pixels, set by ContainerRenderer.CalcRowHeights.
        /// </summary>
        public int CurrentHeight { get; set; }

        public bool Selected { get; set; }

        public bool Expanded { get; set; }

        public bool IsSubRecord { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
