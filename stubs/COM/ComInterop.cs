// Заменитель (только для компиляции вне Windows) COM-библиотек типов Microsoft ActiveX Data Objects (ADODB)
// и Microsoft OLE DB Service Component (MSDASC, диалог Data Links), которые ARMSelector подключает в Windows
// как COMReference. Здесь нет ни COM, ни OLE DB: объекты этих типов не создаются (Activator по CLSID).
namespace ADODB
{
    public interface _Connection
    {
        string ConnectionString { get; set; }
    }

    public interface Connection : _Connection
    {
    }
}

namespace MSDASC
{
    public interface DataLinks
    {
        object PromptNew();
        bool PromptEdit(ref object ppADOConnection);
    }
}
