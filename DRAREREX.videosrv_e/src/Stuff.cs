/*
 * Static helpers shared across the video server: display-format constants, a reverse of
 * string.Format, DataGridView and ComboBox setup, a camera caption list read from the monitoring
 * database, a hex dump, a thread-safe monthly text log, and writes of report and autocomplete
 * records. Every database helper works on the single DbConnector.Instance.MonitorSstvContext. The
 * two writers catch their own failures, log them, and detach what they left unsaved, so one failed
 * save does not leave pending changes on that shared context. LogForReport stamps records with
 * sGlbUserName, and FileMove reports through LogEx.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using log4net;
using System.Windows.Forms;
using System.Data.Objects;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Windows;

using EntityModelCodeGenerator;

namespace DRAREREX.videosrv_e
{
  public static class Stuff
  {
    #region public module variables

    public const string ANSWER_FILE_PATTERN = @"{0}\{1}_from_vhost.trx";
    public const string CAMERA_NUMBER_CAPTION = @"{0} [{1}]";
    /// <summary>
    /// Four placeholders, so GetFormatPatternArgsCount returns 4 for it.
    /// </summary>
    public const string DESCRIPTION_WITH_COUNTDOWN = @"[{0}: {1} {2}] {3}";

    /// <summary>
    /// DatetimeFormat is built once at type initialisation from the culture current at that moment,
    /// so a later culture change is not reflected. Under en-US it is "M/d/yyyy h:mm:ss tt".
    /// </summary>
    public static readonly
      string VHostDatetimeFormat = @"dd.MM.yyyy HH:mm:ss",
             XmlDatetimeFormat = @"dd-MM-yyyy HH:mm:ss",
             DatetimeFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + ' ' + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;

    public static string DateTimeFormatStrict
    {
      get
      {
        // The result is recomputed on each read, and only the first "ss" gains milliseconds:
        // "dd.MM.yyyy HH:mm:ss" becomes "dd.MM.yyyy HH:mm:ss.fff". A pattern without "ss" comes
        // back unchanged.
        return ReplaceFirst(DatetimeFormat, "ss", "ss.fff");
      }
    }

    public static readonly object[] FirstFrameReceiveTimeoutBasicList = new object[] { 10, 30, 60, 120, 240, 360 },
                                    FirstFrameReceiveTimeoutVideoList = new object[] { 600, 1200, 1800 };

    #endregion public module variables

    #region module variables

    static readonly ILog _log = LogManager.GetLogger(typeof(Stuff));

    public static List<int> OwnersList = new List<int>();
    /// <summary>
    /// Written into the Operator column by LogForReport, and "Admin" until something assigns it.
    /// </summary>
    public static string sGlbUserName="Admin";

    #endregion

    #region ReverseStringFormat

    /// <summary>
    ///     Reverse function of <see cref="string.Format(string,object)"/> builtin.
    /// </summary>
    /// <param name="template">
    ///     String that used as template for match elements. This string uses {0}, {1}, etc placeholders that same you
    ///     can use for <see cref="string.Format(string,object[])" />
    /// </param>
    /// <param name="str">String that must parsed by <paramref name="template"/>.</param>
    /// <param name="rightToLeft">True to parse string right to left; otherwise false.</param>
    /// <returns>
    ///     List of values that match a placeholders on <paramref name="template"/> or empty list otherwise.
    /// </returns>
    public static IEnumerable<string> ReverseStringFormat(string template, string str, bool rightToLeft =  true)
    {
      var list = new List<string>();
      // An empty str returns an empty list without building a regex; a null str throws here.
      if (str.Length > 0)
      {
        // Regex metacharacters in the template are escaped so its literal text matches literally.
        // Braces are left alone so the placeholders survive for the next step.
        var pattern = Regex.Replace(template, @"[\\\^\$\.\|\?\*\+\(\)\[\]]", m => @"\" + m.Value);
        // Each {n} becomes a lazy capture, and the pattern is anchored at both ends. "{0} [{1}]"
        // turns into ^(.*?) \[(.*?)\]$, which matches "Cam [12]" as "Cam" and "12".
        pattern = "^" + Regex.Replace(pattern, @"\{[0-9]+\}", "(.*?)") + "$";

        // Direction decides which value absorbs a repeated separator. On "a [b] [c]",
        // right-to-left yields "a [b]" and "c", while left-to-right yields "a" and "b] [c".
        var regex = new Regex(pattern, rightToLeft ? RegexOptions.RightToLeft : RegexOptions.None);
        var match = regex.Match(str);
        // Starts at 1 because group 0 is the whole match, not a placeholder value.
        for (var i = 1; i < match.Groups.Count; i++)
        {
          list.Add(match.Groups[i].Value);
        }
      }
      return list;
    }

    /// <summary>
    /// Gets arguments count for given format pattern.
    /// </summary>
    /// <param name="pattern">Pattern to count arguments.</param>
    /// <returns>Unique arguments count as integer.</returns>
    public static int GetFormatPatternArgsCount(string pattern)
    {
      // Find matchable token patterns
      var regex = new Regex(@"(?<!\{)\{([0-9]+).*?\}(?!})");
      // Distinct is taken over the argument index, so "{0}" and "{0:D2}" count as one argument.
      return regex.Matches(pattern).Cast<Match>().Select(m => m.Groups[1].Value).Distinct().Count();
    }

    #endregion

    /// <summary>
    /// An unknown column name yields null from the collection, so the call then does nothing.
    /// </summary>
    public static void FormatColumn(DataGridView view, string name, string format)
    {
      var column = view.Columns[name];
      if (column != null)
      {
        column.DefaultCellStyle.Format = format;
      }
    }

    /// <summary>
    /// columnIndex sets the on-screen DisplayIndex, not the position in the Columns collection. A
    /// width of 0 means size the column to fit all cells.
    /// </summary>
    public static void UpdateColumn(DataGridView view, string name, string caption, int columnIndex, int width = 0)
    {
      var column = view.Columns[name];
      if (column != null)
      {
        column.Visible = true;
        column.HeaderText = caption;
        column.DisplayIndex = columnIndex;
        // The auto-size mode is switched off before Width is assigned, because an AllCells column
        // would have its width recalculated over the fixed value.
        column.AutoSizeMode = (width == 0) ? DataGridViewAutoSizeColumnMode.AllCells : DataGridViewAutoSizeColumnMode.None;
        if (width != 0)
        {
          column.Width = width;
        }
      }
    }

    /// <summary>
    /// Builds "name [id]" captions for the terminal's cameras. Named rows from cam_info are used
    /// when there are enough of them; otherwise numbered captions come from the camid columns of
    /// the terminal's atm_list row.
    /// </summary>
    public static IEnumerable<string> GetObjectCameraList(string objectId)
    {
      var _res = new List<string>();

      // StoreWins reloads entities already cached on the shared context from the database, so
      // values changed by other writers are seen.
      DbConnector.Instance.MonitorSstvContext.Refresh(RefreshMode.StoreWins, DbConnector.Instance.MonitorSstvContext.atm_list);

      var _atmQuery = DbConnector.Instance.MonitorSstvContext.atm_list.Where(r => r.Terminal_id == objectId).ToList();

      // An unknown terminal id gives an empty list.
      if (!_atmQuery.Any())
      {
        return _res;
      }

      // If several rows share the terminal id, only the first is used.
      var _atm = _atmQuery.First();

      //store all camids in array
      var _camids = new int[32];

      // The 32 slots take camid11–camid20 and then camid41–camid62, with null stored as -1. Slot c
      // serves as camera number c+1 in the fallback branch.
      _camids[0] = _atm.camid11 == null ? -1 : (int)_atm.camid11;
      _camids[1] = _atm.camid12 == null ? -1 : (int)_atm.camid12;
      _camids[2] = _atm.camid13 == null ? -1 : (int)_atm.camid13;
      _camids[3] = _atm.camid14 == null ? -1 : (int)_atm.camid14;
      _camids[4] = _atm.camid15 == null ? -1 : (int)_atm.camid15;
      _camids[5] = _atm.camid16 == null ? -1 : (int)_atm.camid16;
      _camids[6] = _atm.camid17 == null ? -1 : (int)_atm.camid17;
      _camids[7] = _atm.camid18 == null ? -1 : (int)_atm.camid18;
      _camids[8] = _atm.camid19 == null ? -1 : (int)_atm.camid19;
      _camids[9] = _atm.camid20 == null ? -1 : (int)_atm.camid20;
      _camids[10] = _atm.camid41 == null ? -1 : (int)_atm.camid41;
      _camids[11] = _atm.camid42 == null ? -1 : (int)_atm.camid42;
      _camids[12] = _atm.camid43 == null ? -1 : (int)_atm.camid43;
      _camids[13] = _atm.camid44 == null ? -1 : (int)_atm.camid44;
      _camids[14] = _atm.camid45 == null ? -1 : (int)_atm.camid45;
      _camids[15] = _atm.camid46 == null ? -1 : (int)_atm.camid46;
      _camids[16] = _atm.camid47 == null ? -1 : (int)_atm.camid47;
      _camids[17] = _atm.camid48 == null ? -1 : (int)_atm.camid48;
      _camids[18] = _atm.camid49 == null ? -1 : (int)_atm.camid49;
      _camids[19] = _atm.camid50 == null ? -1 : (int)_atm.camid50;
      _camids[20] = _atm.camid51 == null ? -1 : (int)_atm.camid51;
      _camids[21] = _atm.camid52 == null ? -1 : (int)_atm.camid52;
      _camids[22] = _atm.camid53 == null ? -1 : (int)_atm.camid53;
      _camids[23] = _atm.camid54 == null ? -1 : (int)_atm.camid54;
      _camids[24] = _atm.camid55 == null ? -1 : (int)_atm.camid55;
      _camids[25] = _atm.camid56 == null ? -1 : (int)_atm.camid56;
      _camids[26] = _atm.camid57 == null ? -1 : (int)_atm.camid57;
      _camids[27] = _atm.camid58 == null ? -1 : (int)_atm.camid58;
      _camids[28] = _atm.camid59 == null ? -1 : (int)_atm.camid59;
      _camids[29] = _atm.camid60 == null ? -1 : (int)_atm.camid60;
      _camids[30] = _atm.camid61 == null ? -1 : (int)_atm.camid61;
      _camids[31] = _atm.camid62 == null ? -1 : (int)_atm.camid62;

      // cam_info is refreshed the same way for the same reason.
      DbConnector.Instance.MonitorSstvContext.Refresh(RefreshMode.StoreWins, DbConnector.Instance.MonitorSstvContext.cam_info);

      var _camInfos = DbConnector.Instance.MonitorSstvContext.cam_info.Where(t => t.Terminal_id == objectId).OrderBy(t => t.CamNumber).ToList();

      // Named captions are used only when cam_info holds at least CamCnt rows. Those rows are
      // ordered by CamNumber, and only the first CamCnt are taken.
      if (_camInfos.Count() >= _atm.CamCnt)
      {
        var added = 0;
        foreach (var _camInfo in _camInfos)
        {
          // When the numeric CamID is 0 and a string id exists, the string id is shown. A row
          // named "Entrance" with CamID 12 gives "Entrance [12]".
          var _camID = (_camInfo.CamID == 0 && _camInfo.CamIDstr != null) ? _camInfo.CamIDstr : _camInfo.CamID.ToString();
          _res.Add(string.Format(CAMERA_NUMBER_CAPTION, _camInfo.CamName, _camID));
          if (++added >= _atm.CamCnt)
          {
            break;
          }
        }
      }
      else
      {
        // In the fallback branch, a slot holding a non-positive id shows "?". For example, the
        // third camera with an empty slot gives "3 [?]".
        for (var c = 0; c < _atm.CamCnt; c++)
        {
          _res.Add(string.Format(CAMERA_NUMBER_CAPTION, (c + 1), (_camids[c] > 0) ? _camids[c].ToString(CultureInfo.InvariantCulture) : @"?"));
        }
      }
      return _res;
    }

    /// <summary>
    /// Extension method producing rows of an 8-digit hex offset, the hex bytes with an extra gap
    /// after every eighth byte, and the printable characters. With 16 bytes per line, each row is
    /// 86 characters when NewLine is two characters. A null array gives "&lt;null&gt;", and an
    /// empty one gives "".
    /// </summary>
    public static String HexDump(this byte[] bytes, int bytesPerLine = 16)
    {
      if (bytes == null)
      {
        return "<null>";
      }

      var bytesLength = bytes.Length;

      char[] HexChars = "0123456789ABCDEF".ToCharArray();

      int firstHexColumn =
            8 // 8 characters for the address    - 8
          + 3; // 3 spaces                       - 11

      int firstCharColumn = firstHexColumn
          + bytesPerLine * 3 // - 59
          + (bytesPerLine - 1) / 8 // - 66
          + 2; // 2 spaces                       - 68

      int lineLength = firstCharColumn
          + bytesPerLine // - 84
          + Environment.NewLine.Length; // Carriage return and line feed (should normally be 2)     - 86

      // One row buffer is reused for every row. Append copies its current contents, so later
      // overwrites do not alter rows already added.
      char[] line = (new String(' ', lineLength - 2) + Environment.NewLine).ToCharArray();

      // Rounds up, so 20 bytes at 16 per line gives 2 rows, and the builder is sized to hold them
      // without growing.
      int expectedLines = (bytesLength + bytesPerLine - 1) / bytesPerLine;

      var result = new StringBuilder(expectedLines * lineLength);

      for (int i = 0; i < bytesLength; i += bytesPerLine)
      {
        // The offset i is written as eight hex digits, high nibble first, so i = 32 becomes
        // "00000020".
        line[0] = HexChars[(i >> 28) & 0xF];
        line[1] = HexChars[(i >> 24) & 0xF];
        line[2] = HexChars[(i >> 20) & 0xF];
        line[3] = HexChars[(i >> 16) & 0xF];
        line[4] = HexChars[(i >> 12) & 0xF];
        line[5] = HexChars[(i >> 8) & 0xF];
        line[6] = HexChars[(i >> 4) & 0xF];
        line[7] = HexChars[(i >> 0) & 0xF];

        int hexColumn = firstHexColumn;
        int charColumn = firstCharColumn;

        for (int j = 0; j < bytesPerLine; j++)
        {
          // Before byte 8 the hex column moves one extra place, splitting the row into two groups
          // of eight.
          if (j > 0 && (j & 7) == 0)
          {
            hexColumn++;
          }

          // On the last, partial row, the slots past the end are blanked, because the reused
          // buffer still holds the previous row's bytes.
          if (i + j >= bytesLength)
          {
            line[hexColumn] = ' ';
            line[hexColumn + 1] = ' ';
            line[charColumn] = ' ';
          }
          else
          {
            byte b = bytes[i + j];
            line[hexColumn] = HexChars[(b >> 4) & 0xF];
            line[hexColumn + 1] = HexChars[b & 0xF];
            // Bytes below 32 show as '·'. Bytes 128 and up are cast straight to char, so they
            // appear as U+0080–U+00FF.
            line[charColumn] = (b < 32 ? '·' : (char)b);
          }
          hexColumn += 3;
          charColumn++;
        }
        result.Append(line);
      }
      return result.ToString();
    }

    public static String ReplaceFirst(string text, string search, string replace)
    {
      // The search is ordinal, so culture rules play no part. An empty search string is found at
      // 0, so replace is prepended.
      int pos = text.IndexOf(search, StringComparison.Ordinal);
      if (pos < 0)
      {
        return text;
      }
      return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
    }

    /// <summary>
    /// создает горизонтальную полосу прокрутки во время раскрытия выпадающего списка
    /// </summary>
    public static void SetHorisontalScrollWidth(ComboBox objCombo)
    {
      // The drop-down is never narrower than the control itself. It widens to the widest item's
      // text plus a vertical scrollbar's width.
      int maxSize;
      maxSize = objCombo.Size.Width;

      int nCompleteWidth = 0;

      foreach (var str in objCombo.Items)
      {
        nCompleteWidth = TextRenderer.MeasureText(str.ToString(), objCombo.Font).Width + SystemInformation.VerticalScrollBarWidth;

        if (nCompleteWidth > maxSize)
        {
          maxSize = nCompleteWidth;
        }
      }

      objCombo.DropDownWidth = maxSize;
    }

    /// <summary>
    /// логируем ошибки
    /// </summary>
    public static void LogEx(string sInfo, bool fError = false)
    {
      // The lock serialises appends from threads in this process so their lines do not interleave.
      lock (LogExLock)
      {
        var dt = DateTime.Now;
        // The file name uses only the month number, such as query_3.log, so the same month in
        // different years appends to one file.
        var filename = String.Format("{0}\\query_{1}.log", AppSettings.Instance.QueryPathIn, dt.Month);
        // Each line holds the day, month and year, the time with milliseconds, an "ERR:" or "INF:"
        // marker, the text and a line break.
        String sMsg = String.Format("{0:D2}-{1:D2}-{2} {3:D2}:{4:D2}:{5:D2}.{6:D3} {7} {8}{9}", dt.Day, dt.Month, dt.Year,
                                 dt.Hour, dt.Minute, dt.Second, dt.Millisecond, fError ? "ERR:" : "INF:", sInfo, Environment.NewLine);

        // Encoding.Default is the system ANSI code page on .NET Framework.
        File.AppendAllText(filename, sMsg, Encoding.Default);
      }
    }

    /// <summary>
    /// Initialised during type initialisation, so it exists before any LogEx call even though it is
    /// declared after the method.
    /// </summary>
    private static readonly object LogExLock = new object();

    /// <summary>
    /// перемещаем xml-файл
    /// </summary>
    public static void FileMove(string fileName, string DirSrc, string DirDest)
    {
      try
      {
        // A request under a name handled before replaces the earlier file, else it would stay behind
        // and be taken again. A failed move is logged as an error and not rethrown.
        File.Delete(Path.Combine(DirDest, fileName));
        // File.Move throws when the target exists, which is why the delete above comes first.
        // Deleting a file that does not exist does not throw.
        File.Move(Path.Combine(DirSrc, fileName), Path.Combine(DirDest, fileName));
        LogEx(String.Format(@"{0} File moved into {1}", fileName, DirDest));
      }
      catch (Exception err)
      {
        LogEx(String.Format(@"{0} Can't move xml-file into {1}: {2}", fileName, DirDest, err.Message), true);
      }
    }

    /// <summary>
    /// пишем запись для отчетов добавления и изменения статуса оборудования
    /// </summary>
    public static void LogForReport(int nType, string sObjID, DateTime dtFrom, DateTime dtTo, string sDetail)
    {
      try
      {
        // Each record carries a sequential GUID, the current operator name, this machine's name as
        // Owner, and the time of writing.
        var _info = new operator_actions_info
                      {
                        Guid = GuidHelper.CreateSequentialGUID(),
                        ObjID = sObjID,
                        Operator = sGlbUserName,
                        Owner = Environment.MachineName,
                        Date = DateTime.Now,
                        DateBegin = dtFrom,
                        DateEnd = dtTo,
                        Type = nType,
                        Detail = sDetail
                      };
        DbConnector.Instance.MonitorSstvContext.operator_actions_info.AddObject(_info);
        // SaveChanges on the shared context also commits any other pending changes held on it, not
        // only this record.
        DbConnector.Instance.MonitorSstvContext.SaveChanges();
      }
      catch (Exception exception)
      {
        // Failures are logged and swallowed, so a report record can be lost silently. The unsaved
        // record is detached, so it does not stay pending on the shared context.
        _log.Error("Can't write a log for Report:", exception);
        detachUnsaved<operator_actions_info>(System.Data.EntityState.Added);
        return;
      }
    }

    /// <summary>
    /// сохраняем запись в сервис ввода текста
    /// </summary>
    public static void SaveInfoAboutTitle(string sTitleWord, AutoCompleteStringCollection collection)
    {
      // A null or empty word is ignored, with no database work.
      if (string.IsNullOrEmpty(sTitleWord)) return;

      try
      {
        // The whole lookup_info table is loaded and then filtered in memory. Rows unused for more
        // than 30 days are purged for every owner and source, not only this machine.
        var _recordsToRemove = DbConnector.Instance.MonitorSstvContext.lookup_info.ToList().Where(records => DateTime.Now.Subtract(records.DateUsing).TotalDays > 30);

        foreach (var _record in _recordsToRemove.ToList())
        {
          DbConnector.Instance.MonitorSstvContext.DeleteObject(_record);
        }

        // The purge is saved on its own, before the lookup and the insert or update.
        DbConnector.Instance.MonitorSstvContext.SaveChanges();

        // Matches this machine's rows with source 0 and the same text; the comparison runs in the
        // database.
        var _recordsExisting = DbConnector.Instance.MonitorSstvContext.lookup_info.Where(r => r.Owner.CompareTo(Environment.MachineName) == 0 && r.Src == 0 && r.Info.CompareTo(sTitleWord) == 0).ToList();

        // A new word goes into both the autocomplete collection and the table. A known word only
        // has DateUsing refreshed, which keeps it out of the 30-day purge.
        if (!_recordsExisting.Any())
        {
          collection.Add(sTitleWord);
          var _record = new lookup_info
                            {
                              Guid = GuidHelper.CreateSequentialGUID(),
                              DateUsing = DateTime.Now,
                              Owner = Environment.MachineName,
                              Src = 0,
                              Info = sTitleWord
                            };
          DbConnector.Instance.MonitorSstvContext.lookup_info.AddObject(_record);
        }
        else
        {
          var _sstvRecord = _recordsExisting.First();
          _sstvRecord.DateUsing = DateTime.Now;
        }

        DbConnector.Instance.MonitorSstvContext.SaveChanges();
      }
      catch (Exception exception)
      {
        _log.Error("Can't write a data into lookup_info table:", exception);
        // Unsaved changes are detached, so they do not stay pending on the shared context.
        detachUnsaved<lookup_info>(System.Data.EntityState.Added | System.Data.EntityState.Deleted | System.Data.EntityState.Modified);
        return;
      }
    }

    /// <summary>
    /// отсоединяем несохранённые записи типа T от общего контекста
    /// </summary>
    private static void detachUnsaved<T>(System.Data.EntityState states)
    {
      // Only entries whose entity is a T are detached, so pending changes of other types stay on
      // the context.
      var context = DbConnector.Instance.MonitorSstvContext;
      // The entries are copied with ToList before detaching, since Detach alters the state manager
      // being enumerated. Detached objects keep their in-memory values, but the context no longer
      // tracks them.
      foreach (var entry in context.ObjectStateManager.GetObjectStateEntries(states).Where(e => e.Entity is T).ToList())
        context.Detach(entry.Entity);
    }
  }
}
