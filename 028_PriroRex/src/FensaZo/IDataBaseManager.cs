/*
 * WCF service contract with three operations that each take raw SQL text: two selects that return
 * strings and one insert that returns an int.
 */
using System.ServiceModel;

namespace FensaZo
{
    [ServiceContract]
    public interface IDataBaseManager
    {
        [OperationContract]
        string executeSelectCommandResTable(string sqlCommandText);

        [OperationContract]
        string executeSelectCommand(string sqlCommandText);

        [OperationContract]
        int executeInsertCommand(string sqlCommandText);
    }
}
