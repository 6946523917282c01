using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// Дочерняя ячейка для подсветки прогресса загрузки видео/кадров
    /// </summary>
    public sealed class DataGridViewProgressCell : DataGridViewImageCell
    {
        private const string PERCENT_SIGN = "%"; 

        #region Fields

        private static readonly Point   _barTopOffset = new Point(2, 2);
        private static readonly Point   _barBottomOffset = new Point(-5, -5);
        public static readonly Color    ProgressColor = Color.FromArgb(163, 242, 189);
        private static readonly Image   _emptyImage = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        #endregion

        #region Constructors

        public DataGridViewProgressCell()
            : base()
        {
            ValueType = typeof(int);
        }
        #endregion

        #region Methods

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // The cell draws its own content in Paint, so a 1x1 transparent image is returned to
            // stop the image cell from drawing its default placeholder.
            return _emptyImage;
        }

        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // A null value, such as a newly added row, is shown as 0%. Any value that is not a
            // boxed int throws here.
            int progress = ((value != null) ? (int)value : 0);
            var sProgress = progress.ToString(CultureInfo.InvariantCulture);
            float percentage = ((float)progress / 100.0f); // Need to convert to float before division; otherwise C# returns int which is 0 for anything but 100%.
            Brush foreColorBrush = new SolidBrush(cellStyle.ForeColor);

            cellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // Call the base class method to paint the default cell appearance.
            base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);

            // The text is centred by hand. For example, a 100-pixel cell with text 30 pixels wide
            // starts the text at X + 35.
            int width, height;
            var sizeOfText = g.MeasureString(sProgress, cellStyle.Font);
            width = (int) sizeOfText.Width;
            height = (int) g.MeasureString(sProgress, cellStyle.Font).Height;
           
            // The bar spans from 2 px inside the left edge. At 50% in a 100-px cell the bar is
            // 0.5*100-5 = 45 px wide and cellBounds.Height-5 high.
            if (percentage > 0.0)
            {
                // Draw the progress bar and the text.
                using (var progressBrush = new SolidBrush(ProgressColor))
                    g.FillRectangle(progressBrush, cellBounds.X + _barTopOffset.X,
                        cellBounds.Y + _barTopOffset.Y, Convert.ToInt32((percentage * cellBounds.Width + _barBottomOffset.X)),
                        cellBounds.Height + _barBottomOffset.Y);
            }         

            // When the current row is selected and there is no bar, the selection foreground
            // colour is used so the text stays readable on the highlight. Once a bar is drawn, the
            // normal foreground colour is used on the light green, as it is without a current row.
            using (var selectionBrush = new SolidBrush(cellStyle.SelectionForeColor))
                g.DrawString(sProgress + PERCENT_SIGN, cellStyle.Font,
                    DataGridView.CurrentRow?.Index != rowIndex || percentage > 0.0 ? foreColorBrush : selectionBrush,
                    cellBounds.X + ((cellBounds.Width - width) / 2), cellBounds.Y + ((cellBounds.Height - height) / 2));
            foreColorBrush.Dispose();
        }
        #endregion
    }

}
