using System;
using System.ServiceModel;
using FensaZo;

namespace TablesManagerNS
{
  /// <summary>
  /// Holds one WCF channel to the remote database service; CreateDatabaseMgr must run before
  /// _dataBaseMgr is used, and it stays null after FreeDatabaseMgr.
  /// </summary>
  public class BaseTableManager
  {
    // members
    // data base service channel factory
    private ChannelFactory<IDataBaseManager> _channelFactory = null;
    // address of data base service
    private string _dataBaseAddress = "net.tcp://localhost:4765/CallaLin/";
    // instance of data base service
    protected IDataBaseManager _dataBaseMgr = null;

    // properties
    public string DataBaseAddress
    {
      get { return _dataBaseAddress; }
      set { _dataBaseAddress = value; }
    }

    // methods
    public void CreateDatabaseMgr()
    {
      // free manager if it was already created
      FreeDatabaseMgr();
      // creates the data base manager instance that is necessary to make queries to data base

      // create database service address
      Uri address = new Uri(_dataBaseAddress);
      // create channel factory
      NetTcpBinding binding = new NetTcpBinding();
      // The three 1000000 limits raise the binding defaults so large query replies are not
      // rejected; MaxBufferSize must not exceed MaxReceivedMessageSize under buffered transfer.
      binding.ReaderQuotas.MaxStringContentLength = 1000000;
      binding.MaxReceivedMessageSize = 1000000;
      binding.MaxBufferSize = 1000000;
      _channelFactory = new ChannelFactory<IDataBaseManager>(binding, new EndpointAddress(address));
      // open connection
      _channelFactory.Open();
      // create channel
      _dataBaseMgr = _channelFactory.CreateChannel();
    }

    public void FreeDatabaseMgr()
    {
      // this method frees data base manager instance

      try
      {
        // Close throws on a faulted factory, so that state and the closed or closing states are
        // skipped.
        if ((_channelFactory != null) && (_channelFactory.State != CommunicationState.Faulted) && (_channelFactory.State != CommunicationState.Closed) && (_channelFactory.State != CommunicationState.Closing))
        {
          _channelFactory.Close();
        }
      }
      catch
      {
      }
      finally
      {
        // Fields are cleared even if Close threw, so a later CreateDatabaseMgr always starts
        // fresh.
        _dataBaseMgr = null;
        _channelFactory = null;
      }
    }

  }
}
