namespace ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer
{
    /// <summary>
    /// How a printed container is scaled (stored as ConfigPresentationMask.ContainerPrintScaleMode).
    /// </summary>
    public enum ScaleMode
    {
        /// <summary>
        /// No zoom: the table is spread over as many pages as it needs.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// All columns fit the page width.
        /// </summary>
        ColumnsFit = 1,

        /// <summary>
        /// All records fit the page height.
        /// </summary>
        RecordsFit = 2,

        /// <summary>
        /// The whole table fits one page.
        /// </summary>
        Page = 3
    }
}
