/*
 * Grid column whose cells draw an integer value as a percentage progress bar.
 */
using System.Windows.Forms;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// Колонка для подсветки прогресса загрузки видео/кадров
    /// </summary>
    public sealed class DataGridViewProgressColumn : DataGridViewImageColumn
    {
        #region Constructors

        public DataGridViewProgressColumn()
            : base()
        {
            // New cells in the column are cloned from this template.
            CellTemplate = new DataGridViewProgressCell();
        }
        #endregion
    }

}
