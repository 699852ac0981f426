/*
 * Declares a WCF service contract that runs SQL command text sent as strings, returning string
 * results for selects and an int for inserts.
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
