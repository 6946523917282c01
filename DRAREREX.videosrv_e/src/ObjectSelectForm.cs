/*
 * Shows a modal list of terminals from the monitoring database so the user can pick one, and
 * returns the picked row's bound atm_list object. On Load the grid is bound, filtered and sorted,
 * any preselected terminal is highlighted, and the form is sized to the visible columns. Clicking
 * a column header re-binds with a new sort order and keeps the current selection, and typing in
 * the grid runs an incremental search on ID or name. Rows whose VerSoft is below
 * MIN_VERSION_TO_DOWNLOAD_VIDEO are tinted, and a legend explaining the tint is shown only when
 * such terminals exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using EntityModelCodeGenerator;
using System.Data.Objects;

namespace DRAREREX.videosrv_e {
    public partial class ObjectSelectForm : ColorStyledForm {
        /// <summary>
        /// Software version threshold: a terminal with VerSoft 310 is tinted and counted for the
        /// legend, while 320 is not.
        /// </summary>
        public const int MIN_VERSION_TO_DOWNLOAD_VIDEO = 320;
        private const int GRID_HORIZONTAL_MARGINS = 20;
        /// <summary>
        /// Starts as "Name" with _sortAscending false, so the first refreshGrid("Name") toggles to
        /// ascending.
        /// </summary>
        private string _sortField = "Name";
        /// <summary>
        /// Character code of Backspace as delivered to KeyPress.
        /// </summary>
        private const int BACK_SPACE_VALUE = 8;
        /// <summary>
        /// Search text typed so far; it grows only by characters that still match some row.
        /// </summary>
        private string _lookUpValue = "";
        private const string DEFAULT_SORT_FIELD = "Name";
        private bool _sortAscending;

        /// <summary>
        /// Light tint used as the background of grid cells, with a stronger shade for the legend's
        /// leading word.
        /// </summary>
        private readonly Color _cantLoadVideoFromColorGrid = Color.FromArgb(0xff, 0xd2, 0xd2);
        private readonly Color _cantLoadVideoFromColorLegend = Color.FromArgb(0xff, 0x32, 0x32);

        private readonly atm_list _selectedObject;


        /// <summary>
        /// Opens with no terminal preselected.
        /// </summary>
        public ObjectSelectForm() {
            InitializeComponent();
            Program.LocHelper.Localize(this);
        }

        public ObjectSelectForm(atm_list selectedObject) {
            InitializeComponent();
            Program.LocHelper.Localize(this);

            _selectedObject = selectedObject;
        }


        /// <summary>
        /// Appends the red legend text and makes its first word, up to the first space, bold and
        /// red. The hint panel stays visible only if some terminal is below the version threshold.
        /// </summary>
        private void initInterface() {
            refreshGrid(DEFAULT_SORT_FIELD);
            var symbolIndex = rtbLegend.Text.Length;
            rtbLegend.Text += Properties.Resources.UI_OBJECTS_LEGEND_RED;
            rtbLegend.Select(symbolIndex, Properties.Resources.UI_OBJECTS_LEGEND_RED.Split(' ').First().Length);
            var font = new Font(rtbLegend.Font, FontStyle.Bold);
            rtbLegend.SelectionFont = font;
            rtbLegend.SelectionColor = _cantLoadVideoFromColorLegend;
            splitContainerHiddenHint.Panel2Collapsed = !DbConnector.Instance.MonitorSstvContext.atm_list.Any(r => r.VerSoft < MIN_VERSION_TO_DOWNLOAD_VIDEO);
        }

        /// <summary>
        /// Hides every bound column, then shows only the ID and caption columns, because binding
        /// recreates all columns each time.
        /// </summary>
        private void initGrid() {
            for (int i = 0; i < dgvObjectList.Columns.Count; i++) {
                dgvObjectList.Columns[i].Visible = false;
            }
            Stuff.UpdateColumn(dgvObjectList, "Terminal_id", Properties.Resources.SG_OBJECT_ID, 0, 0);
            Stuff.UpdateColumn(dgvObjectList, "Name", Properties.Resources.SG_OBJECT_CAPTION, 1, 0);

            groupBoxLookUp.Text = Properties.Resources.SG_OBJECT_SEARCH;
            rbID.Text = Properties.Resources.SG_OBJECT_ID;
            rbNames.Text = Properties.Resources.SG_OBJECT_CAPTION;
        }

        /// <summary>
        /// Remembers the selected Terminal_id, re-binds the grid, then reselects it. A different
        /// column than last time sorts ascending, and the same column flips direction. Only "Name"
        /// sorts by name; any other column name sorts by Terminal_id.
        /// </summary>
        private void refreshGrid(string sortField = DEFAULT_SORT_FIELD) {
            var selectedObject = string.Empty;
            if (dgvObjectList.SelectedRows.Count > 0) {
                selectedObject = dgvObjectList.SelectedRows[0].Cells["Terminal_id"].Value as string;
            }

            dgvObjectList.SuspendLayout();
            dgvObjectList.DataSource = null;

            _sortAscending = sortField != _sortField || !_sortAscending;
            _sortField = sortField;

            // Terminals listed in atm_ignore, matched through ac_id, are excluded.
            var filtrByIgnore = DbConnector.Instance.MonitorSstvContext.atm_ignore
                .Join(DbConnector.Instance.MonitorSstvContext.atm_list, m => m.ai_ac_id, r => r.ac_id, (m, r) => r.Terminal_id).ToList();

            // In a CSK install, terminals with no ao_id are excluded. In other installs the list
            // is emptied, so it excludes nothing.
            var filtrByCSK = DbConnector.Instance.MonitorSstvContext.atm_list.Where(s => s.ao_id == null)
                .Select(s => s.Terminal_id).ToList();
            if (!AppSettings.Instance.InstallTypeIsCSK) {
                filtrByCSK.Clear();
            }

            // A non-empty owners list limits the grid to terminals whose ao_id is in it. An empty
            // list applies no owner filter.
            if (Stuff.OwnersList.Count > 0) {
                var filtrByOwners = Stuff.OwnersList
                    .Join(DbConnector.Instance.MonitorSstvContext.atm_list, c => c, r => r.ao_id, (c, r) => r.Terminal_id).ToList();
                dgvObjectList.DataSource = !_sortAscending ? DbConnector.Instance.MonitorSstvContext.atm_list
                        .Where(r => filtrByOwners.Contains(r.Terminal_id) &&
                            !filtrByIgnore.Contains(r.Terminal_id) &&
                            !filtrByCSK.Contains(r.Terminal_id)).OrderByDescending(r => sortField == DEFAULT_SORT_FIELD ? r.Name : r.Terminal_id).ToList()
                    : DbConnector.Instance.MonitorSstvContext.atm_list
                        .Where(r => filtrByOwners.Contains(r.Terminal_id) &&
                            !filtrByIgnore.Contains(r.Terminal_id) &&
                            !filtrByCSK.Contains(r.Terminal_id)).OrderBy(r => sortField == DEFAULT_SORT_FIELD ? r.Name : r.Terminal_id).ToList();
            } else {
                dgvObjectList.DataSource = !_sortAscending ? DbConnector.Instance.MonitorSstvContext.atm_list
                    .Where(r => !filtrByIgnore.Contains(r.Terminal_id) && !filtrByCSK.Contains(r.Terminal_id)).OrderByDescending(r => sortField == DEFAULT_SORT_FIELD ? r.Name : r.Terminal_id).ToList()
                    : DbConnector.Instance.MonitorSstvContext.atm_list
                    .Where(r => !filtrByIgnore.Contains(r.Terminal_id) && !filtrByCSK.Contains(r.Terminal_id)).OrderBy(r => sortField == DEFAULT_SORT_FIELD ? r.Name : r.Terminal_id).ToList();
            }
            // Столбцы создаются заново при каждой привязке (так их создаёт Mono)
            initGrid();
            // Mono не уменьшает полосу прокрутки после скрытия столбцов, а при выборе ячейки прокручивает таблицу
            // и на ширину скрытых столбцов, за видимые: прокручивать нечего, видимые столбцы помещаются целиком
            foreach (var bar in dgvObjectList.Controls.OfType<HScrollBar>())
                bar.Maximum = 0;
            dgvObjectList.Invalidate();
            dgvObjectList.ResumeLayout();

            if (selectedObject != string.Empty) {
                selectObject(selectedObject);
            }
        }

        /// <summary>
        /// Looks for the row whose Terminal_id text equals id. If nothing matches, the selection is
        /// left unchanged.
        /// </summary>
        private void selectObject(string id) {
            var row = dgvObjectList.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["Terminal_id"].Value.ToString() == id);
            if (row != null) {
                // Column index 3 is the same one the ID search in KeyPress reads.
                dgvObjectList.CurrentCell = row.Cells[3];
                row.Selected = true;
            }
        }

        /// <summary>
        /// Shows the form modally and disposes it afterwards. Returns the selected row's bound
        /// object only on OK with a selected row, otherwise null.
        /// </summary>
        public static atm_list GetObjectFromList(atm_list selectedObject) {
            using (var form = new ObjectSelectForm(selectedObject)) {
                var result = form.ShowDialog();
                if (result == DialogResult.OK && form.dgvObjectList.SelectedRows.Count > 0) {
                    var atm = form.dgvObjectList.SelectedRows[0].DataBoundItem as atm_list;
                    if (atm != null) {
                        return atm;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Binding happens here rather than in the constructor, and the preselection runs after
        /// binding so its row exists.
        /// </summary>
        private void ObjectSelectForm_Load(object sender, EventArgs e) {
            // Привязка после создания окна: Mono при создании окна таблицы привязывает её заново и теряет столбцы
            initInterface();
            if (_selectedObject != null) {
                selectObject(_selectedObject.Terminal_id);
            }
            // Sizes the form to the visible columns plus margins.
            // (сумма по столбцам: GetColumnsWidth в Mono всегда 0)
            Width = dgvObjectList.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Sum(c => c.Width) + GRID_HORIZONTAL_MARGINS;
            // Keeps the search box 25 pixels narrower than its group box after the form is
            // resized.
            tbLookUp.Width = groupBoxLookUp.Width - 25;
        }

        private void dgvObjectList_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
            // A negative RowIndex means the header was double-clicked, which does not confirm the
            // dialog.
            if (e.RowIndex >= 0 && dgvObjectList.SelectedRows.Count > 0) {
                DialogResult = DialogResult.OK;
            }
        }

        private void dgvObjectList_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
            var grid = sender as DataGridView;
            if (grid != null) {
                var column = grid.Columns[e.ColumnIndex];
                refreshGrid(column.Name);
            }
        }

        /// <summary>
        /// Every cell of an affected row is tinted. Rows with a null VerSoft are never tinted.
        /// </summary>
        private void dgvObjectList_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            var grid = sender as DataGridView;
            if (grid != null) {
                var row = grid.Rows[e.RowIndex];
                var dataContext = row.DataBoundItem as atm_list;
                if (dataContext != null && dataContext.VerSoft < MIN_VERSION_TO_DOWNLOAD_VIDEO && dataContext.VerSoft != null) {
                    e.CellStyle.BackColor = _cantLoadVideoFromColorGrid;
                }
            }
        }

        private void btn_MouseHover(object sender, EventArgs e) {
            btnColor_MouseHover(sender, e);
        }

        private void btn_MouseLeave(object sender, EventArgs e) {
            btnColor_MouseLeave(sender, e);
        }

        /// <summary>
        /// Resets the incremental search so the next key starts a new prefix.
        /// </summary>
        private void clearLookUp() {
            _lookUpValue = "";
            tbLookUp.Text = "";
        }

        private void dgvObjectList_MouseClick(object sender, MouseEventArgs e) {
            clearLookUp();
        }

        /// <summary>
        /// Fires whenever rbID is checked or unchecked, so switching either way resets the search.
        /// Focus moves back to the grid so typed keys reach its KeyPress handler.
        /// </summary>
        private void rbID_CheckedChanged(object sender, EventArgs e) {
            clearLookUp();
            ActiveControl = dgvObjectList;
        }

        /// <summary>
        /// Other control keys, and Backspace on an empty buffer, are ignored. Backspace drops the
        /// last character and, if text remains, searches again with the shorter prefix.
        /// </summary>
        private void dgvObjectList_KeyPress(object sender, KeyPressEventArgs e) {
            var captureKey = e.KeyChar;
            if (char.IsControl(captureKey)) {
                if (string.IsNullOrEmpty(_lookUpValue) || captureKey != BACK_SPACE_VALUE) {
                    return;
                }
                _lookUpValue = _lookUpValue.Remove(_lookUpValue.Length - 1);
                tbLookUp.Text = _lookUpValue;
                if (tbLookUp.Text == string.Empty) {
                    return;
                }
            }
            var grid = sender as DataGridView;
            if (grid != null && grid.SelectedRows.Count > 0) {
                // Index 3 is the ID column and index 2 is the name column.
                var nCulumn = rbID.Checked ? 3 : 2;
                string currLookUp = captureKey == BACK_SPACE_VALUE
                    ? _lookUpValue
                    : _lookUpValue + captureKey;
                // Finds rows whose cell text starts with the candidate, ignoring case, and takes
                // the lowest by cell value. When nothing matches, First throws and the catch keeps
                // the old buffer. For example, with "12" typed and no value starting with "123",
                // pressing 3 leaves the search at "12".
                try {
                    var result = grid.Rows.Cast<DataGridViewRow>()
                        .Where(r => r.Cells[nCulumn].Value.ToString().ToUpper().IndexOf(currLookUp.ToUpper()) == 0)
                        .OrderBy(id => id.Cells[nCulumn].Value).First();
                    if (result != null) {
                        _lookUpValue = currLookUp;
                        grid.CurrentCell = result.Cells[nCulumn];
                        result.Selected = true;
                    }
                } catch (Exception) {
                }
                tbLookUp.Text = _lookUpValue;
            }
        }
    }
}
