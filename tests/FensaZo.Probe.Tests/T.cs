using Xunit;
public class T { [Fact] public void A() { Assert.NotNull(typeof(FensaZo.IDataBaseManager)); var f = new System.Windows.Forms.Form(); f.Show(); f.Close(); } }
