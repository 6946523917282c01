/*
 * Runs a SQL script, or drops a database, using a connection string that the native GetData2
 * export returns for the key name given on the command line. Main reads the two arguments and
 * copies the named registry value from the 64-bit view into the 32-bit view when only the 64-bit
 * view has it. It then takes the connection string from Get and strips its Initial Catalog, so the
 * connection opens without that catalog. For a script it prefixes a USE of the catalog; for
 * --delete it builds a USE MASTER then DROP DATABASE script. Before a script runs it creates the
 * catalog if missing and adjusts its options, then splits the buffer on GO lines and executes each
 * batch in order. AddLog gathers every step into one list, SaveLog appends it to a file in the
 * finally block, and the exit code is 0, 100 on any exception, or 101 for missing arguments.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace update_database
{
    internal static class Program
    {
		#region Dll import
		[DllImport("cs.dll", EntryPoint = "GetData2", ExactSpelling = false)]
        static extern void GetData([MarshalAs(UnmanagedType.LPStr)] string value, StringBuilder str);

		[DllImport("kernel32.dll")]
		static extern void OutputDebugString(string lpOutputString);

		/// <summary>
		/// Returns whatever GetData2 writes into a fresh StringBuilder with 10240 characters of
		/// capacity; Main passes the registry key name here and parses the result as an OLE DB
		/// connection string.
		/// </summary>
		public static string Get(string value)
        {
	        var result = new StringBuilder(10240);
			GetData(value, result);
	        return result.ToString();
        }
		#endregion

		/// <summary>
		/// Добавление записи в лог.
		/// </summary>
		/// <param name="lst">Массив с записями.</param>
		/// <param name="message">Сообщение.</param>
		private static void AddLog(List<string> lst, string message)
        {
		    // The list entry keeps the message unchanged with a local-time stamp for SaveLog; only
		    // the debugger copy below is flattened to one line.
		    string stamp = string.Format("[{0}]: {1}", DateTime.Now, message);
		    lst.Add(stamp);

		// OutputDebugString без переносов строк
		    message = message.Replace('\r', ' ');
		    message = message.Replace('\n', ' ');

		    stamp = string.Format("UPDATE_DATABASE.EXE : {0}", message);
		    OutputDebugString(stamp);
        }

		/// <summary>
		/// Строка подключения для лога: без пароля.
		/// </summary>
		/// <param name="builder">Строка подключения.</param>
		private static string WithoutPassword(OleDbConnectionStringBuilder builder)
        {
            // Parsing a new builder from the text leaves the caller's builder untouched, so the
            // real connection still gets its password; both the Password and Pwd spellings are
            // removed.
            var copy = new OleDbConnectionStringBuilder(builder.ConnectionString);
            copy.Remove("Password");
            copy.Remove("Pwd");
            return copy.ConnectionString;
        }

		/// <summary>
		/// Сохранение лога.
		/// </summary>
		/// <param name="lst">Массив с записями.</param>
		private static void SaveLog(List<string> lst)
        {
            try
            {
                // Appends to a file beside the executable with its extension replaced by log, so
                // successive runs accumulate. A failure is shown in a message box instead of
                // propagating, because this runs from Main's finally block.
                using (FileStream fs = new FileStream(Path.ChangeExtension(Application.ExecutablePath, "log"), FileMode.Append))
                {
                    TextWriter tw = new StreamWriter(fs);
                    foreach (string s in lst)
                        tw.WriteLine(s);
                    tw.Dispose();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Source + Environment.NewLine + ex.Message);
            }
        }

	    public const string REG_PATH_INTELLECT_DB = @"SOFTWARE\DRAREREX\Intellect\DB";

		/// <summary>
		/// Взять из реестра строковый параметр.
		/// </summary>
		/// <param name="keyPath">Путь до ключа в реестре.</param>
		/// <param name="keyName">Имя ключа в реестре.</param>
		/// <param name="defaultValue">Значение по-умолчанию.</param>
		/// <param name="platform">Платформа</param>
		/// <returns>Прочитанное значение.</returns>
		public static string GetRegParam(string keyPath, string keyName, string defaultValue, RegistryView platform = RegistryView.Registry32)
        {
            string result = defaultValue;
            object retVal = null;

            try
            {
				using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, platform))
				{
					if (hklm != null)
					{
						var hKey = hklm.OpenSubKey(keyPath);
						if (hKey != null)
						{
							retVal = hKey.GetValue(keyName);
							hKey.Close();
						}
						hklm.Close();
					}
				}
                // A missing key or value leaves retVal null, so the method returns null rather
                // than defaultValue; defaultValue survives only when an exception occurs before
                // this line, hence Main's ?? string.Empty.
                result = retVal?.ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Source + Environment.NewLine + ex.Message);
            }

            return result;
        }

		/// <summary>
		/// Записать в реестр строковый параметр.
		/// </summary>
		/// <param name="keyPath">Путь до ключа в реестре.</param>
		/// <param name="keyName">Имя ключа в реестре.</param>
		/// <param name="newValue">val name.</param>
		public static void SetRegParam(string keyPath, string keyName, string newValue, RegistryView regPlatform = RegistryView.Registry32)
        {
            try
            {
		        // Opens the subkey for writing, or creates it with read/write subtree rights if
		        // absent; writing under HKLM usually needs elevated rights, and any failure is
		        // reported in a message box, not thrown.
		        using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regPlatform))
                using (var hKey = hklm.OpenSubKey(keyPath, true) ?? hklm.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
				{
					if (hKey != null)
					{
						hKey.SetValue(keyName, newValue);
						hKey.Close();
					}
				}
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Source + Environment.NewLine + ex.Message);
            }
        }

		private static string DELETE_OPERATION = "--delete";

		/// <summary>
		/// Точкой входа работы приложения.
		/// </summary>
		[STAThread]
        static int Main()
        {
            int result = 0;
            bool sqlBufferModified = false;

            string[] commandLine = Environment.GetCommandLineArgs();
		// Check command line parameters
		    if (commandLine == null || commandLine.Length < 3)
		    {
				// GetCommandLineArgs puts the executable path at index 0, so two user arguments
				// give a length of at least 3. On this path no log is written and 101 is returned,
				// distinct from the 100 used for runtime errors.
				string s = string.Format("{1}{0}Need command line arguments!{0} -   \"first\" - drarerex regitry key name for database (data for Intellect,titles for Subtitles,pos for POS etc){0} -   \"second\" - SQL script file or operation (--delete){0}Examples:{0}     {1} \"data\" \"tables.sql\"{0}     {1} \"data\" \"--delete\"",
				                         Environment.NewLine, Path.GetFileName(Application.ExecutablePath).ToLower());
				MessageBox.Show(s, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return 101;
			}
            var log = new List<string>();
            AddLog(log, "Start");
            AddLog(log, "CurrentDirectory : " + Environment.CurrentDirectory);
            AddLog(log, "Command line : " + Environment.CommandLine);
// Get command line parameters
            string regKeyName = commandLine[1];
            string file = commandLine[2];
            try
            {
// Read connection string from registry
	            string connectionString = GetRegParam(REG_PATH_INTELLECT_DB, regKeyName, string.Empty, RegistryView.Registry32) ?? string.Empty;
                // The 32-bit view is read first; when it is empty but the 64-bit view has a value,
                // that value is written into the 32-bit view so later 32-bit reads find it.
                if (connectionString.Length <= 0)
	            {
	                connectionString = GetRegParam(REG_PATH_INTELLECT_DB, regKeyName, string.Empty, RegistryView.Registry64) ?? string.Empty;
					if (connectionString.Length > 0)
                        SetRegParam(REG_PATH_INTELLECT_DB, regKeyName, connectionString, RegistryView.Registry32);
                }
// Take connection string from DLL
	            string db = Get(regKeyName);
	// Modify connection string: remove Initial Catalog and save it
	            var sqlConnectionString = new OleDbConnectionStringBuilder(db);
				// The logged text drops the password, while the builder itself keeps it for
				// opening the connection.
				AddLog(log, "Original connection string: " + WithoutPassword(sqlConnectionString));

				const string INITIAL_CATALOG = "Initial Catalog";
				string initialCatalog = string.Empty;
                // Removing the catalog lets the connection open before the database exists, so it
                // can be created below; without the key initialCatalog stays empty and the
                // catalog-specific steps are skipped.
                if (sqlConnectionString.ContainsKey(INITIAL_CATALOG))
                {
                    initialCatalog = sqlConnectionString[INITIAL_CATALOG].ToString();
	                sqlConnectionString.Remove(INITIAL_CATALOG);
                }
                // Closing brackets are doubled for use inside a bracketed identifier, e.g. a]b
                // becomes a]]b and is written as [a]]b].
                string quotedCatalog = initialCatalog.Replace("]", "]]");

// SQL buffer splitter
                string sqlBuffer = string.Empty;

                // Any second argument other than --delete is treated as a script path; if
                // File.ReadAllLines throws, control reaches the catch and the exit code is 100.
                if (file != DELETE_OPERATION)
                {
// Load SQL script file to buffer
                    string[] lines = File.ReadAllLines(file);
                    // Each kept line gains Environment.NewLine, so every GO line, including a
                    // final one, ends with the separator the batch splitter matches.
                    foreach (string line in lines)
                    {
                        if (line != string.Empty)
                            sqlBuffer += line + Environment.NewLine;
                    }

// Select our database at the beginning
	                if (!string.IsNullOrEmpty(initialCatalog))
		                sqlBuffer = string.Format("USE [{0}]{1}", quotedCatalog, Environment.NewLine) + sqlBuffer;
	                sqlBufferModified = true;
                }
                else
                {
// DROP DATABASE
	                if (!string.IsNullOrEmpty(initialCatalog))
		                sqlBuffer = string.Format("USE MASTER{1}GO{1}DROP DATABASE [{0}]{1}", quotedCatalog, Environment.NewLine);
                }

// Connection
                using (var con = new OleDbConnection(sqlConnectionString.ConnectionString))
                {
		            AddLog(log, "Using connection string: " + WithoutPassword(sqlConnectionString));
					AddLog(log, "Open database...");
                    con.Open();

	                if (file != DELETE_OPERATION && !string.IsNullOrEmpty(initialCatalog))
	                {
                        // The database must exist before the ALTER steps and before the script's
                        // leading USE. If the catalog name is empty, these steps are skipped, no USE
                        // is added and the script runs against the connection's default database.
                        if (sqlBufferModified)
                        {
                            // Quotes are doubled for the N'' literal and brackets for the
                            // identifier, so a catalog named it's yields N'it''s' and [it's].
                            var s = string.Format("IF DB_ID (N'{0}') IS NULL CREATE DATABASE [{1}]", initialCatalog.Replace("'", "''"), quotedCatalog);
				            using (var cmd = new OleDbCommand(s, con))
                            {
				                AddLog(log, "SQL : " + s);
                                // A CommandTimeout of 0 means this command never times out; the
                                // same setting is used for each statement except the collation
                                // query.
                                cmd.CommandTimeout = 0;  
			                    AddLog(log, "Executing command...");
                                cmd.ExecuteNonQuery();
                            }
                        }
                        
                        // Runs on every script invocation, not only when the database was just
                        // created.
                        var sq = string.Format("ALTER DATABASE [{0}] SET AUTO_SHRINK ON", quotedCatalog);
				        using (var cmd = new OleDbCommand(sq, con))
                        {
			                AddLog(log, "SQL : " + sq); 
                            cmd.CommandTimeout = 0;
			                AddLog(log, "Executing command...");
                            cmd.ExecuteNonQuery();
                        }
                        
                        var s2 = "SELECT SERVERPROPERTY ('Collation') as collation";
                        string collation = string.Empty;
				        using (var cmd = new OleDbCommand(s2, con))
                        {
			                AddLog(log, "SQL : " + s2);
			                AddLog(log, "Executing command...");
                            // If the query returned several rows the last one would win; an empty
                            // result leaves collation empty and skips the change below.
                            var dataReader = cmd.ExecuteReader();
                            while (dataReader.Read())
                                collation = dataReader.GetString(0);
                            dataReader.Close();
                        }
                        // Only a server collation whose name contains Turkish_, matched
                        // case-sensitively, triggers this; the database collation is then changed
                        // before any script batch runs.
                        if (collation.Contains("Turkish_"))
                        {
                            var sq3 = string.Format("ALTER DATABASE [{0}] COLLATE Latin1_General_100_CI_AS", quotedCatalog);
				            using (var cmd = new OleDbCommand(sq3, con))
                            {
				                AddLog(log, "SQL : " + sq3); 
                                cmd.CommandTimeout = 0;
			                    AddLog(log, "Executing command...");
                                cmd.ExecuteNonQuery();
                            }
                        }
	                }

                    // Batches split only on lines that are just "GO", case-sensitive. Blank lines
                    // were dropped on load, so each batch keeps only non-empty lines.
                    var split = Regex.Split(sqlBuffer, "^GO" + Environment.NewLine, RegexOptions.Multiline).Where(b => b.Length > 0);
                    // For --delete with catalog x, the buffer USE MASTER, GO, DROP DATABASE [x]
                    // splits into two batches; with no catalog the buffer is empty, the single
                    // empty piece is filtered out, and nothing runs.
                    foreach (string s in split)
                    {
				        using (var cmd = new OleDbCommand(s, con))
				        {
					        AddLog(log, "SQL : " + s);
					        cmd.CommandTimeout = 0;   
					        AddLog(log, "Executing command...");
					        // Batches run one after another with no transaction; the first failing
					        // batch skips the rest through the catch, and batches already executed
					        // stay applied.
					        cmd.ExecuteNonQuery();
				        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddLog(log, "Error Source : " + ex.Source);
                AddLog(log, "Error Message : " + ex.Message);
                // Every exception raised inside the try, whether from reading the script, the
                // native call, connecting or SQL, ends here; its source and message are logged and
                // the exit code becomes 100.
                result = 100;
            }
            finally
            {
                AddLog(log, "Finish!");
                // Runs after success and failure alike, so the entries gathered up to this point
                // are written in both cases.
                SaveLog(log);
            }
            return result;
        }
    }
}
