/*
 * Picks up one settings XML request per run: OnDoWork takes the first *.xml file in
 * AppSettings.Instance.QueryPathIn, moves it to QueryPathInWork and hands its path to ParseXml.
 * ParseXml reads the child elements of the Settings root into the shared _xmlSettings object.
 * CheckParams then range-checks those values, parses the dates and asks the database through
 * DbConnector, via ObjIsExist, whether the ID is known. The run result is 9 when no file was found
 * and 1 when parsing or a check failed, in which case the file goes on to QueryPathOutError. It is
 * 0 when the file passed, and the file then stays in the work folder.
 */
using System;
using System.ComponentModel;
using System.Linq;
using EntityModelCodeGenerator;
using System.IO;
using System.Xml;
using System.Globalization;

namespace DRAREREX.videosrv_e
{
    public class ScanWorker : BackgroundWorker
    {
        private const string ROOT = "Settings";

        public XmlSettings _xmlSettings;
        /// <summary>
        /// Count of *.xml files found by the last scan that found any, the one taken included; a
        /// scan that finds none leaves it unchanged.
        /// </summary>
        private int _nCountXmlFiles;

        public int NCountXmlFiles
        {
            get { return _nCountXmlFiles; }
        }

        public ScanWorker()
        {
            _nCountXmlFiles = 0;
            _xmlSettings = new XmlSettings();
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // Result when no xml file is found; it is replaced by 1 on a failed parse or check and
            // by 0 on success.
            e.Result = 9;            

            DirectoryInfo di = new DirectoryInfo(AppSettings.Instance.QueryPathIn);
            // Only files[0] is handled per run; GetFiles gives no guaranteed order, so with
            // several waiting the choice is not fixed and the rest wait for later runs.
            FileInfo[] files = di.GetFiles("*.xml");

            if (files.Length > 0 && File.Exists(string.Format("{0}\\{1}"
                                         , AppSettings.Instance.QueryPathIn
                                         , files[0].Name)))
            {
                Stuff.LogEx("", false);

                Stuff.LogEx(string.Format("{0} File found into {1}"
                                , files[0].Name
                                , AppSettings.Instance.QueryPathIn), false);

                // Stored before the move because both FileMove calls and every log line take the
                // name from _xmlSettings.
                _xmlSettings.fileNameXml = files[0].Name;

                // Moving the file out of QueryPathIn keeps the next scan from taking the same
                // request again.
                Stuff.FileMove(_xmlSettings.fileNameXml,
                               AppSettings.Instance.QueryPathIn,
                               AppSettings.Instance.QueryPathInWork);

                _nCountXmlFiles = files.Length;

                if (!ParseXml(Path.Combine(AppSettings.Instance.QueryPathInWork, _xmlSettings.fileNameXml)))
                {
                    // Reached for a wrong root, bad XML, a non-numeric number, a database error or
                    // any failed check.
                    e.Result = 1;

                    //переносим xml-файл в папку хранения
                    Stuff.FileMove(_xmlSettings.fileNameXml,
                                   AppSettings.Instance.QueryPathInWork,
                                   AppSettings.Instance.QueryPathOutError);

                    Stuff.LogEx(string.Format("{0} Status: Fail", _xmlSettings.fileNameXml), true);

                    return;
                }

                // On success the file stays in QueryPathInWork.
                e.Result = 0;
            }
        }

