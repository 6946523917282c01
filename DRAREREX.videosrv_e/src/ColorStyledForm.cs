/*
 * Base form that restyles itself and every nested control on Load, using the fixed palette below.
 * The constructor hooks Load, and the handler walks the control tree from the form down, picking
 * one updateControlAppearance overload per control by its runtime type. The base constructor
 * subscribes before a derived form's InitializeComponent adds its own Load handler, so styling
 * runs first and overrides designer colors, such as the back color AppConfigure sets. Controls
 * added after Load are not styled. The protected mouse handlers let derived forms highlight button
 * borders.
 */
using System.Drawing;
using System.Windows.Forms;
using DRAREREX.videosrv_e.Controls;

namespace DRAREREX.videosrv_e
{
    public class ColorStyledForm : Form
    {
        public ColorStyledForm()
        {
            // Hooked here so a derived form is styled without calling anything itself.
            Load += (ColorStyledForm_Load);
        }

        private void ColorStyledForm_Load(object sender, System.EventArgs e)
        {
            changeControlBackColor(this);
        }

        private static readonly Color MAIN_BACK_COLOR = Color.FromArgb(87, 87, 108);
        private static readonly Color ELEMENT_BACK_COLOR = Color.FromArgb(70, 69, 74);
        private static readonly Color ALTERNATIVE_BACK_COLOR = Color.FromArgb(53, 54, 102);
        private static readonly Color MAIN_BORDER_COLOR = Color.FromArgb(160, 160, 160);
        private static readonly Color CB_BUTTON_COLOR = Color.FromArgb(93, 91, 100);

        private static readonly Color FORE_COLOR = Color.FromArgb(214, 213, 221);

        private static readonly Color GRID_HEADER_BACK_COLOR = Color.FromArgb(217, 212, 247);
        private static readonly Color GRID_HEADER_FORE_COLOR = Color.FromArgb(45, 45, 49);
        private static readonly Color GRID_CELL_BACK_COLOR = Color.FromArgb(233, 229, 253);
        private static readonly Color GRID_CELL_FORE_COLOR = Color.FromArgb(60, 59, 64);

        private static readonly Color BUTTON_BACK_COLOR = Color.FromArgb(180, 178, 192);
        private static readonly Color BUTTON_FORE_COLOR = Color.FromArgb(70, 70, 80);

        private static readonly FlatStyle FLAT_STYLE = FlatStyle.Flat;

        /// <summary>
        /// Protected so derived forms can reuse them; the button hover handlers switch a border
        /// between exactly these two.
        /// </summary>
        protected static readonly Color SELECTED_COLOR = Color.FromArgb(0, 174, 255);
        protected static readonly Color BORDER_COLOR = Color.FromArgb(62, 62, 72);

        /// <summary>
        /// Only the first matching branch runs, so each subclass test stays above its base:
        /// GroupBoxEx before GroupBox, RadioButtonEx before RadioButton, ComboBoxEx before
        /// ComboBox. Those Ex overloads then call the base overload themselves. A control matching
        /// no branch keeps its colors.
        /// </summary>
        private static void changeControlBackColor(Control ctrl)
        {
            /* Раскраска формы и ее компонентов */

            if(ctrl is DataGridView)
                updateControlAppearance((DataGridView)ctrl);
            else if(ctrl is Button)
                updateControlAppearance((Button)ctrl);
            else if(ctrl is TabControlEx)
                updateControlAppearance((TabControlEx)ctrl);
            else if(ctrl is GroupBoxEx)
                updateControlAppearance((GroupBoxEx)ctrl);
            else if(ctrl is GroupBox)
                updateControlAppearance((GroupBox)ctrl);
            else if(ctrl is Label)
                updateControlAppearance((Label)ctrl);
            else if(ctrl is RadioButtonEx)
                updateControlAppearance((RadioButtonEx)ctrl);
            else if(ctrl is RadioButton)
                updateControlAppearance((RadioButton)ctrl);
            else if(ctrl is ComboBoxEx)
                updateControlAppearance((ComboBoxEx)ctrl);
            else if(ctrl is ComboBox)
                updateControlAppearance((ComboBox)ctrl);
            else if (ctrl is CheckBox)
                updateControlAppearance((CheckBox)ctrl);
            else if (ctrl is TextBoxEx)
                updateControlAppearance((TextBoxEx)ctrl);
            else if(ctrl is TextBoxDisabled)
                updateControlAppearance((TextBoxDisabled)ctrl);
            else if(ctrl is TextBoxBase)
                updateControlAppearance((TextBoxBase)ctrl);
            else if(ctrl is Panel)
                updateControlAppearance((Panel)ctrl);
            else if(ctrl is Form)
                updateControlAppearance((Form)ctrl);
            else if(ctrl is ToolStrip)
                updateControlAppearance((ToolStrip)ctrl);

            // Children are visited after their parent, depth-first, so controls inside an
            // unmatched container are still styled; in AppConfigure the form comes first, then
            // groupBox1, then the labels and text boxes inside it.
            foreach(Control c in ctrl.Controls)
            {
                changeControlBackColor(c);
            }
        }

