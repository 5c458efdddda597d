using System;

/// <summary>
/// Класс Контейнер информация о столбце
/// </summary>
namespace ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer
{
    /// <summary>
    /// Класс информации о столбце.
    /// </summary>
    public class ColumnInfo : ICloneable
    {
        /// <summary>
        /// Свойство - текущая ширина столбца в пикселах.
        /// </summary>
        public int CurrentWidth { get; set; }

        /// <summary>
        /// Свойство - флаг присутствия ручной ширины столбца в конфигурационном файле.
        /// </summary>
        public bool ManualWidth { get; set; }

        /// <summary>
        /// Свойство - видимость столбца.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        public ColumnInfo()
        {
            // A new column starts visible; CurrentWidth starts at zero and ManualWidth at false.
            this.Visible = true;
        }

        #region Члены ICloneable

        /// <summary>
        /// All fields are value types, so the copy shares nothing with the source and changing one
        /// never affects the other.
        /// </summary>
        public object Clone()
        {
            // Built through the constructor, then Visible is overwritten with the source value, so
            // hidden columns stay hidden.
            ColumnInfo columnInfo = new ColumnInfo();
            columnInfo.CurrentWidth = this.CurrentWidth;
            columnInfo.ManualWidth = this.ManualWidth;
            columnInfo.Visible = this.Visible;
            return columnInfo;
        }

        #endregion
    }
}