        private bool ParseXml(string xmlFileName)
        {
            bool res = false;

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, DTDs and external entities named in the file are not fetched.
                doc.XmlResolver = null;
                doc.Load(xmlFileName);
                XmlNode root = doc.DocumentElement;

                //проверяем, что первый тэг - settings
                if (root.Name == ROOT)
                {
                    // Reached only when the root is exactly "Settings" (case-sensitive); any other
                    // root returns false with no log line.
                    _xmlSettings.objectId = GetStringParam(root, "ID");
                    _xmlSettings.titles = GetStringParam(root, "Titles");
                    // GetIntParam throws on text such as "12a" or on a value beyond int range; the
                    // catch below logs it as a parse failure.
                    _xmlSettings.length = GetIntParam(root, "Length");
                    _xmlSettings.cam = GetIntParam(root, "Cam");
                    _xmlSettings.onlyWithTitles = GetIntParam(root, "OnlyWithTitles");

                    _xmlSettings.downloadSpeed = GetIntParam(root, "DownloadSpeed");

                    // The dates are parsed inside CheckParams, straight into dtBegin, dtEnd and
                    // dtExec, so they are logged only after it passes.
                    if (CheckParams(root))
                    {
                        Stuff.LogEx(string.Format("{0} *** ID={1} Titles={2} Length={3}"
                                                  , _xmlSettings.fileNameXml
                                                  , _xmlSettings.objectId
                                                  , _xmlSettings.titles
                                                  , _xmlSettings.length), false);

                        Stuff.LogEx(string.Format("{0} *** Cam={1} OnlyWithTitles={2} DownloadSpeed={3}"
                                                  , _xmlSettings.fileNameXml
                                                  , _xmlSettings.cam
                                                  , _xmlSettings.onlyWithTitles
                                                  , _xmlSettings.downloadSpeed), false);

                        Stuff.LogEx(string.Format("{0} *** DateTimeBegin={1}"
                            , _xmlSettings.fileNameXml
                            , _xmlSettings.dtBegin.ToString(Stuff.XmlDatetimeFormat)), false);

                        if (_xmlSettings.titles != "0")
                        {
                            Stuff.LogEx(string.Format("{0} *** DateTimeEnd={1}"
                                                      , _xmlSettings.fileNameXml
                                                      , _xmlSettings.dtEnd.ToString(Stuff.XmlDatetimeFormat)), false);
                        }

                        Stuff.LogEx(string.Format("{0} *** DateTimeExecute={1}"
                                                  , _xmlSettings.fileNameXml
                                                  , _xmlSettings.dtExec.ToString(Stuff.XmlDatetimeFormat)), false);


                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Malformed XML, a missing file, number errors and database errors from ObjIsExist
                // all end here and return false.
                Stuff.LogEx(string.Format("{0} Can't parse xml-file: {1}"
                                , _xmlSettings.fileNameXml
                                , ex.Message), true);
            }

            return res;
        }
        
        /// <summary>
        /// Finds the first child element named ParamName and returns its InnerText; a missing
        /// element gives "", the same as an empty one.
        /// </summary>
        private string GetStringParam(XmlNode root, string ParamName)
        {
            XmlNode node = root.SelectSingleNode(ParamName);

            if (node == null)
                return "";

            return node.InnerText;
        }

        /// <summary>
        /// "" gives -1 rather than an exception: for example, no &lt;Cam&gt; element yields cam =
        /// -1, which CheckParams rejects as below 0.
        /// </summary>
        private int GetIntParam(XmlNode root, string ParamName)
        {
            string strVal = GetStringParam(root, ParamName);

            if (strVal.Length > 0)
                return int.Parse(strVal);

            return -1;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which is logged. A failed
        /// TryParseExact writes DateTime.MinValue into its _xmlSettings field.
        /// </summary>
        private bool CheckParams(XmlNode root)
        {
            //id
            if (_xmlSettings.objectId.Length < 1 || _xmlSettings.objectId.Length > 9)
            {
                // IDs of 1 to 9 characters pass: "123456789" passes, while "1234567890" and a
                // missing ID fail.
                Stuff.LogEx(string.Format("{0} The length of parameter \"ID\" is incorrect ({1})"
                                , _xmlSettings.fileNameXml
                                , _xmlSettings.objectId.Length), true);

                return false;
            }

            if (!ObjIsExist(_xmlSettings.objectId))
            {
                Stuff.LogEx(string.Format("{0} The object with \"ID\"={1} does not exist in the database MonitorSSTV"
                                , _xmlSettings.fileNameXml
                                , _xmlSettings.objectId), true);

                return false;
            }

            //titles
            if (_xmlSettings.titles.Length > 40)
            {
                // A missing Titles ("") passes this length check but is rejected further down,
                // because "" is not "0".
                Stuff.LogEx(string.Format("{0} The length of parameter \"Titles\" is incorrect ({1})"
                                , _xmlSettings.fileNameXml
                                , _xmlSettings.titles.Length), true);

                return false;
            }

            //length
            if (_xmlSettings.length < 1 || _xmlSettings.length > 9999)
            {
                // Length, Cam and DownloadSpeed have the inclusive ranges 1..9999, 0..64 and
                // 0..1000; a missing element gives -1 and fails each of them.
                Stuff.LogEx(string.Format("{0} The parameter \"Length\" is incorrect ({1})"
                                , _xmlSettings.fileNameXml
                                , _xmlSettings.length), true);

                return false;
            }

            //cam
            if (_xmlSettings.cam < 0 || _xmlSettings.cam > 64)
            {
                Stuff.LogEx(string.Format("{0} The parameter \"Cam\" is incorrect ({1})"
                                , _xmlSettings.fileNameXml
                                , _xmlSettings.cam), true);

                return false;
            }

            //downloadSpeed
            if (_xmlSettings.downloadSpeed < 0 || _xmlSettings.downloadSpeed > 1000)
            {
                Stuff.LogEx(string.Format("{0} The parameter \"DownloadSpeed\" is incorrect ({1})"
                                , _xmlSettings.fileNameXml
                                , _xmlSettings.downloadSpeed), true);

                return false;
            }
            
            //check DateTime
            string dt = GetStringParam(root, "DateTimeBegin");
            // Requires an exact match of Stuff.XmlDatetimeFormat under the invariant culture;
            // DateTimeStyles.None allows no surrounding whitespace.
            if (dt.Length < 1 || !DateTime.TryParseExact(dt
                                            , Stuff.XmlDatetimeFormat
                                            , CultureInfo.InvariantCulture
                                            , DateTimeStyles.None
                                            , out _xmlSettings.dtBegin))
            {
                Stuff.LogEx(string.Format("{0} The parameter \"DateTimeBegin\" is incorrect ({1})"
                                , _xmlSettings.fileNameXml
                                , dt), true);

                return false;
            }

            // Any Titles other than "0", the empty string included, needs the Titles element,
            // OnlyWithTitles and a valid DateTimeEnd; "0" skips these checks.
            if (_xmlSettings.titles != "0")
            {
                //check Titles on exist
                if (root.SelectSingleNode("Titles") == null)
                {
                    // Only a missing element gets here: an empty <Titles/> exists and passes.
                    Stuff.LogEx(string.Format("{0} The parameter \"Titles\" doesn't exist"
                                , _xmlSettings.fileNameXml), true);

                    return false;
                }

                //check OnlyWithTitles on exist
                if (_xmlSettings.onlyWithTitles == -1)
                {
                    // -1 means OnlyWithTitles was missing or empty; other values are not
                    // range-checked.
                    Stuff.LogEx(string.Format("{0} The parameter \"OnlyWithTitles\" doesn't exist"
                                , _xmlSettings.fileNameXml), true);

                    return false;
                }

                //check DateTimeEnd
                dt = GetStringParam(root, "DateTimeEnd");
                if (dt.Length < 1 || !DateTime.TryParseExact(dt
                                            , Stuff.XmlDatetimeFormat
                                            , CultureInfo.InvariantCulture
                                            , DateTimeStyles.None
                                           , out _xmlSettings.dtEnd))
                {
                    Stuff.LogEx(string.Format("{0} The parameter \"DateTimeEnd\" is incorrect ({1})"
                                , _xmlSettings.fileNameXml
                                , dt), true);

                    return false;
                }

                //проверка на то, что дата начала просмотра < даты окончания
                if (_xmlSettings.dtBegin > _xmlSettings.dtEnd)
                {
                    // Equal begin and end pass; only a begin later than the end fails.
                    Stuff.LogEx(string.Format("{0} The parameter \"DateTimeBegin\" > \"DateTimeEnd\" "
                                , _xmlSettings.fileNameXml), true);

                    return false;
                }
            }

            //check DateTimeExecute
            string dtExec = GetStringParam(root, "DateTimeExecute");

            // если 0 то установим текущую дату 
            if (dtExec == "0")
            {
                // "0" means run now: the local time at check time is stored.
                _xmlSettings.dtExec = DateTime.Now;
            }
            else
                if (dtExec.Length < 1 || !DateTime.TryParseExact(dtExec
                                        , Stuff.XmlDatetimeFormat
                                        , CultureInfo.InvariantCulture
                                        , DateTimeStyles.None
                                        , out _xmlSettings.dtExec))
                {
                    Stuff.LogEx(string.Format("{0} The parameter \"DateTimeExecute\" is incorrect ({1})"
                                    , _xmlSettings.fileNameXml
                                    , dtExec), true);

                    return false;
                }

            return true;
        }

        private bool ObjIsExist(string ID)
        {
            var rec = from r in DbConnector.Instance.MonitorSstvContext.atm_list
                      where r.Terminal_id == ID
                      select r;

            // The query filters atm_list on Terminal_id; ToList loads every matching row before
            // Any tests for at least one. Database errors reach the catch in ParseXml.
            return rec.ToList().Any();
        }        
    }
}