        private static void updateControlAppearance(Form form)
        {
            form.BackColor = MAIN_BACK_COLOR;
        }

        private static void updateControlAppearance(TextBoxEx textBox)
        {
            // Only border colors change here; back and fore colors stay as set, because this
            // branch is taken instead of the TextBoxBase one.
            textBox.BorderColor = MAIN_BORDER_COLOR;
            textBox.BorderSelectedColor = SELECTED_COLOR;
        }

        private static void updateControlAppearance(TextBoxDisabled textBox)
        {
            textBox.BackColor = ELEMENT_BACK_COLOR;
            textBox.BorderColor = MAIN_BORDER_COLOR;
            // Unlike plain text boxes, the text is drawn in the border color rather than
            // FORE_COLOR.
            textBox.ForeColor = MAIN_BORDER_COLOR;
            textBox.BorderStyle = BorderStyle.FixedSingle;
        }

        private static void updateControlAppearance(TextBoxBase textBox)
        {
            textBox.BackColor = ELEMENT_BACK_COLOR;
            textBox.ForeColor = FORE_COLOR;
            textBox.BorderStyle = BorderStyle.FixedSingle;
        }

        private static void updateControlAppearance(ComboBoxEx comboBox)
        {
            comboBox.TextDisabledColor = MAIN_BORDER_COLOR;
            comboBox.BorderColor = MAIN_BORDER_COLOR;
            comboBox.ButtonColor = CB_BUTTON_COLOR;
            comboBox.BorderSelectedColor = SELECTED_COLOR;

            // Plain ComboBox settings are applied after the custom ones.
            updateControlAppearance((ComboBox)comboBox);
        }

        private static void updateControlAppearance(ComboBox comboBox)
        {
            comboBox.BackColor = ELEMENT_BACK_COLOR;
            comboBox.ForeColor = FORE_COLOR;
            comboBox.FlatStyle = FLAT_STYLE;
        }

        private static void updateControlAppearance(RadioButton radioButton)
        {
            radioButton.BackColor = MAIN_BACK_COLOR;
            radioButton.ForeColor = FORE_COLOR;
            radioButton.FlatStyle = FLAT_STYLE;
        }

        private static void updateControlAppearance(RadioButtonEx radioButton)
        {
            radioButton.PointBackColor = ELEMENT_BACK_COLOR;
            radioButton.PointForeColor = FORE_COLOR;
            radioButton.PointBorderColor = BORDER_COLOR;

            updateControlAppearance((RadioButton)radioButton);
        }

        private static void updateControlAppearance(Label label)
        {
            label.ForeColor = FORE_COLOR;
        }

        private static void updateControlAppearance(GroupBox groupBox)
        {
            groupBox.ForeColor = FORE_COLOR;
            groupBox.FlatStyle = FLAT_STYLE;
        }

        private static void updateControlAppearance(GroupBoxEx groupBox)
        {
            groupBox.BorderColor = BORDER_COLOR;
            updateControlAppearance((GroupBox)groupBox);
        }

