/*
 * WCF service contract that takes raw SQL text; both select operations return strings, and the
 * insert returns an int.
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
