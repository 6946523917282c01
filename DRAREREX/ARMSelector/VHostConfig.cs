/*
 * Models one named configuration: caption, service address and port, two connection strings, and
 * export and player paths. Connection strings are kept encrypted in the Raw properties, which are
 * the ones the manager binds to the registry and the ones that raise change notifications.
 * ConnectionString and MainConnectionString pass through the native encrypt and decrypt functions
 * on every access. The Masked properties start from the decrypted form, for display.
 */
using System.ComponentModel;
using System.Data.OleDb;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DRAREREX.ARMSelector
{
  class VHostConfig: INotifyPropertyChanged
  {
    const char PASSWORD_MASK = '*';

    const string PASSWD_CONN_BUILDER_KEYWORD = @"Password";

    /// <summary>
    /// Both native functions rewrite the BSTR passed by reference in place, and their int results
    /// are not checked anywhere here.
    /// </summary>
    [DllImport("CRYPTPWD.DLL")]
    static extern int decrypts([MarshalAs(UnmanagedType.BStr)] ref string src);

    [DllImport("CRYPTPWD.DLL")]
    static extern int encrypts([MarshalAs(UnmanagedType.BStr)] ref string src);
    

    /// <summary>
    /// Lets the manager encrypt a string in place before storing it in MainConnectionStringRaw.
    /// </summary>
    public void CryptCS(ref string CS)
    {
      encrypts(ref CS);
    }

    readonly string _name;

    string _caption;
    string _ipAddress;
    int _ipPort;
    string _connectionString;
    string _mainConnectionString;
    string _exportPath;
    string _aviPlayerPath;

    public event PropertyChangedEventHandler PropertyChanged;

    public VHostConfig(string name)
    {
      _name = name;
    }

    protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null)
    {
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    public string Name
    {
      get { return _name; }
    }

    public string Caption
    {
      get { return _caption; }
      set { if (value != _caption) { _caption = value; onPropertyChanged(); } }
    }

    public string IpAddress
    {
      get { return _ipAddress; }
      set { if (value != _ipAddress) { _ipAddress = value; onPropertyChanged(); } }
    }

    public int IpPort
    {
      get { return _ipPort; }
      set { if (value != _ipPort) { _ipPort = value; onPropertyChanged(); } }
    }

    public string ConnectionString
    {
      get
      {
        // A null stored value is decrypted as an empty string, so null is never handed to the
        // native call.
        string val = ConnectionStringRaw ?? string.Empty;
        decrypts(ref val);
        return val;
      }

      set
      {
        string val = value ?? string.Empty;
        encrypts(ref val);
        // Because the value is assigned through the Raw property, the change notification names
        // ConnectionStringRaw, not ConnectionString.
        ConnectionStringRaw = val;
      }
    }

    public string MainConnectionString
    {
      get
      {
        string val = MainConnectionStringRaw ?? string.Empty;
        decrypts(ref val);
        return val;
      }

      set
      {
        string val = value ?? string.Empty;
        encrypts(ref val);
        MainConnectionStringRaw = val;
      }
    }

    public string ConnectionStringRaw
    {
      get { return _connectionString; }
      set { if (value != _connectionString) { _connectionString = value; onPropertyChanged(); } }
    }

    public string MainConnectionStringRaw
    {
      get { return _mainConnectionString; }
      set { if (value != _mainConnectionString) { _mainConnectionString = value; onPropertyChanged(); } }
    }

    public string ConnectionStringMasked
    {
      get
      {
        return connectionStringMasked(false);
      }
    }

    public string MainConnectionStringMasked
    {
      get
      {
        return connectionStringMasked(true);
      }
    }

    /// <summary>
    /// Parses the decrypted string with the OLE DB builder. When it has a non-null Password entry,
    /// that entry is replaced by eight asterisks, so Password=secret comes back as
    /// Password=********. The builder re-emits the other keywords.
    /// </summary>
    private string connectionStringMasked(bool fMainCS)
    {
      var builder = new OleDbConnectionStringBuilder { ConnectionString = fMainCS ? MainConnectionString : ConnectionString };
      object pwd = null;
      if (builder.TryGetValue(PASSWD_CONN_BUILDER_KEYWORD, out pwd) && pwd != null)
      {
        var mask = new string(PASSWORD_MASK, 8);
        if (builder.Remove(PASSWD_CONN_BUILDER_KEYWORD))
        {
          builder.Add(PASSWD_CONN_BUILDER_KEYWORD, mask);
        }
      }
      return builder.ConnectionString;
    }

    public string ExportPath
    {
      get { return _exportPath; }
      set { if (value != _exportPath) { _exportPath = value; onPropertyChanged(); } }
    }

    public string AviPlayerPath
    {
      get { return _aviPlayerPath; }
      // Unlike the other setters, this one raises PropertyChanged on every assignment, even when
      // the value is unchanged.
      set { _aviPlayerPath = value; onPropertyChanged(); }
    }

    /// <summary>
    /// Plain flags with no change notification. The manager sets Active on the configuration whose
    /// values were last written out.
    /// </summary>
    public bool Editing { get; set; }
    public bool Active { get; set; }
  }
}