        private static void updateControlAppearance(CheckBox checkBox)
        {
            checkBox.BackColor = MAIN_BACK_COLOR;
            // Every FlatAppearance background equals the form background, so checking, pressing or
            // hovering leaves the box's background unchanged.
            checkBox.FlatAppearance.BorderColor = MAIN_BACK_COLOR;
            checkBox.FlatAppearance.CheckedBackColor = MAIN_BACK_COLOR;
            checkBox.FlatAppearance.MouseDownBackColor = MAIN_BACK_COLOR;
            checkBox.FlatAppearance.MouseOverBackColor = MAIN_BACK_COLOR;

            checkBox.ForeColor = FORE_COLOR;
            checkBox.FlatStyle = FLAT_STYLE;
        }

        private static void updateControlAppearance(Button button)
        {
            button.BackColor = BUTTON_BACK_COLOR;
            button.ForeColor = BUTTON_FORE_COLOR;
            // FlatAppearance colors only show with the flat style. Hover keeps the normal back
            // color; hover feedback comes from the border via btnColor_MouseHover.
            button.FlatStyle = FLAT_STYLE;
            button.FlatAppearance.BorderColor = BORDER_COLOR;
            button.FlatAppearance.MouseDownBackColor = SELECTED_COLOR;
            button.FlatAppearance.MouseOverBackColor = BUTTON_BACK_COLOR;
        }

        private static void updateControlAppearance(TabControlEx tab)
        {
            tab.BackgroundColor = MAIN_BACK_COLOR;
            tab.ForegroundColor = FORE_COLOR;
            tab.SelectedColor = SELECTED_COLOR;
            tab.BorderColor = MAIN_BORDER_COLOR;
        }

        private static void updateControlAppearance(DataGridView dataGridView)
        {
            dataGridView.BackgroundColor = ALTERNATIVE_BACK_COLOR;
            // Without this, the column header colors below would be ignored in favor of visual
            // styles.
            dataGridView.EnableHeadersVisualStyles = false;

            dataGridView.ColumnHeadersDefaultCellStyle.BackColor = GRID_HEADER_BACK_COLOR;
            dataGridView.ColumnHeadersDefaultCellStyle.ForeColor = GRID_HEADER_FORE_COLOR;
            // Header selection colors equal the normal ones, so headers never look selected; cells
            // use SELECTED_COLOR as their selection background.
            dataGridView.ColumnHeadersDefaultCellStyle.SelectionBackColor = GRID_HEADER_BACK_COLOR;
            dataGridView.ColumnHeadersDefaultCellStyle.SelectionForeColor = GRID_HEADER_FORE_COLOR;

            dataGridView.DefaultCellStyle.BackColor = GRID_CELL_BACK_COLOR;
            dataGridView.DefaultCellStyle.ForeColor = GRID_CELL_FORE_COLOR;
            dataGridView.DefaultCellStyle.SelectionBackColor = SELECTED_COLOR;
            dataGridView.DefaultCellStyle.SelectionForeColor = GRID_CELL_FORE_COLOR;
        }

        private static void updateControlAppearance(Panel panel)
        {
            panel.BackColor = MAIN_BACK_COLOR;
            // Panel subclasses such as TabPage land here too and lose their border.
            panel.BorderStyle = BorderStyle.None;
        }

        private static void updateControlAppearance(ToolStrip toolStrip)
        {
            // MenuStrip and StatusStrip derive from ToolStrip, so they are colored here as well.
            toolStrip.BackColor = MAIN_BACK_COLOR;
            toolStrip.ForeColor = FORE_COLOR;
        }


        /* Вывод цветов обрамления кнопок */
        protected void btnColor_MouseHover(object sender, System.EventArgs e)
        {
            // Non-button senders are ignored, so the handler can be attached to any control.
            Button btn = sender as Button;
            if(btn != null)
                btn.FlatAppearance.BorderColor = SELECTED_COLOR;
        }

        protected void btnColor_MouseLeave(object sender, System.EventArgs e)
        {
            // Restores BORDER_COLOR, the same border updateControlAppearance(Button) sets on load.
            Button btn = sender as Button;
            if(btn != null)
                btn.FlatAppearance.BorderColor = BORDER_COLOR;
        }
    }
}
